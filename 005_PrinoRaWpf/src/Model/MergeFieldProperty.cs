/*
 * Backs the merge field selector for a label editor's current selection. Once
 * SubscribeSelectedObjectChanged supplies the handler, selection changes refresh the shown index
 * and enabled flag. Each new DatabaseData rebuilds the choices as an empty entry, then the table's
 * columns, then the joined fields. Setting SelectedMergeFieldIndex applies that field to the
 * selected text and barcode objects through MergeField; when empty table cells are selected, it
 * first creates text objects in them. The joined field methods keep the list, the handler's joined
 * fields and the selection index in step.
 */
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Models;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reactive.Disposables;
using LibLbx;

namespace PrinoRa.Wpf.Model;

public class MergeFieldProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Holds the two reactive properties and the subscriptions made in
    /// SubscribeSelectedObjectChanged, so Dispose releases them together.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];
    /// <summary>
    /// Column names of the last table that had columns. It is null until one arrives, and the
    /// joined field methods dereference it.
    /// </summary>
    private List<string>? _databaseColumns;
    private ILbxObjectHandler? _lbxObjectHandler;

    private int _selectedMergeFieldIndex;
    /// <summary>
    /// Set while empty cells are being filled, so the selection events raised by creating objects
    /// do not overwrite the index being chosen.
    /// </summary>
    private bool _isAssigningToEmptyCells;

    public MergeFieldProperty()
    {
        IsMergeFieldEnabled = new ReactiveProperty<bool>().AddTo(_disposables);
        IsMergeFieldVisible = new ReactiveProperty<bool>().AddTo(_disposables);
    }

    public ReactiveProperty<bool> IsMergeFieldEnabled { get; }

    /// <summary>
    ///     DBが結合済みの場合はtrue、未結合の場合はfalse。
    /// </summary>
    public ReactiveProperty<bool> IsMergeFieldVisible { get; }

    /// <summary>
    ///     DataTableの列名。
    ///     先頭に""もある。
    /// </summary>
    public ObservableCollectionExtended<string> MergeFieldList { get; } = [];

    public ObservableCollectionExtended<string> JoinedFieldList { get; } = [];

    /// <summary>
    ///     結合フィールドを、選択オブジェクトすべてに一括で割り当てるか、空セルの場合はテキストオブジェクトを生成して割り当てる。
    /// </summary>
    public int SelectedMergeFieldIndex
    {
        get => _selectedMergeFieldIndex;
        set
        {
            // Setting the same value applies nothing. A new field is applied before the stored
            // index changes.
            if (Equals(_selectedMergeFieldIndex, value))
                return;
            ChangeMergeFieldIndex(value);
            SetProperty(ref _selectedMergeFieldIndex, value);
        }
    }

    private void ChangeMergeFieldIndex(int value)
    {
        // -1 stands for a mixed selection and is never applied; an empty list means no database is
        // set.
        if (value == -1 || _lbxObjectHandler is null || MergeFieldList.Count == 0)
            return;
        var fieldName = MergeFieldList[value];

        // Empty cells take priority for a non-empty field. Choosing the empty entry falls through
        // and affects only objects that are already selected.
        if (!string.IsNullOrEmpty(fieldName) && HasEmptyCellSelected())
        {
            AssignMergeFieldCreatingEmptyCellTexts(fieldName);
            return;
        }

        if (_lbxObjectHandler.GetSelectedPtObjs().Count == 0)
            return;
        ChangeMergeFieldIndex(_lbxObjectHandler.GetSelectedPtObjs(), fieldName);
    }

    /// <summary>
    ///     選択中の空セルにテキストオブジェクトを生成し、結合フィールドを割り当てる。
    ///     一連の操作は1つのUndoポイントとして登録する。
    /// </summary>
    private void AssignMergeFieldCreatingEmptyCellTexts(string fieldName)
    {
        _isAssigningToEmptyCells = true;
        try
        {
            _lbxObjectHandler!.MergeRegisterUndoPointAction(() =>
            {
                _lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells().Dispose();

                // The field goes to whatever GetSelectedPtObjs returns after the cells are filled.
                ChangeMergeFieldIndex(_lbxObjectHandler.GetSelectedPtObjs(), fieldName);
            });
        }
        finally
        {
            // The flag is cleared even if the undo action throws.
            _isAssigningToEmptyCells = false;
        }
    }

    /// <summary>
    ///     選択セルが存在し、かつすべてのセルが空セル。
    /// </summary>
    private bool IsEmptyCellSelected()
    {
        // Requires every selected cell to be empty, unlike HasEmptyCellSelected, which needs only
        // one; with no selected cells the result is false.
        return _lbxObjectHandler!.SelectedCells.Count > 0 &&
               _lbxObjectHandler.SelectedCells.All(cell => cell.GetObject() is null);
    }

    /// <summary>
    ///     選択セルのいずれかが空セル。
    /// </summary>
    private bool HasEmptyCellSelected()
    {
        return _lbxObjectHandler!.SelectedCells.Any(cell => cell.GetObject() is null);
    }

    public void ChangeMergeFieldIndex(IList<IPtObj> objs, string fieldName)
    {
        if (_lbxObjectHandler is null)
            return;
        // Only text and barcode objects take a field. A selection without any of them changes
        // nothing.
        var textObjs = objs.Where(obj => obj is ITextObj or IBarcodeObj).ToList();
        if (textObjs.Count > 0)
        {
            var dic = textObjs.ToDictionary(obj => obj, _ => fieldName);
            // A printed label with any non-empty text among the targets returns to editing before
            // the merge.
            if (_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.HasBeenPrinted)
                if (textObjs.Any(x => x.Text != ""))
                    _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.IsEditing;
            _lbxObjectHandler.MergeField(dic, true);
        }
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        // Detaching both collection handlers is queued in _disposables, so Dispose undoes the
        // subscriptions above.
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
        }));
        // Each change of the handler's data rebuilds the choice list.
        _lbxObjectHandler.DatabaseData.Subscribe(UpdateMergeFieldList).AddTo(_disposables);
    }

    public void UpdateProperties()
    {
        UpdateProperties(_lbxObjectHandler!.GetSelectedPtObjs());
    }

    /// <summary>
    ///     選択オブジェクトの値を反映する。複数選択の場合は同一なら値を反映する挙動になる。
    /// </summary>
    private void UpdateProperties(ICollection<IPtObj> objs)
    {
        var targetObjs = objs.Where(obj => obj is ITextObj or IBarcodeObj).ToList();
        if (targetObjs.Count > 0)
        {
            var states = targetObjs.Select(GetProperties).ToList();
            // The backing field is written directly, so nothing is merged while the display is
            // refreshed. The index shows only when all targets agree: [2,2] shows 2, while [2,0]
            // shows -1.
            _selectedMergeFieldIndex = states.Select(p => p.Index).GetDistinctValueOrNull() ?? -1;
            IsMergeFieldEnabled.Value = states.Select(p => p.CanEdit).All(x => x);
            RaisePropertyChanged(nameof(SelectedMergeFieldIndex));
            return;
        }

        // When only empty cells are selected, the selector shows the empty entry and is enabled,
        // so a field can be chosen for new texts.
        if (objs.Count == 0 && IsEmptyCellSelected())
        {
            _selectedMergeFieldIndex = 0;
            IsMergeFieldEnabled.Value = true;
            RaisePropertyChanged(nameof(SelectedMergeFieldIndex));
        }
    }

    /// <summary>
    ///     結合フィールドのインデックスと編集可否を返す。リンク中のオブジェクトはCanEdit=falseにする。
    /// </summary>
    private (int Index, bool CanEdit) GetProperties(IPtObj obj)
    {
        var canEdit = obj.LinkState != LinkStatus.Linked && obj.CanEdit;
        // The object's style name is looked up among the label's merge field styles to find the
        // field name. A name missing from MergeFieldList gives -1.
        var fieldStyle = obj.GetDbMergeProperty().MergeFieldStyle;
        var style = _lbxObjectHandler!.Lbx.GetDatabaseMergeFieldStyles()
            .FirstOrDefault(s => s.Name == fieldStyle);
        var fieldName = style?.FieldName;
        // 結合が行われているフィールドの場合はそのインデックスを返す。そうでない場合は先頭("")の0を返す。
        var index = string.IsNullOrEmpty(fieldName) ? 0 : MergeFieldList.IndexOf(fieldName);
        return (index, canEdit);
    }

    private void SelectedObjectChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_isAssigningToEmptyCells)
            return;
        // Both selection collections share this handler, and sender tells which one changed. An
        // empty selection is ignored unless only empty cells are selected.
        if (sender is not ObservableCollection<IPtObj> selectedObjs)
            return;
        if (selectedObjs.Count == 0 && !IsEmptyCellSelected())
            return;
        UpdateProperties(selectedObjs);
    }

    private void UpdateMergeFieldList(DataTable data)
    {
        // A table without columns hides the selector and leaves the existing lists unchanged.
        if (data.Columns.Count == 0)
        {
            IsMergeFieldVisible.Value = false;
            return;
        }

        IsMergeFieldVisible.Value = true;
        _databaseColumns = data.Columns.ToColumnNames().ToList();
        var models = _lbxObjectHandler!.Lbx.GetDatabaseFields().Where(x => x.IsJoinedField)
            .Select(x => x.FieldName).ToList();
        JoinedFieldList.ClearAndAddRange(models);
        MergeFieldList.ClearAndAddRange(_databaseColumns.Prepend(string.Empty).Concat(JoinedFieldList));
        // The selection resets to the empty entry without applying it to any object.
        _selectedMergeFieldIndex = 0;
        RaisePropertyChanged(nameof(SelectedMergeFieldIndex));
    }

    public bool ContainsJoinedField(string joinedField)
    {
        if (JoinedFieldList.Contains(joinedField))
            return true;
        // Names that equal a bracketed column also count, e.g. "[Price]" for the column Price.
        return _databaseColumns!.Select(col => $"[{col}]").Contains(joinedField);
    }

    public void AddJoinedField(string joinedField)
    {
        // The new name is appended, so existing indices keep pointing at the same entries.
        JoinedFieldList.Add(joinedField);
        MergeFieldList.ClearAndAddRange(_databaseColumns!.Prepend(string.Empty).Concat(JoinedFieldList));
        _lbxObjectHandler!.SetJoinedFields(JoinedFieldList.ToList());
    }

    public void ReplaceJoinedField(string oldJoinedField, string newJoinedField)
    {
        var fieldIndex = SelectedMergeFieldIndex;
        // The old name must be in the list, since IndexOf gives -1 otherwise. The renamed entry
        // keeps its position, so the saved index still points at it.
        JoinedFieldList[JoinedFieldList.IndexOf(oldJoinedField)] = newJoinedField;
        MergeFieldList.ClearAndAddRange(_databaseColumns!.Prepend(string.Empty).Concat(JoinedFieldList));
        _lbxObjectHandler!.SetJoinedFields(JoinedFieldList.ToList());
        _lbxObjectHandler.RenameJoinedField(oldJoinedField, newJoinedField);
        _lbxObjectHandler.UpdateMergeObjectsData();
        SelectedMergeFieldIndex = fieldIndex;
    }

    public void RemoveJoinedField(string joinedField)
    {
        // Read before removal so the selection can be found again by name once indices shift.
        // A mixed selection (-1) has no name to restore.
        var oldName = SelectedMergeFieldIndex == -1 ? null : MergeFieldList[SelectedMergeFieldIndex];
        JoinedFieldList.Remove(joinedField);
        MergeFieldList.ClearAndAddRange(_databaseColumns!.Prepend(string.Empty).Concat(JoinedFieldList));
        _lbxObjectHandler!.SetJoinedFields(JoinedFieldList.ToList());
        // If the removed field was selected, the selection falls back to the empty entry, which
        // applies it to the selection. Otherwise the old name's new index is set: removing the
        // field at 3 moves a selection at 4 to 3, and the field is applied again.
        if (oldName == joinedField)
            SelectedMergeFieldIndex = 0;
        else if (oldName is not null)
            SelectedMergeFieldIndex = MergeFieldList.IndexOf(oldName);
    }
}
