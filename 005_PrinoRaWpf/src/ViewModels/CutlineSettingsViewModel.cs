/*
 * Backs a Prism dialog for editing cutline settings: a regular cutline toggle and interval, plus a
 * list of free cutlines with add, multi-select delete and a select-all checkbox. All values live
 * in a CutlineSettingProperty created in the constructor, and OnDialogOpened must run before
 * editing so it is initialized with the handler and undo manager from the dialog parameters. OK
 * calls ApplyToOriginal and then closes, while Cancel only closes. The select-all checkbox and the
 * per-item selections are kept in step by two subscriptions that share one reentrancy flag. Every
 * subscription and property is held in one CompositeDisposable, which is released when the dialog
 * closes.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class CutlineSettingsViewModel : BindableBase, IDialogAware, IDisposable
{
    private readonly DisplayUnit _displayUnit;
    private ILbxObjectHandler? _lbxObjectHandler;
    private readonly IWindowService _windowService;
    private readonly CutlineSettingProperty _cutlineSettingProperty;
    /// <summary>
    /// Reentrancy guard shared by SetAllFreeCutlineItemsSelection and
    /// UpdateIsAllFreeCutlineSelected. Without it, checking select-all over three unselected items
    /// would select the first item, recompute "all selected" as false, write false back and clear
    /// the rest.
    /// </summary>
    private bool _isUpdatingAllSelected;
    public string Title => Resource.DlgCutlineSettingsTitle;
    public event Action<IDialogResult>? RequestClose;

    public string GeneralUnitText => _displayUnit.ToString();

    /// <summary>
    /// Spinner step is 1 in mm and 0.1 in any other unit.
    /// </summary>
    public double NumericUpDownStep => _displayUnit == DisplayUnit.Mm ? 1 : 0.1;

    /// <summary>
    /// Decimal places shown: 1 in mm, 2 in any other unit.
    /// </summary>
    public double Decimal => _displayUnit == DisplayUnit.Mm ? 1 : 2;

    public ReactiveProperty<bool> EnableRegularCutline { get; }
    public ReactiveProperty<double> RegularCutlineInterval { get; }
    public ReadOnlyReactiveProperty<double> CutlineMaxValue { get; }
    public ReadOnlyReactiveProperty<double> CutlineMinValue { get; }

    // フリーカットラインのリスト
    public ReadOnlyReactiveCollection<FreeCutlineItemViewModel> FreeCutlineItems { get; }
    
    // 選択されたフリーカットラインの有無
    public ReadOnlyReactiveProperty<bool> CanDeleteFreeCutline { get; }
    
    // 全選択チェックボックス
    public ReactiveProperty<bool> IsAllFreeCutlineSelected { get; }

    public DelegateCommand AddFreeCutlineCommand { get; }
    public DelegateCommand DeleteFreeCutlineCommand { get; }
    public ReactiveProperty<double> FreeCutlinePosition { get; }
    public DelegateCommand CancelCommand { get; }
    public DelegateCommand OkCommand { get; }

    private readonly CompositeDisposable _disposables = new();

    public CutlineSettingsViewModel(IApplicationInfoService applicationInfoService, IDirectoryPathService directoryPathService, IWindowService windowService)
    {
        _windowService = windowService;
        _displayUnit = applicationInfoService.GetUnit();
        _cutlineSettingProperty = new CutlineSettingProperty(directoryPathService, applicationInfoService, _displayUnit);
        // Adding the setting property to the disposables ties its lifetime to this view model, so
        // OnDialogClosed releases it too.
        _disposables.Add(_cutlineSettingProperty);
        EnableRegularCutline = _cutlineSettingProperty.EnableRegularCutline.AddTo(_disposables);
        RegularCutlineInterval = _cutlineSettingProperty.RegularCutlineDisplayValueInterval.AddTo(_disposables);
        // The initial 1 is replaced whenever DefaultFreeCutlineDisplayValue emits, through the
        // subscription two lines below.
        FreeCutlinePosition = new ReactiveProperty<double>(1).AddTo(_disposables);
        // Each model CutlineItem is wrapped in a FreeCutlineItemViewModel, and the read-only
        // collection follows adds and removes in the model list.
        FreeCutlineItems = _cutlineSettingProperty.CutlineItems.ToReadOnlyReactiveCollection(item => new FreeCutlineItemViewModel(item)).AddTo(_disposables);
        _cutlineSettingProperty.DefaultFreeCutlineDisplayValue.Subscribe(value => { FreeCutlinePosition.Value = value; }).AddTo(_disposables);
        CutlineMaxValue = _cutlineSettingProperty.CutlineMaxDisplayValue.AddTo(_disposables);
        CutlineMinValue = _cutlineSettingProperty.CutlineMinDisplayValue.AddTo(_disposables);

        AddFreeCutlineCommand = new DelegateCommand(() => { AddFreeCutline(FreeCutlinePosition.Value); });

        CancelCommand = new DelegateCommand(() => { Close(new DialogResult(ButtonResult.Cancel)); });
        OkCommand = new DelegateCommand(() => { ApplySettings(); });
        
        // Recomputed on any collection change or any item's IsSelected change, so the value is
        // true exactly when at least one item is selected. It starts as false.
        CanDeleteFreeCutline = FreeCutlineItems.CollectionChangedAsObservable().ToUnit()
            .Merge(FreeCutlineItems.ObserveElementObservableProperty(x => x.IsSelected).ToUnit())
            .Select(_ => FreeCutlineItems.Any(x => x.IsSelected.Value))
            .ToReadOnlyReactiveProperty(initialValue: false)
            .AddTo(_disposables);
        
        DeleteFreeCutlineCommand = new DelegateCommand(DeleteFreeCutline, () => CanDeleteFreeCutline.Value);
        // DelegateCommand does not observe CanDeleteFreeCutline by itself, so CanExecuteChanged is
        // raised on every change to refresh the delete button.
        CanDeleteFreeCutline.Subscribe(_ => DeleteFreeCutlineCommand.RaiseCanExecuteChanged()).AddTo(_disposables);
        
        IsAllFreeCutlineSelected = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsAllFreeCutlineSelected.Subscribe(SetAllFreeCutlineItemsSelection).AddTo(_disposables);
        
        // 各アイテムの選択状態変更を監視して全選択状態を更新
        FreeCutlineItems.ObserveElementObservableProperty(x => x.IsSelected)
            .Subscribe(_ => UpdateIsAllFreeCutlineSelected())
            .AddTo(_disposables);
        
        // Re-evaluates select-all after adds and removes. For example, adding an unselected item
        // to a fully selected list clears the checkbox.
        FreeCutlineItems.CollectionChangedAsObservable()
            .Subscribe(_ => UpdateIsAllFreeCutlineSelected())
            .AddTo(_disposables);
    }
    
    /// <summary>
    /// Reads the "ILbxObjectHandler" and "UndoManager" parameters and hands them to the setting
    /// property before the user edits anything.
    /// </summary>
    public void OnDialogOpened(IDialogParameters parameters)
    {
        _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("ILbxObjectHandler");
        var undoManager = parameters.GetValue<IUndoManager>("UndoManager");
        _cutlineSettingProperty.InitializeProperties(_lbxObjectHandler, undoManager, null);
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    private void SetAllFreeCutlineItemsSelection(bool isAllSelected)
    {
        if (_isUpdatingAllSelected) return;
        _isUpdatingAllSelected = true;
        foreach (var item in FreeCutlineItems)
        {
            item.IsSelected.Value = isAllSelected;
        }
        _isUpdatingAllSelected = false;
    }
    
    /// <summary>
    /// Checked only when the list is non-empty and every item is selected. An empty list gives
    /// false, because All alone would be true on no items.
    /// </summary>
    private void UpdateIsAllFreeCutlineSelected()
    {
        if (_isUpdatingAllSelected) return;
        _isUpdatingAllSelected = true;
        IsAllFreeCutlineSelected.Value = FreeCutlineItems.Any() && FreeCutlineItems.All(x => x.IsSelected.Value);
        _isUpdatingAllSelected = false;
    }
    
    public void AddFreeCutline(double displayValue)
    {
        // When AddCutline returns false, no item is added and the MsgCutlineSpaceNarrowError
        // message is shown instead.
        if (!_cutlineSettingProperty.AddCutline(displayValue))
        {
            _windowService.ShowSimpleErrorDialog(Resource.MsgCutlineSpaceNarrowError);
        }
    }
    
    public void DeleteFreeCutline()
    {
        // Selected items are copied to a list first, because each removal from the model also
        // removes an item from FreeCutlineItems while it is being enumerated.
        var items = FreeCutlineItems.Where(x => x.IsSelected.Value).ToList();
        foreach (var item in items)
        {
            _cutlineSettingProperty.RemoveFreeCutline(item.Value);
        }
    }

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
        // Disposing here tears down every subscription, so this instance cannot be reused after
        // the dialog closes.
        Dispose();
    }

    public void Close(DialogResult result)
    {
        RequestClose?.Invoke(result);
    }

    /// <summary>
    /// Pushes the edited values out through ApplyToOriginal before closing with OK. Cancel skips
    /// this step.
    /// </summary>
    public void ApplySettings()
    {
        _cutlineSettingProperty.ApplyToOriginal();
        Close(new DialogResult(ButtonResult.OK));
    }
}
