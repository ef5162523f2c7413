using Prism.Mvvm;
using Reactive.Bindings;
using LibLbx;
using LbxViewBase.Wpf.Util;
using LbxViewBase.Wpf.Services;
using System.Drawing;
using MediaColor = System.Windows.Media.Color;
using SystemColor = System.Drawing.Color;

namespace LbxViewBase.Wpf.Models;

internal partial class LbxObjectHandler : BindableBase, ILbxObjectHandler
{
    bool PtObjHasText(IPtObj obj) =>
        obj is ITextObj or IBarcodeObj or IArrangeObj;

    public bool IsGroupEnabled => SelectedObjects.Count > 1 && !SelectedObjects.OfType<ICableObj>().Any();
    public bool IsUngroupEnabled => SelectedObjects.OfType<IGroupObj>().Any();
    public bool IsCreateLinkEnabled => SelectedObjects.Count == 1 && (CurrentState != ILbxObjectHandler.State.EditingText && PtObjHasText(SelectedObjects[0]) && SelectedObjects[0].LinkState != LinkStatus.Child);
    public bool IsLinkEnabled
    {
        get
        {
            if (SelectedObjects.Count < 2 || !SelectedObjects.All(PtObjHasText))
            {
                return false;
            }
            // Only the first selected object may be database-merged. Any merged object after it
            // blocks linking.
            if (!SelectedObjects.Skip(1).All(obj => !obj.IsDbMerge))
            {
                return false;
            }
            return SelectedObjects.All(x => x.LinkState == LinkStatus.None);
        }
    }
    public bool IsUnlinkEnabled => SelectedObjects.All(PtObjHasText) && SelectedObjects.Any(x => x.LinkState != LinkStatus.None);

    public IPtObj? CreateLinkTextObject() => CreateLinkObject(ObjectType.Text);
    public IPtObj? CreateLinkBarcodeObject() => CreateLinkObject(ObjectType.Barcode);
    public void LinkSelectedObjects()
    {
        if (SelectedObjects.Count < 2)
        {
            return;
        }
        _undoManager.RegisterUndoPoint();
        _lbx.LayoutLink(SelectedObjects.ToArray());

        // The same objects are put back into the selection so that bindings and enablement react
        // to their new link state.
        SelectedObjects.ClearAndAddRange(SelectedObjects.ToList());
    }
    public void UnlinkSelectedObjects()
    {
        _undoManager.RegisterUndoPoint();
        _lbx.LayoutUnLink(SelectedObjects.ToArray());
        SelectedObjects.ClearAndAddRange(SelectedObjects.ToList());
    }
    /// <summary>
    /// Objects that are already link children cannot get a further linked object. In that case
    /// nothing is created and no undo point is registered.
    /// </summary>
    private IPtObj? CreateLinkObject(ObjectType type)
    {
        if (SelectedObjects[0].LinkState != LinkStatus.Child)
        {
            _undoManager.RegisterUndoPoint();
            IPtObj? newObject = _lbx.InsertLinkObj(SelectedObjects[0], type);
            if (newObject is null)
            {
                return null;
            }
            if (type == ObjectType.Text)
            {
                ((ITextObj)newObject).EditOnPrintFormat = "";
            }
            if (newObject is IBarcodeObj barcodeObject)
            {
                // SetInitialValue resets all barcode properties. The data is saved first and
                // restored afterwards so the link keeps the parent's content.
                string backup = barcodeObject.GetBarcodeProperty().Data;
                PtObjectUtil.SetInitialValue(barcodeObject, null);
                var property = barcodeObject.GetBarcodeProperty();
                property.Data = backup;
                barcodeObject.SetBarcodeProperty(property);
            }
            PtObjectUtil.SetObjectName(newObject, _lbx);
            SelectedObjects.ClearAndAdd(newObject);
            return newObject;
        }
        else
        {
            return null;
        }
    }
    private List<IGroupObj> ExtractPtGroupObject()
    {
        return SelectedObjects.OfType<IGroupObj>().ToList();
    }

