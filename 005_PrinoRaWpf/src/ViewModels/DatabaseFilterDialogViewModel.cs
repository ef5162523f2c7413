/*
 * Backs a Prism dialog that edits up to three column filter conditions for a DataTable. On open,
 * it builds the filterable column list from the "DataTable" parameter, gives that list to every
 * slot, resets the slots, and then loads enabled conditions from "ExistingConditions" into the
 * slots by index. OK returns one condition per slot under "Conditions". Clear resets the slots
 * without closing, and Cancel closes with no parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// データベースレコードフィルタ設定ダイアログのViewModel
/// </summary>
public class DatabaseFilterDialogViewModel : BindableBase, IDialogAware
{
    public const int SlotCount = 3;

    private string _title = "";
    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public event Action<IDialogResult>? RequestClose;

    public ObservableCollection<FilterSlotViewModel> Slots { get; } = new();
    public DelegateCommand OKCommand { get; }
    public DelegateCommand ClearCommand { get; }
    public DelegateCommand CancelCommand { get; }

    public DatabaseFilterDialogViewModel()
    {
        for (var i = 0; i < SlotCount; i++)
        {
            // Slot numbers are 1-based: 1, 2, 3.
            Slots.Add(new FilterSlotViewModel { SlotNumber = i + 1 });
        }

        OKCommand = new DelegateCommand(OnOK);
        ClearCommand = new DelegateCommand(OnClear);
        CancelCommand = new DelegateCommand(() =>
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel)));
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        Title = Properties.Resx.Resource.DlgFilterFilter;

        // DataTableから列情報を取得
        var dataTable = parameters.GetValue<DataTable>("DataTable");
        // A missing parameter is treated as an empty list, so every slot stays reset.
        var existingConditions = parameters.GetValue<List<ColumnFilterCondition>>("ExistingConditions")
                                 ?? new List<ColumnFilterCondition>();

        var columns = BuildColumnInfoList(dataTable);

        // 各スロットに列情報と既存条件を設定
        foreach (var slot in Slots)
        {
            // All slots share the same column list instance.
            slot.AvailableColumns = columns;
            slot.Reset();
        }

        // 既存条件をスロットに反映
        for (var i = 0; i < Math.Min(existingConditions.Count, Slots.Count); i++)
        {
            // Conditions map to slots by position, and any past SlotCount are ignored. For
            // example, [enabled, disabled, enabled, enabled] fills slots 1 and 3, leaves slot 2
            // reset and drops the fourth.
            if (!DatabaseRecordFilter.IsEnabled(existingConditions[i])) continue;
            Slots[i].ApplyFrom(existingConditions[i]);
        }
    }

    /// <summary>
    /// A null table yields an empty list. Each column's display name falls back to its column name
    /// when the caption is empty.
    /// </summary>
    private static IReadOnlyList<FilterColumnInfo> BuildColumnInfoList(DataTable? dataTable)
    {
        var list = new List<FilterColumnInfo>();
        if (dataTable == null) return list;

        foreach (DataColumn col in dataTable.Columns)
        {
            // NOTE: 特殊列（チェック・表示フラグ）はフィルタ対象外
            if (col.ColumnName == DatabaseViewModel.CheckedColumnName || col.ColumnName == DatabaseViewModel.VisibleColumnName) continue;

            list.Add(new FilterColumnInfo
            {
                ColumnName = col.ColumnName,
                DisplayName = string.IsNullOrEmpty(col.Caption) ? col.ColumnName : col.Caption,
                ColumnType = DatabaseRecordFilter.DetectColumnType(col)
            });
        }
        return list;
    }

    private void OnOK()
    {
        // Every slot contributes in slot order, including reset ones, so the result always holds
        // SlotCount conditions.
        var conditions = Slots.Select(slot => slot.ToFilterCondition()).ToList();

        var resultParams = new DialogParameters();
        resultParams.Add("Conditions", conditions);
        RequestClose?.Invoke(new DialogResult(ButtonResult.OK, resultParams));
    }

    private void OnClear()
    {
        foreach (var slot in Slots)
        {
            slot.Reset();
        }
    }
}
