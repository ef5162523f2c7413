/*
 * Keeps an input-method picker in step with the selected text objects, barcode objects and table
 * cells of a label document, and writes the chosen method back onto them.
 * SubscribeSelectedObjectChanged must run first, because most members dereference the handler it
 * stores. Each selection change goes through UpdateProperties, which reads every object's current
 * method with GetProperties and refreshes the offered list, the selection, the database field
 * index and the visibility flags. Setting SelectedInputMethod goes the other way:
 * ChangeInputMethod rewrites the objects through SetInputMethodId. The shared MergeFieldProperty
 * supplies the database field names and receives the chosen field index.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Versioning;
using LibLbx;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using System.Reactive.Disposables;

namespace PrinoRa.Wpf.Model;

public class InputMethodProperty : BindableBase, IDisposable
{

    /// <summary>
    /// Master list with one entry per ObjectInputMethodId value; the filtered lists below and
    /// AddDisplayOnlyInputMethod take their entries from it.
    /// </summary>
    readonly List<ObjectInputMethodInfo> _inputDataMethodList;
    public ObservableCollectionExtended<ObjectInputMethodInfo> InputDataMethodList { get; } = [];
    /// <summary>
    /// Mirrors the merge field list without its first entry, so an index here is one less than the
    /// matching merge field index.
    /// </summary>
    public ObservableCollectionExtended<string> DatabaseFieldList { get; set; } = [];

    /// <summary>
    /// IntersectBy keeps master entries whose ModelValue is among the text methods, in master-list
    /// order.
    /// </summary>
    private IEnumerable<ObjectInputMethodInfo> TextInputMethodList =>
        _inputDataMethodList.IntersectBy(InputMethodList.TextInputMethods, info => info.ModelValue);

    private IEnumerable<ObjectInputMethodInfo> BarcodeInputMethodList =>
        _inputDataMethodList.IntersectBy(InputMethodList.BarcodeInputMethods, info => info.ModelValue);

    private ObjectInputMethodInfo? _selectedInputMethod;
    public ObjectInputMethodInfo? SelectedInputMethod
    {
        get => _selectedInputMethod;
        set
        {
            // Returning early keeps a repeated assignment from rewriting the selected objects
            // again.
            if (Equals(_selectedInputMethod, value)) return;
            // The objects are rewritten before the new value is stored and announced.
            // ChangeInputMethodOfSelectedObjects refreshes the other flags without touching this
            // field.
            ChangeInputMethod(value);
            SetProperty(ref _selectedInputMethod, value);
        }
    }

    public ReactiveProperty<bool> IsInputMethodEnabled { get; }

    private int _selectedDatabaseFieldIndex;
    public int SelectedDatabaseFieldIndex
    {
        get => _selectedDatabaseFieldIndex;
        set
        {
            if (Equals(_selectedDatabaseFieldIndex, value)) return;
            // Shifts by one to skip the merge list's first entry: field index 2 becomes merge
            // index 3, and -1 becomes 0.
            _mergeFieldProperty.SelectedMergeFieldIndex = value + 1;
            SetProperty(ref _selectedDatabaseFieldIndex, value);
        }
    }

    public ReactiveProperty<bool> IsDatabaseFieldVisible { get; }
    public ReactiveProperty<bool> IsTaxPriceVisible { get; }
    public ReactiveProperty<bool> IsInstoreCodeVisible { get; }
    public ReactiveProperty<bool> IsBarcodeDataTextBoxVisible { get; }

    private ILbxObjectHandler? _lbxObjectHandler;
    private IUndoManager? _undoManager;
    private readonly MergeFieldProperty _mergeFieldProperty;
    private readonly CompositeDisposable _disposables = [];
    private readonly bool _allowInstoreCode;

    public InputMethodProperty(MergeFieldProperty mergeFieldProperty, bool allowInstoreCode = true)
    {
        _mergeFieldProperty = mergeFieldProperty;
        _allowInstoreCode = allowInstoreCode;
        IsTaxPriceVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsDatabaseFieldVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsInstoreCodeVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsDatabaseFieldVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsBarcodeDataTextBoxVisible = new ReactiveProperty<bool>(true).AddTo(_disposables);
        IsInputMethodEnabled = new ReactiveProperty<bool>().AddTo(_disposables);
        // Each entry gets the merge-field visibility as it stands at construction; later changes
        // reach the database entry through UpdateDBMethodSelectability.
        _inputDataMethodList =
            new List<ObjectInputMethodInfo>(EnumUtil.GetValues<ObjectInputMethodId>().Select(x =>
                new ObjectInputMethodInfo(x, _mergeFieldProperty.IsMergeFieldVisible.Value)));
        InputDataMethodList = new ObservableCollectionExtended<ObjectInputMethodInfo>(_inputDataMethodList);
        // Set on the backing field so that no object is rewritten and no notification fires during
        // construction.
        _selectedInputMethod = _inputDataMethodList[0];
        _mergeFieldProperty.IsMergeFieldVisible.Subscribe(UpdateDBMethodSelectability).AddTo(_disposables);
        _mergeFieldProperty.MergeFieldList.CollectionChangedAsObservable().Subscribe(_ =>
        {
            // UpdateProperties runs again because database field indexes are looked up in this
            // list. It needs the handler from SubscribeSelectedObjectChanged to be set already.
            DatabaseFieldList.ClearAndAddRange(_mergeFieldProperty.MergeFieldList.Skip(1));
            UpdateProperties();
        }).AddTo(_disposables);
    }

    private void UpdateDBMethodSelectability(bool isSelectable)
    {
        var dbMethod = LocalizedEnum.From(_inputDataMethodList, ObjectInputMethodId.DatabaseField);
        if (dbMethod is null) return;
        dbMethod.IsSelectable = isSelectable;
        // Going through the property setter means the selected objects are also switched to
        // Manual, not only the picker.
        if (!isSelectable && SelectedInputMethod == dbMethod)
            SelectedInputMethod = LocalizedEnum.From(InputDataMethodList, ObjectInputMethodId.Manual);
    }

    private bool _isChangingInputMethod;
    private void ChangeInputMethod(ObjectInputMethodInfo? value)
    {
        if (value is null || _lbxObjectHandler is null) return;
        // Picking any method except Manual fills the empty selected cells with new text objects,
        // if at least one selected cell is empty.
        bool createsCellTexts = value.ModelValue != ObjectInputMethodId.Manual && HasEmptyCellSelected();
        // With no cells to fill and every selected object already on this method, the change is
        // applied directly, without an undo point.
        if (!createsCellTexts && !IsInputMethodChanged(value.ModelValue))
        {
            ChangeInputMethodOfSelectedObjects(value);
        }
        else
        {
            // The flag is raised only when cells get new text objects. It makes the selection
            // handler ignore the collection events those new objects trigger mid-change. The
            // finally block clears it even if the action throws.
            _isChangingInputMethod = createsCellTexts;
            try
            {
                _lbxObjectHandler.MergeRegisterUndoPointAction(() =>
                {
                    _undoManager?.RegisterUndoPoint();
                    if (createsCellTexts)
                        _lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells().Dispose();
                    ChangeInputMethodOfSelectedObjects(value);
                });
            }
            finally
            {
                _isChangingInputMethod = false;
            }
        }
    }

    private bool IsInputMethodChanged(ObjectInputMethodId method)
    {
        // Only text and barcode objects count. An empty selection gives false.
        return _lbxObjectHandler!.GetSelectedPtObjs()
            .Where(obj => obj is ITextObj or IBarcodeObj)
            .Any(obj => GetProperties(obj).InputMethodId != method);
    }

    private void ChangeInputMethodOfSelectedObjects(ObjectInputMethodInfo value)
    {
        var textObjects = _lbxObjectHandler!.GetSelectedPtObjs().OfType<ITextObj>().ToList();
        if (textObjects.Count > 0)
        {
            // Every selected text object is switched. Only the first barcode object is switched,
            // and only that one is re-read.
            textObjects.ForEach(text => SetInputMethodId(text, value.ModelValue));
            // changingInputMethod keeps UpdateProperties from overwriting the picker with the
            // method read back from the objects.
            UpdateProperties(textObjects, changingInputMethod: true);
            if (value.ModelValue == ObjectInputMethodId.TaxPrice)
            {
                // GetProperties reports TaxPrice only when a custom command script already exists,
                // and SetInputMethodId does not create one. The re-read can therefore hide the
                // panel, so it is forced visible here.
                IsTaxPriceVisible.Value = true;
            }
        }

        var barcodeObjects = _lbxObjectHandler.GetSelectedPtObjs().OfType<IBarcodeObj>().ToList();
        if (barcodeObjects.Count > 0)
        {
            var obj = barcodeObjects[0];
            SetInputMethodId(obj, value.ModelValue);
            UpdateProperties([obj], changingInputMethod: true);
            if (value.ModelValue == ObjectInputMethodId.InstoreCode)
            {
                // For the same reason the instore-code panel is forced on here, and the data box
                // is hidden.
                IsInstoreCodeVisible.Value = true;
                IsBarcodeDataTextBoxVisible.Value = false;
            }
        }
    }

    private void ClearCustomCommand(IPtObj ptObj)
    {
        TransferScriptUtil.RemoveObjectScript(_lbxObjectHandler!.Lbx, ptObj);
    }

    private void ClearDatabaseField(IPtObj ptObj)
    {
        // Both indexes are reset through their backing fields, with no notification. The values -1
        // and 0 match the offset used by SelectedDatabaseFieldIndex.
        _selectedDatabaseFieldIndex = -1;
        _mergeFieldProperty.SelectedMergeFieldIndex = 0;
        if (ptObj.IsDbMerge)
        {
            // Replacing the merge property with a default one detaches the field, so the view is
            // flagged for re-rendering.
            ptObj.SetDbMergeProperty(new());
            _lbxObjectHandler!.IsRerenderRequired.Value = true;
            FocusView();
        }
    }

    private void ClearPrinterInput(IPtObj ptObj)
    {
        SetPrinterInputFormat(ptObj, "");
    }

    private void SetPrinterInputFormat(IPtObj ptObj, string value)
    {
        // Barcode objects have no print-time format, so they are left unchanged.
        if (ptObj is ITextObj textObj)
        {
            textObj.EditOnPrintFormat = value;
        }
    }

    public void SetUndoManager(IUndoManager? undoManager)
    {
        _undoManager = undoManager;
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        // Detaching both handlers is added to the disposables, so Dispose unhooks them together
        // with the reactive properties.
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
        }));
    }

    private void SelectedObjectChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Skips the refresh while ChangeInputMethod is creating cell texts.
        if (_isChangingInputMethod) return;
        // On printer models without custom-command support, selection changes do not refresh the
        // picker.
        if (!PrinterUtil.IsCustomCommandSupportedPrinter(_lbxObjectHandler!.Lbx.CurrentModelName))
            return;
        UpdateProperties();
    }

    public void UpdateProperties()
    {
        var textObjects = _lbxObjectHandler!.GetSelectedPtObjs().OfType<ITextObj>().ToList();
        var barcodeObjects = _lbxObjectHandler.GetSelectedPtObjs().OfType<IBarcodeObj>().ToList();

        // Order of precedence: any text object wins; then exactly one barcode object; then a
        // selection made only of empty cells. Any other case, such as two barcodes with no text or
        // an empty selection, leaves every value unchanged.
        if (textObjects.Count != 0)
        {
            InputDataMethodList.ClearAndAddRange(TextInputMethodList);
            UpdateProperties(textObjects);
        }
        else if (barcodeObjects.Count == 1)
        {
            InputDataMethodList.ClearAndAddRange(BarcodeInputMethodList);
            UpdateProperties(barcodeObjects);
        }
        else if (IsEmptyCellSelected())
        {
            InputDataMethodList.ClearAndAddRange(TextInputMethodList);
            IsInputMethodEnabled.Value = true;
            // Empty cells have no object to read from, so Manual is shown as the default, with no
            // database field selected.
            _selectedInputMethod = LocalizedEnum.From(InputDataMethodList, ObjectInputMethodId.Manual);
            RaisePropertyChanged(nameof(SelectedInputMethod));
            _selectedDatabaseFieldIndex = -1;
            RaisePropertyChanged(nameof(SelectedDatabaseFieldIndex));
            IsDatabaseFieldVisible.Value = false;
            IsTaxPriceVisible.Value = false;
        }
    }

    private bool IsEmptyCellSelected()
    {
        // At least one cell must be selected and every selected cell must be empty;
        // HasEmptyCellSelected needs only one empty cell.
        if (_lbxObjectHandler!.SelectedCells.Count > 0)
            return _lbxObjectHandler.SelectedCells.All(cell => cell.GetObject() is null);
        return false;
    }

    private bool HasEmptyCellSelected()
    {
        return _lbxObjectHandler!.SelectedCells.Any(cell => cell.GetObject() is null);
    }

    private void UpdateProperties(IEnumerable<IPtObj> objs, bool changingInputMethod = false)
    {
        var properties = objs.Select(GetProperties).ToList();
        // Editing is enabled only when every object allows it. An empty sequence counts as
        // enabled, because All returns true on it.
        IsInputMethodEnabled.Value = properties.Select(p => p.Enabled).All(x => x);
        var method = properties.Select(p => p.InputMethodId).GetDistinctValueOrNull();
        AddDisplayOnlyInputMethod(method);
        if (!changingInputMethod)
        {
            _selectedInputMethod = LocalizedEnum.From(InputDataMethodList, method);
            RaisePropertyChanged(nameof(SelectedInputMethod));
        }

        // A null result falls back to -1, which selects no database field.
        _selectedDatabaseFieldIndex = properties.Select(p => p.DatabaseFieldIndex).GetDistinctValueOrNull() ?? -1;
        RaisePropertyChanged(nameof(SelectedDatabaseFieldIndex));
        IsDatabaseFieldVisible.Value = method == ObjectInputMethodId.DatabaseField;
        IsTaxPriceVisible.Value = method == ObjectInputMethodId.TaxPrice;
        // The data box stays visible for Manual, and for every method on printers without
        // custom-command support.
        IsBarcodeDataTextBoxVisible.Value = method == ObjectInputMethodId.Manual ||
                                            !PrinterUtil.IsCustomCommandSupportedPrinter(
                                                _lbxObjectHandler!.Lbx.CurrentModelName);
        IsInstoreCodeVisible.Value = method == ObjectInputMethodId.InstoreCode;
    }

    private void AddDisplayOnlyInputMethod(ObjectInputMethodId? method)
    {
        bool isDisplayOnlyMethod = method is ObjectInputMethodId.TaxPrice or ObjectInputMethodId.InstoreCode;
        // InstoreCode is added only when the constructor allowed it; TaxPrice is always allowed.
        var allowed = method != ObjectInputMethodId.InstoreCode || _allowInstoreCode;
        bool exists = LocalizedEnum.From(InputDataMethodList, method) is not null;
        
        // Adds the object's current TaxPrice or InstoreCode method from the master list when the
        // filtered list lacks it, so the picker can show that method.
        if (isDisplayOnlyMethod && allowed && !exists)
        {
            InputDataMethodList.Add(LocalizedEnum.From(_inputDataMethodList, method!.Value));
        }
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    public void FocusView()
    {
        _lbxObjectHandler?.FocusView();
    }

    private (ObjectInputMethodId InputMethodId, int DatabaseFieldIndex, bool Enabled) GetProperties(IPtObj obj)
    {
        // Linked objects and objects that cannot be edited disable the picker.
        var enabled = obj.LinkState != LinkStatus.Linked && obj.CanEdit;
        // Checks run in order: database merge, then print-time format, then custom command script,
        // and Manual otherwise. The first match wins.
        if (obj.IsDbMerge)
        {
            var mergeFieldStyle = obj.GetDbMergeProperty().MergeFieldStyle;
            var field = _lbxObjectHandler!.Lbx.GetDatabaseMergeFieldStyles()
                .FirstOrDefault(s => s.Name == mergeFieldStyle)?.FieldName;
            // Maps the style name to its field name, then to its position: a field third in
            // DatabaseFieldList gives (DatabaseField, 2). A field missing from the list gives
            // (Manual, -1).
            var index = DatabaseFieldList.IndexOf(field);
            return (index == -1 ? ObjectInputMethodId.Manual : ObjectInputMethodId.DatabaseField, index, enabled);
        }

        if (obj is ITextObj textObj && !string.IsNullOrEmpty(textObj.EditOnPrintFormat))
        {
            return (ObjectInputMethodId.PrinterInput, -1, enabled);
        }

        var script = _lbxObjectHandler!.Lbx.GetSummaryInformation().TransferScript;
        if (!string.IsNullOrEmpty(script) && FeatherScriptUtil.IsCustomCommandSet(obj.ObjectName, script))
        {
            if (obj is ITextObj)
                return (ObjectInputMethodId.TaxPrice, -1, enabled);
            if (obj is IBarcodeObj barcodeObj &&
                barcodeObj.GetBarcodeProperty().Protocol is BarcodeProtocol.EAN8 or BarcodeProtocol.EAN13)
                return (ObjectInputMethodId.InstoreCode, -1, enabled);
            return (ObjectInputMethodId.Manual, -1, enabled);
        }

        return (ObjectInputMethodId.Manual, -1, enabled);
    }

    private void SetInputMethodId(IPtObj obj, ObjectInputMethodId method)
    {
        switch (method)
        {
            // Each case clears the settings of the other methods, so GetProperties reads the new
            // method back. TaxPrice and InstoreCode leave any existing custom command script in
            // place.
            case ObjectInputMethodId.Manual:
                ClearDatabaseField(obj);
                ClearCustomCommand(obj);
                ClearPrinterInput(obj);
                break;
            case ObjectInputMethodId.DatabaseField:
                if (!obj.IsDbMerge)
                    ChangeDatabaseFieldIndex(obj, 0);
                ClearCustomCommand(obj);
                ClearPrinterInput(obj);
                break;
            case ObjectInputMethodId.PrinterInput:
                // Sets a fixed format string; a non-empty format is what GetProperties reports as
                // PrinterInput.
                SetPrinterInputFormat(obj, "%U");
                ClearDatabaseField(obj);
                ClearCustomCommand(obj);
                break;
            case ObjectInputMethodId.TaxPrice:
                ClearDatabaseField(obj);
                ClearPrinterInput(obj);
                break;
            case ObjectInputMethodId.InstoreCode:
                ClearDatabaseField(obj);
                ClearPrinterInput(obj);
                break;
        }
    }

    private void ChangeDatabaseFieldIndex(IPtObj obj, int value)
    {
        // Does nothing for -1, before a handler is set, or when there are no fields. This keeps
        // the list lookup below in range for index 0.
        if (value == -1 || _lbxObjectHandler == null || DatabaseFieldList.Count == 0)
        {
            return;
        }

        var fieldName = DatabaseFieldList[value];
        _mergeFieldProperty.ChangeMergeFieldIndex([obj], fieldName);
    }
}