    public void CutSelectedObjects()
    {
        // While text is being edited, cut and copy act on the selected text of the first selected
        // object, not on whole objects. No undo point is taken for this.
        if (CurrentState == ILbxObjectHandler.State.EditingText && GetSelectedPtObjs().Any())
        {
            var textObj = GetSelectedPtObjs()[0] as ITextObj;
            if (ClipboardUtil.CutOrCopyTextObjSelectedText(_clipboard, textObj, true))
            {
                IsRerenderRequired.Value = true;
            }
            return;
        }
        // RemoveSelectedObjects takes the one undo point of the cut.
        ClipboardUtil.CopyPtObjects(_clipboard, _lbx, GetSelectedPtObjs(), isCut: true);
        RemoveSelectedObjects();
    }

    public void CopySelectedObjects()
    {
        if (CurrentState == ILbxObjectHandler.State.EditingText && GetSelectedPtObjs().Any())
        {
            var textObj = GetSelectedPtObjs()[0] as ITextObj;
            if (ClipboardUtil.CutOrCopyTextObjSelectedText(_clipboard, textObj, false))
            {
                IsRerenderRequired.Value = true;
            }
            return;
        }
        ClipboardUtil.CopyPtObjects(_clipboard, _lbx, GetSelectedPtObjs(), isCut: false);
    }

    public void PasteSelectedObjects()
    {
        if (CurrentState == ILbxObjectHandler.State.ResizingObjects)
        {
            return;
        }
        if (CurrentTapeState == ILbxObjectHandler.TapeState.ResizingTapeLength)
        {
            return;
        }
        if (CurrentCutlineState == ILbxObjectHandler.CutlineState.MovingCutline)
        {
            return;
        }
        // While text is being edited, only plain Unicode text is inserted. The block is resized as
        // typed input and then the resize-by-input mode is switched off again.
        if (CurrentState == ILbxObjectHandler.State.EditingText && GetSelectedPtObjs().Any())
        {
            var text = _clipboard.GetData(System.Windows.DataFormats.UnicodeText)?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                var textObj = GetSelectedPtObjs().FirstOrDefault() as ITextObj;
                textObj?.SetResizebyInput(true);
                textObj?.AddText(text);
                textObj?.ResizeBlock(true, true, HandleNumber.Nowhere);
                textObj?.SetResizebyInput(false);
                SelectedTableObj?.UpdateSize();
                SetModified(false);
            }
            return;
        }
        // The potential undo point is kept only if something was actually pasted. An empty paste
        // discards it, so undo history gets no no-op entry.
        _undoManager.CreatePotentialUndoPoint();
        var pastedObjs = ClipboardUtil.PastePtObjects(_clipboard, _lbx);
        // It is always treated as non-database content when there is no database
        if (string.IsNullOrEmpty(_lbx.DatabaseFileName))
        {
            ClearDbMergeProperty(GetAllMergedObjs());
            ClearMergedDateTimesProperty();
        }
        UpdateMergeObjectsData();
        UpdateDateTimesData();
        if (pastedObjs.Count == 0)
        {
            _undoManager.DeletePotentialUndoPoint();
        }
        else
        {
            _undoManager.ResolvePotentialUndoPoint();
        }
        if (pastedObjs.Count > 0)
        {
            var textObjects = pastedObjs.OfType<ITextObj>();
            if (textObjects.Any(textObj => textObj.EditOnPrintFormat != ""))
            {
                UpdateInputOrderList();
            }
        }
        // LBX data paste
        if (SelectedCells.Count > 0 && pastedObjs.Count == 1 && SupportedInTable(pastedObjs[0]))
        {
            // Every selected cell gets the pasted object. The last cell takes the original and the
            // earlier cells take clones, so no two cells share one instance.
            foreach (var cell in SelectedCells)
            {
                TransferScriptUtil.RemoveObjectScript(_lbx, cell.GetObject());
                cell.RemoveObj();
                PtObjectUtil.SetObjectName(pastedObjs[0], _lbx);
                if (cell.Equals(SelectedCells[^1]))
                    cell.AssignObj(pastedObjs[0]);
                else
                    cell.AssignObj(pastedObjs[0].Clone());
            }
            UpdateObjsInTableCollection();
            UpdateCellObjsSize();
            RaiseObjectScrollRequested(GetSelectedCellRectangles().Aggregate(Rectangle.Union), ObjectScrollMode.NearestEdge);
            IsRerenderRequired.Value = true;
        }
        else if (pastedObjs.Count > 0)
        {
            foreach (var obj in pastedObjs)
                PtObjectUtil.SetObjectName(obj, _lbx);
            SelectedCells.Clear();
            SelectedObjects.ClearAndAddRange(pastedObjs);
            CurrentState = ILbxObjectHandler.State.SelectedObjects;
            RaiseObjectScrollRequested(pastedObjs.Select(obj => obj.Position).Aggregate(Rectangle.Union), ObjectScrollMode.NearestEdge);
        }
        else
        {
            SelectedCells.Clear();
            SelectedObjects.Clear();
            CurrentState = ILbxObjectHandler.State.None;
        }
        // Images are tried only when no label objects came from the clipboard. This runs after the
        // selection has already been cleared to State.None.
        if (pastedObjs.Count == 0 && ClipboardUtil.ExistPasteImages(_clipboard))
        {
            var imageData = ClipboardUtil.GetPasteImageData(_clipboard);
            if (imageData != null)
            {
                AddNewImageObjects(imageData);
                // The image data is disposed right after the objects are created, so
                // AddNewImageObjects must not keep a reference to it.
                imageData.Dispose();
            }
            else
            {
                List<string> pasteFiles = ClipboardUtil.GetPasteImageFiles(_clipboard);
                if (pasteFiles.Count > 0)
                {
                    AddNewImageObjects(pasteFiles);
                }
            }
        }
    }
    private void UpdateInputOrderList()
    {
        var allObj = PtObjectUtil.EnumerateAllPtObjects(Lbx.GetPtObjects()).ToList();
        if (allObj.Count == 0)
        {
            return;
        }
        // At most 255 text objects with an edit-on-print format are kept, taken in enumeration
        // order before sorting. They are then renumbered 1..n in their existing order, closing
        // gaps; for example orders 3, 7, 9 become 1, 2, 3.
        var lst = allObj.OfType<ITextObj>()
            .Where(x => x.EditOnPrintFormat != "")
            .Take(255)
            .OrderBy(x => x.EditOnPrintOrder)
            .ToList();
        if (lst.Count == 0)
        {
            return;
        }
        foreach ((var obj, int i) in lst.Select((obj, i) => (obj, i)))
        {
            obj.EditOnPrintOrder = i + 1;
        }
    }

    // Conditions for enabling Cut, Copy, and Delete commands
    // (Copy and Paste are separated in case copy becomes independent from cut in the future)
    public bool CanCutDelete => (SelectedObjects.FirstOrDefault() is ICableObj && SelectedCells.Count != 0) ? false : CanCopy;
    // Conditions for enabling Copy command
    public bool CanCopy
    {
        get
        {
            if (CurrentState == ILbxObjectHandler.State.EditingText && GetSelectedPtObjs().Any())
            {
                return !string.IsNullOrEmpty((GetSelectedPtObjs()[0] as ITextObj)!.SelectedText);
            }
            else
            {
                return GetSelectedPtObjs().Any();
            }
        }
    }
    // Conditions for enabling Paste command
    public bool CanPaste => CurrentState is not (ILbxObjectHandler.State.EditingText or ILbxObjectHandler.State.DraggingOnEditingText or ILbxObjectHandler.State.DraggingEditingTextToMove or ILbxObjectHandler.State.DraggingEditingTextToResize)
                            ? (ClipboardUtil.ExistPastePtObjects(_clipboard) || ClipboardUtil.ExistPasteImages(_clipboard))
                            : ClipboardUtil.ExistPastePtObjectsOrPlainText(_clipboard);

    // Check whether an object can be held as a cell object of a table
    private bool SupportedInTable(IPtObj ptObj)
    {
        // Confirm that the object is one of the following types
        return ptObj is ITextObj or IClipartObj or ISymbolObj or IBitmapObj or IBarcodeObj or IDateTimeObj;
    }
    // Acquire the object corresponding to a cell of a transparent table
    public void UpdateObjsInTableCollection()
    {
        var cellObjs = SelectedCells.Select(cell =>
        {
            var obj = cell.GetObject();
            // Empty cells get a text object that fits the cell, so each selected cell yields an
            // object.
            obj ??= CreateTextObjFitCell(SelectedTableObj, cell);
            return obj;
        });
        SelectedObjsInTable.ClearAndAddRange(cellObjs);
        // When re-acquiring SelectedObjsInTable after modifying cells in table, update cellObjsSize (MaterialView)
        UpdateCellObjsSize();
    }
    // Acquire only cells that have objects inside them and store them in SelectedObjsInTable before processing
    public void UpdateSelectedObjsInTableCollection()
    {
        // Unlike UpdateObjsInTableCollection, empty cells are skipped and no placeholder objects
        // are created.
        var cellObjs = SelectedCells.Select(cell => cell.GetObject()).Where(obj => obj is not null);
        SelectedObjsInTable.ClearAndAddRange(cellObjs);
    }
    // Give each selected empty cell a text object, so that an edit of the selection reaches those
    // cells too. The cells keep their size; the tables are laid out again when the scope ends.
    public IDisposable CreateTextObjectsInSelectedEmptyCells()
    {
        var tableObj = SelectedTableObj;
        var emptyCells = SelectedCells.Where(cell => cell.GetObject() is null).ToList();
        if (tableObj is null || emptyCells.Count == 0)
        {
            return System.Reactive.Disposables.Disposable.Empty;
        }
        emptyCells.ForEach(cell => CreateTextObjPreservingCellSize(tableObj, cell));
        UpdateSelectedObjsInTableCollection();
        return System.Reactive.Disposables.Disposable.Create(UpdateCellObjsSize);
    }

    public bool CanMoveSelectedObjectsZOrder(MoveZOrderType type) => _lbx.CanMoveZOrder(type, SelectedObjects.ToArray());

    public void MoveSelectedObjectsZOrder(MoveZOrderType type)
    {
        _lbx.MoveZOrder(type, SelectedObjects.ToArray());
        ObjectsZOrderChanged?.Invoke(this, EventArgs.Empty);
    }

    public void RotateSelectedObjects(bool isTurnedLeft)
    {
        // Rotation can change the label size, so listeners are told to recheck it.
        _lbx.LayoutRotate(isTurnedLeft, SelectedObjects.ToArray());

        // Notify LabelSizeMayChanged (rotating objects may change label dimensions)
        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Helper method that retrieves the merge field name from an object
    /// </summary>
    private string? GetMergeFieldName(IPtObj obj)
    {
        var fieldStyle = obj.GetDbMergeProperty().MergeFieldStyle;
        return _lbx.GetDatabaseMergeFieldStyles().FirstOrDefault(s => s.Name == fieldStyle)?.FieldName;
    }

    /// <summary>
    /// Method that returns the rectangle of objects bound to the specified merge field (in display coordinates)
    /// </summary>
    public IEnumerable<Rectangle> GetMergedObjRects(string mergeField)
    {
        var mergedObjs = GetMergedObjs().Where(obj => GetMergeFieldName(obj) == mergeField).ToList();
        var children = PtObjectUtil.EnumerateAllPtObjects(_lbx).Where(obj => obj.LinkState == LinkStatus.Child).ToList();
        // Link children of the matching merged parents are found by shared LinkId, so their
        // rectangles are highlighted too.
        var childrenFromParents = mergedObjs.SelectMany(parent => children.Where(child => child.LinkId == parent.LinkId)).ToList();
        // Positions are logical and are converted to display coordinates. This requires
        // _lpToDpConverter to have been set.
        return mergedObjs.Concat(childrenFromParents).Select(obj => obj.Position).Select(_lpToDpConverter!);
    }

    /// <summary>
    /// Method to set the TextClickBehavior query function
    /// </summary>
    public void SetTextClickBehavior(Func<TextClickBehavior> getTextClickBehavior) => _getTextClickBehavior = getTextClickBehavior;

    /// <summary>
    /// Method to set the Default Font Name
    /// </summary>
    public void SetDefaultFontName(string? defaultFontName)
    {
        DefaultFontName = defaultFontName;
    }

    /// <summary>
    /// Method to add a free cutline at the specified display coordinates
    /// </summary>
    public bool AddFreeCutline(Point point)
    {
        if (_dpToLpConverter is null) return false;
        _undoManager.CreatePotentialUndoPoint();
        var lpPoint = _dpToLpConverter(point);
        // Cutlines are one-dimensional positions along the label length, which is Y for portrait
        // and X for landscape.
        int lpPos = _lbx.IsPortrait ? lpPoint.Y : lpPoint.X;

        // The undo point is resolved only when the cutline was really added, for example not when
        // it is outside the allowed range or already present.
        bool ret = _lbx.AddFreeCutline(lpPos);
        if (ret)
        {
            _undoManager.ResolvePotentialUndoPoint();
            return ret;
        }
        else
        {
            _undoManager.DeletePotentialUndoPoint();
            return ret;
        }
    }

    /// <summary>
    /// Method to remove a free cutline at the specified logical coordinates
    /// </summary>
    public bool RemoveFreeCutline(int lpPos) => _lbx.RemoveFreeCutline(lpPos);

    /// <summary>
    /// Method to add a free cutline at the specified logical coordinates
    /// </summary>
    public bool AddFreeCutline(int lpPos) => _lbx.AddFreeCutline(lpPos);

    /// <summary>
    /// Method to get all cutline positions
    /// </summary>
    public int[]? GetCutlines() => _lbx.GetCutlines();
    public int[]? GetCutlines(bool isReal) => _lbx.GetCutlines(isReal);
    /// <summary>
    /// Method to get all free cutline positions
    /// </summary>
    public int[]? GetFreeCutlines() => _lbx.GetFreeCutlines();
    public int[]? GetFreeCutlines(bool isReal) => _lbx.GetFreeCutlines(isReal);

    /// <summary>
    /// Method to set regular cutline
    /// </summary>
    public void SetRegularCutline(int lpInterval) => _lbx.SetRegularCutline(lpInterval);

    /// <summary>
    /// Method to get the interval of the current regular cutline
    /// </summary>
    public int GetRegularCutlineInterval() => _lbx.GetRegularCutline();

    /// <summary>
    /// Method to get the minimum and maximum label length values for the current printer
    /// </summary>
    public (int min, int max) GetCutlineMinMax()
    {
        var result = _lbx.GetCutlineMinMax();
        return (result.Item1, result.Item2);
    }

    /// <summary>
    /// Method to clear all cutlines
    /// </summary>
    public void ClearCutlines()
    {
        // An interval of 0 turns the regular cutline off. The free positions are read afterwards
        // with isReal false and removed one by one.
        _lbx.SetRegularCutline(0); // Disable regular cutline
        var freeCutlines = _lbx.GetFreeCutlines(false);
        foreach (var pos in freeCutlines)
        {
            _lbx.RemoveFreeCutline(pos);
        }
    }

    /// <summary>
    /// Method to remove a free cutline at the specified display coordinates
    /// </summary>
    public void RemoveFreeCutline(Point point)
    {
        if (_dpToLpConverter is null) return;
        _undoManager.RegisterUndoPoint();
        var lpPoint = _dpToLpConverter(point);
        int lpPos = _lbx.IsPortrait ? lpPoint.Y : lpPoint.X;
        _lbx.RemoveFreeCutline(lpPos);
    }

    /// <summary>
    /// Method to remove the regular cutline
    /// </summary>
    public void RemoveRegularCutline()
    {
        _undoManager.RegisterUndoPoint();
        _lbx.SetRegularCutline(0); // Disable by setting the interval to 0
    }

    /// <summary>
    /// Method to check whether a free cutline exists at the specified position (within tolerance)
    /// </summary>
    public bool HasFreeCutline(Point point)
    {
        // When AUTO LENGTH is OFF, the real cutline positions are used for the judgment
        bool isReal = !_lbx.IsAutoLength;
        var freeCutlines = _lbx.GetFreeCutlines(isReal);
        return HasCutline(point, freeCutlines);
    }

    /// <summary>
    /// Method to check whether a regular cutline exists at the specified position (within tolerance)
    /// </summary>
    public bool HasRegularCutline(Point point)
    {
        bool isReal = !_lbx.IsAutoLength;
        var allCutlines = _lbx.GetCutlines(isReal);
        var freeCutlines = _lbx.GetFreeCutlines(isReal);
        // Regular cutlines are the ones in the full list that are not free cutlines. A regular
        // line at the same position as a free one is therefore treated as free only.
        var regularCutlines = allCutlines.Except(freeCutlines).ToArray();
        return HasCutline(point, regularCutlines);
    }

    /// <summary>
    /// Method to check whether any cutline exists at the specified position (within tolerance)
    /// </summary>
    public bool HasCutline(Point point)
    {
        bool isReal = !_lbx.IsAutoLength;
        var cutlines = _lbx.GetCutlines(isReal);
        return HasCutline(point, cutlines);
    }

    /// <summary>
    /// Common method to determine cutline presence
    /// </summary>
    private bool HasCutline(Point point, int[]? lpCutlines)
    {
        if (_dpToLpConverter is null || lpCutlines is null || lpCutlines.Length == 0)
        {
            return false;
        }
        // Exclude outside the label area
        if (!IsInsideLabel(point))
        {
            return false;
        }

        var lpPoint = _dpToLpConverter(point);
        int lpPos = _lbx.IsPortrait ? lpPoint.Y : lpPoint.X;

        // Tolerance in logical coordinates (approximately 5 pixels in display coordinates)
        var lpTolerance = _dpToLpConverter(new Point(0, 5)).Y;

        // True if any cutline lies within the tolerance on either side of the point, along the
        // label's length axis.
        return lpCutlines.Any(cutlinePos => Math.Abs(lpPos - cutlinePos) <= lpTolerance);
    }
    /// <summary>
    /// Method to check whether a position is within the label area
    /// </summary>
    private bool IsInsideLabel(Point dpPoint)
    {
        if (_lpToDpConverter is null) return false;
        Rectangle lpSheetRect = Rectangle.Empty;
        _lbx.GetSheetRect(ref lpSheetRect, false);
        Rectangle dpLabelRect = _lpToDpConverter(lpSheetRect);
        int dpMargin = 15; // Margin in display coordinates
        // The hit area is widened by 15 display pixels only on the leading side of the length
        // axis: left for portrait, top for landscape. Cutline markers drawn just outside the sheet
        // are still hit.
        Rectangle marginRect = _lbx.IsPortrait
            ? new(dpLabelRect.X - dpMargin, dpLabelRect.Y, dpLabelRect.Width + dpMargin, dpLabelRect.Height)
            : new(dpLabelRect.X, dpLabelRect.Y - dpMargin, dpLabelRect.Width, dpLabelRect.Height + dpMargin);
        return marginRect.Contains(dpPoint);
    }
    /// <summary>
    /// Update merge objects with database data
    /// </summary>
    public void UpdateMergeObjectsData()
    {
        // DatabaseRecordNo is 1-based. A value of 0 gives index -1, which means no record is
        // selected, so nothing is merged.
        int index = _lbx.DatabaseRecordNo - 1;
        if (index == -1) { return; }
        // A merged object shows its database cell's text as it is; dates and numbers take the
        // formats set by SetOption.
        string Read(object o) => DatabaseConverter.FormatData(o, _dateType, _timeType, _isNumberSeparator);
        foreach (var obj in GetMergedObjs())
        {
            string? mergeField = GetMergeFieldName(obj);
            if (mergeField is null)
            {
                // An object whose merge style no longer matches any field style loses its merge
                // property instead of keeping stale data.
                ClearDbMergeProperty([obj]);
                continue;
            }
            try
            {
                if (DatabaseData.Value!.Columns.Contains(mergeField))
                {
                    string value = Read(DatabaseData.Value.Rows[index][mergeField]);
                    obj.Text = value;
                }
                // Joined fields also need to be managed so that zero-padding can be applied, so check the list of joined fields
                else if (_lbx.GetDatabaseFields().Where(x => x.IsJoinedField).Select(x => x.FieldName).Contains(mergeField))
                {
                    string joinedFieldData = JoinedFieldUtil.GetJoinedFieldData(
                        mergeField,
                        JoinedFieldUtil.GetJoinedFieldColumns(mergeField, DatabaseData.Value.Columns),
                        DatabaseData.Value.Rows[index],
                        Read);
                    obj.Text = joinedFieldData;
                }
            }
            catch (IndexOutOfRangeException) { }
            ClearMergedObjsInputMethod(obj);
        }
        RefreshMergedObjectsLayout();
    }
    /// <summary>
    /// Method to refresh the layout after updating merged objects
    /// </summary>
    private void RefreshMergedObjectsLayout()
    {
        var allPtObjs = _lbx.GetPtObjects();
        if (allPtObjs.Any())
        {
            foreach (var ptObj in allPtObjs)
            {
                if (ptObj is ITextObj textObj)
                {
                    // Objects with a resolvable merge field are shrunk to fit their new content.
                    if (GetMergeFieldName(textObj) is not null)
                    {
                        // Adjust size for objects that had their size reset (main body) (TensorWebRenderer side)
                        textObj.ShrinkObjectSize();
                    }
                    var innerObjs = textObj.GetInnerObjects();
                    if (innerObjs.Any())
                    {
                        // Only text blocks holding merged inner objects are resized. Link parents
                        // then refresh all link children so the children follow the new text.
                        if (Array.Exists(innerObjs, x => x.IsDbMerge))
                        {
                            textObj.ResizeBlock(true, true, HandleNumber.Nowhere);
                            if (textObj.LinkState == LinkStatus.Parent)
                            {
                                _lbx.UpdateLinkObjAll();
                            }
                        }
                    }
                }
            }
        }
        // Also adjust objects in tables
        foreach (var cellTextObj in allPtObjs
            .OfType<ITableObj>().SelectMany(tableObj => PtObjectUtil.GetAllCellObjects(tableObj) ?? Array.Empty<IPtObj>())
            .OfType<ITextObj>()
            .Where(textObj => textObj.IsDbMerge && GetMergeFieldName(textObj) is not null))
        {
            cellTextObj.ShrinkObjectSize();
        }
        // Adding an empty range leaves the selection unchanged; it is called right after the
        // layout change.
        SelectedObjects.AddRange(Array.Empty<IPtObj>());
        UpdateCellObjsSize();
        SetModified(false);
        SelectedTextChanged.Value = false;
        IsRerenderRequired.Value = true;

        // Notify MergedObjectsLayoutRefreshed event
        MergedObjectsLayoutRefreshed?.Invoke(this, EventArgs.Empty);
    }
}
