/*
 * Adds, removes, groups and database-merges objects on the label document held in _lbx, and
 * applies printer, media, length, margin, database-source and editor option changes to it. Most
 * mutating methods register an undo point with _undoManager first, then change the document, then
 * update the shared selection state (SelectedObjects, SelectedCells, SelectedObjsInTable,
 * CurrentState) and raise LabelSizeMayChanged or set IsRerenderRequired so the view redraws.
 * Database merging is a two-step protocol: MergeablePtObjectPosition, called with a device point,
 * records a target in _replaceDbObj, and DropDatabaseField later reuses that target or creates a
 * new text object. Printer, media and margin changes run inside a CableWrapObjectsResizeHelper
 * built over the document's cable objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Util;
using LibLbx;
using static LbxViewBase.Wpf.Models.ILbxObjectHandler;

namespace LbxViewBase.Wpf.Models;

internal partial class LbxObjectHandler
{
    /// <summary>
    /// Creates one object of objType in the document, applies default values and a name, and
    /// selects it unless isCell is true, in which case selection and CurrentState are left as they
    /// were. Text objects get no undo point here, unlike every other type.
    /// </summary>
    private IPtObj AddNewObject(ObjectType objType, Rectangle rect, bool adjust, bool isCell)
    {
        if (objType != ObjectType.Text)
        {
            _undoManager.RegisterUndoPoint();
        }

        // Text created while in one of the two text-insert states skips the rerender flag, the
        // label-size event and the scroll at the end; text created in any other state still gets
        // them.
        var isInsertingText = objType == ObjectType.Text && (CurrentState == State.SelectedToInsertHorizontalText ||
            CurrentState == State.SelectedToInsertVerticalText);

        // Table is the only type for which the document is told not to set the position after
        // creation.
        var allowSetPositionAfterCreate = objType != ObjectType.Table;

        var newObj = _lbx.AddNewObject(objType, rect, adjust, allowSetPositionAfterCreate);
        // Defaults, including DefaultFontName, are applied before _onTextCreated runs, so the
        // callback receives an initialized object.
        PtObjectUtil.SetInitialValue(in newObj, DefaultFontName);

        if (objType == ObjectType.Text)
        {
            _onTextCreated?.Invoke(newObj);
        }

        newObj.SetObjectName(_lbx);

        if (!isCell)
        {
            SelectedCells.Clear();
            SelectedObjects.ClearAndAdd(newObj);
            CurrentState = State.SelectedObjects;
        }

        if (!isInsertingText)
        {
            IsRerenderRequired.Value = true;
            LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
            // Scrolls so the top-left corner of the new object's position comes into view.
            RaiseObjectScrollRequested(newObj.Position, ObjectScrollMode.TopLeft);
        }

        return newObj;
    }

    /// <summary>
    /// Wraps the single path in a one-element collection; First returns the only object created
    /// from it.
    /// </summary>
    public IPtObj AddNewImageObject(string filePath, bool isCell = false)
        => AddNewImageObjects([filePath], isCell).First();

    public IEnumerable<IPtObj> AddNewImageObjects(IEnumerable<string> filePaths) =>
        AddNewImageObjects(filePaths, isCell: false);

    /// <summary>
    /// One undo point is registered for the whole batch, not one per file.
    /// </summary>
    private IEnumerable<IPtObj> AddNewImageObjects(IEnumerable<string> filePaths, bool isCell)
    {
        _undoManager.RegisterUndoPoint();

        // ToList runs the Select exactly once here; without it the lambda would run again each
        // time newObjs is enumerated (selection, the Union below and the caller), adding duplicate
        // bitmaps to the document.
        var newObjs = filePaths.Select(filePath =>
        {
            // Bitmaps are created with an empty rectangle and adjust set to true; the cast relies
            // on the document returning an IBitmapObj for ObjectType.Bitmap.
            var newObject = (_lbx.AddNewObject(ObjectType.Bitmap, Rectangle.Empty, adjust: true, true) as IBitmapObj)!;

            // Loading the image from the path is routed through _heavyProcess rather than called
            // directly.
            _heavyProcess.DoHeavyProcess(() => PtObjectUtil.SetInitialValue(in newObject, filePath, _lbx));

            newObject.SetObjectName(_lbx);

            return newObject;
        }).ToList();

        if (!isCell)
        {
            SelectedCells.Clear();
            SelectedObjects.ClearAndAddRange(newObjs);
            CurrentState = State.SelectedObjects;
        }

        IsRerenderRequired.Value = true;
        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);

        // The scroll target is the union of all new positions, e.g. (0,0,10,10) and (20,5,10,10)
        // give (0,0,30,15). Aggregate without a seed throws InvalidOperationException on an empty
        // sequence, so an empty filePaths list fails here after the objects, selection and undo
        // point have been processed.
        var changedPosition = newObjs.Select(obj => obj.Position).Aggregate(Rectangle.Union);
        RaiseObjectScrollRequested(changedPosition, ObjectScrollMode.TopLeft);
        return newObjs;
    }

    /// <summary>
    /// Same flow as the file-based batch but for one image read from a stream, without
    /// _heavyProcess and with no isCell option, so the new bitmap is always selected.
    /// </summary>
    public IPtObj AddNewImageObjects(MemoryStream memoryStream)
    {
        _undoManager.RegisterUndoPoint();
        var newObject = (_lbx.AddNewObject(ObjectType.Bitmap, Rectangle.Empty, adjust: true, true) as IBitmapObj)!;
        PtObjectUtil.SetInitialValue(in newObject, memoryStream, _lbx);
        newObject.SetObjectName(_lbx);

        SelectedCells.Clear();
        SelectedObjects.ClearAndAdd(newObject);
        CurrentState = State.SelectedObjects;

        IsRerenderRequired.Value = true;
        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
        RaiseObjectScrollRequested(newObject.Position, ObjectScrollMode.TopLeft);
        return newObject;
    }

    /// <summary>
    /// Only records the pending shape type and the callback and sets IsCreatingShape; no object is
    /// added to the document by this method.
    /// </summary>
    public void AddNewShapeObject(ObjectType objType, ShapeObjectType shapeObjectType, Action<IPtObj> onShapeCreationStarted)
    {
        _onShapeCreationStarted = onShapeCreationStarted;

        CreatingShape = (objType, shapeObjectType);
        IsCreatingShape = true;
    }

    /// <summary>
    /// Discards the potential undo point instead of registering one. If _resizingObj is set, that
    /// object is removed from the document, the resize is cancelled and the state returns to None.
    /// </summary>
    public void CancelCreatingShape()
    {
        _undoManager.DeletePotentialUndoPoint();
        IsCreatingShape = false;

        if (_resizingObj is not null)
        {
            _lbx.Remove(_resizingObj);
            CancelObjectResize();
            IsRerenderRequired.Value = true;
            CurrentState = State.None;
        }
    }

    /// <summary>
    /// Objects selected inside a table are taken out of SelectedObjsInTable and removed from their
    /// cell through SelectedTableObj; any other object is deselected if needed and removed from the
    /// document. Only LabelSizeMayChanged is raised; the rerender flag is not set.
    /// </summary>
    public void RemoveObject(IPtObj obj)
    {
        _undoManager.RegisterUndoPoint();

        if (SelectedObjsInTable.Contains(obj))
        {
            SelectedObjsInTable.Remove(obj);

            SelectedTableObj.RemoveCellObj(obj);
        }
        else
        {
            if (SelectedObjects.Contains(obj))
            {
                SelectedObjects.Remove(obj);
            }

            _lbx.Remove(obj);
        }

        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// In EditingText state with a selection, delete acts on the selected characters of the first
    /// selected text object and returns without an undo point; otherwise every selected object is
    /// deleted.
    /// </summary>
    public void RemoveSelectedObjects()
    {
        if (CurrentState == State.EditingText && GetSelectedPtObjs().Any())
        {
            if (GetSelectedPtObjs().FirstOrDefault() is ITextObj text)
            {
                if (!string.IsNullOrEmpty(text.SelectedText))
                {
                    // Selection ends may be in either order. Example: text "abcdefgh", start 5,
                    // end 2, SelectedText "cde" gives deleteStart 2, Remove(2,3) yields "abfgh",
                    // and both ends collapse to 2.
                    var deleteStart = Math.Min(text.SelectionStart, text.SelectionEnd);
                    text.Text = text.Text.Remove(deleteStart, text.SelectedText.Length);
                    text.SelectionStart = deleteStart;
                    text.SelectionEnd = deleteStart;
                    IsRerenderRequired.Value = true;
                }
            }

            return;
        }

        _undoManager.RegisterUndoPoint();

        CancelObjectResize();

        // Each object's transfer script is removed before the object itself; objects selected
        // inside a table are removed from SelectedTableObj's cells, all others from the document.
        foreach (var ptObj in GetSelectedPtObjs())
        {
            TransferScriptUtil.RemoveObjectScript(_lbx, ptObj);

            if (SelectedObjsInTable.Contains(ptObj))
            {
                SelectedTableObj.RemoveCellObj(ptObj);
            }
            else
            {
                _lbx.Remove(ptObj);
            }
        }

        // Link references are refreshed once, after every selected object is gone.
        _lbx.LinkObjRefresh();

        // All three selection collections are emptied and the state reset, since the objects they
        // held no longer exist.
        SelectedCells.Clear();
        SelectedObjsInTable.Clear();
        SelectedObjects.Clear();
        CurrentState = State.None;

        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Acts only on text objects whose text is null or empty and that are neither database-merged
    /// nor link children; any other object returns unchanged. A table holding the object in a cell
    /// gets it removed from that cell, otherwise it is removed from the document.
    /// </summary>
    public void RemoveEmptyTextObj(ITextObj textObj)
    {
        if (!string.IsNullOrEmpty(textObj.Text) || textObj.IsDbMerge || textObj.LinkState == LinkStatus.Child)
        {
            return;
        }

        TransferScriptUtil.RemoveObjectScript(_lbx, textObj);

        var allTableObjs = _lbx.GetPtObjects().Select(obj => obj.AsTableObj());

        // Matches by reference or Equals, so an equal object instance in a table cell is also
        // treated as textObj.
        if (allTableObjs.Where(tableObj => tableObj is not null).FirstOrDefault(tableObj => tableObj!.GetAllCellObjects()?.Any(obj => obj == textObj || obj.Equals(textObj)) ?? false) is { } it)
        {
            var sameObjInTable = SelectedObjsInTable.FirstOrDefault(obj => obj == textObj || obj.Equals(textObj));

            if (sameObjInTable is not null)
            {
                SelectedObjsInTable.Remove(sameObjInTable);
            }

            it.RemoveCellObj(textObj);
        }
        else
        {
            var samePtObj = SelectedObjects.FirstOrDefault(obj => obj == textObj || obj.Equals(textObj));

            if (samePtObj is not null)
            {
                SelectedObjects.Remove(samePtObj);
            }

            _lbx.Remove(textObj);
        }

        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Merges a dropped database field into a text object. The target is _replaceDbObj as left by
    /// MergeablePtObjectPosition; if that is null, an empty table cell under the drop point
    /// receives a new text object, and any other spot gets a free-standing text object at the drop
    /// point.
    /// </summary>
    public void DropDatabaseField(string fieldName, Point point)
    {
        void SetObjectName(IPtObj ptObj, string name)
        {
            var prop = ptObj.GetExtraProperty();
            prop.ObjectName = name;
            ptObj.SetExtraProperty(prop);
        }

        _undoManager.RegisterUndoPoint();

        var mergeObj = _replaceDbObj;

        // The drop point arrives in device coordinates and is converted to logical units for hit
        // testing and placement.
        var targetPos = _dpToLpConverter(point);

        if (mergeObj is null)
        {
            var tableObject = _lbx.ObjectAt(targetPos).AsTableObj();
            var cell = tableObject?.GetCellAt(targetPos);

            // Only a cell with no object gets a cell text; a cell that already holds an object
            // falls to the else branch and a free-standing text is created at the drop point
            // instead.
            if (cell is not null && cell.GetObject() is null)
            {
                // Storing the cell text in _replaceDbObj also makes the check below clear the
                // selection rather than select the new text.
                mergeObj = _replaceDbObj = CreateTextObj(cell);
                SetObjectName(mergeObj, fieldName);
            }
            else
            {
                var text = _lbx.AddNewObject(ObjectType.Text, Rectangle.Empty, adjust: false) as ITextObj;

                PtObjectUtil.SetInitialValue(text!, DefaultFontName);
                _onDatabaseTextCreated?.Invoke(text);

                text!.IsVertical = false;
                text.SetTextControl(TextControl.AutoFixed);

                // The size is the larger of the init constants and the size produced by the
                // defaults; e.g. a default width below DBTextObjectInitWidth is replaced by that
                // constant.
                var width = Math.Max(DBTextObjectInitWidth, text.Position.Width);
                var height = Math.Max(DBTextObjectInitHeight, text.Position.Height);

                text.Text = "";
                text.MoveTo(new Rectangle(targetPos, new Size(width, height)));

                mergeObj = text;

                SetObjectName(mergeObj, fieldName);

                RaiseObjectScrollRequested(mergeObj.Position, ObjectScrollMode.TopLeft);
            }
        }

        // The field name is mapped to a merge field style name, and the merge starts at record
        // offset 0.
        var mergeFieldName = GetOrAddMergeFieldStyle(fieldName);
        var prop = mergeObj.GetDbMergeProperty();
        prop.MergeFieldStyle = mergeFieldName;
        prop.RecordOffset = 0;
        mergeObj.SetDbMergeProperty(prop);

        UpdateMergeObjectsData();

        // _replaceDbObj is null only when a free-standing text was just created, so only that case
        // selects the merged object; merging into an existing object or a new cell text clears the
        // selection.
        if (_replaceDbObj is null)
        {
            SelectedCells.Clear();
            SelectedObjects.ClearAndAdd(mergeObj);
            CurrentState = State.SelectedObjects;
        }
        else
        {
            SelectedCells.Clear();
            SelectedObjects.Clear();
            CurrentState = State.None;
        }

        IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// _preventFocusMoving holds the caller's value only while LabelSizeMayChanged handlers run and
    /// is reset to false afterwards.
    /// </summary>
    public void SetModified(bool preventFocusMoving = false)
    {
        _preventFocusMoving = preventFocusMoving;
        _lbx.IsModified = true;
        LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
        _preventFocusMoving = false;
    }

    /// <summary>
    /// Mergeable means editable and not Linked; link children and unlinked objects both pass.
    /// </summary>
    private static bool IsObjectMergeable(IPtObj ptObj) => ptObj.CanEdit && ptObj.LinkState != LinkStatus.Linked;

    /// <summary>
    /// Returns, in device coordinates, the rectangle a database field would merge into at point,
    /// and records the existing target object in _replaceDbObj. The target is reset at the start of
    /// each call so a previous point's target is never reused.
    /// </summary>
    public Rectangle MergeablePtObjectPosition(Point point)
    {
        _replaceDbObj = null;

        if (_dpToLpConverter is null || _lpToDpConverter is null)
        {
            return Rectangle.Empty;
        }

        var pt = _dpToLpConverter(point);
        var obj = _lbx.ObjectAt(pt);

        // When nothing mergeable is found, Rectangle.Empty is still passed through
        // _lpToDpConverter.
        var position = Rectangle.Empty;

        if (PtObjHasText(obj) && IsObjectMergeable(obj))
        {
            _replaceDbObj = obj;
            position = _replaceDbObj.Position;
        }
        else if (obj.AsTableObj() is { } tableObj)
        {
            var cell = tableObj.GetCellAt(pt);

            if (cell is null)
            {
                return Rectangle.Empty;
            }

            var cellHandle = tableObj.AdrToHandle(cell.Address);
            var cellObj = cell.GetObject();

            // An empty cell is highlighted but _replaceDbObj stays null, so DropDatabaseField
            // finds the cell again and creates text in it.
            if (cellObj is null)
            {
                position = tableObj.GetCellRect(cellHandle);
            }
            else if (PtObjHasText(cellObj) && IsObjectMergeable(cellObj))
            {
                _replaceDbObj = cellObj;
                position = tableObj.GetCellRect(cellHandle);
            }
        }

        return _lpToDpConverter(position);
    }

    /// <summary>
    /// Does nothing when both the name and the id already match; otherwise the printer change, size
    /// event and printer-changed event all happen inside the cable helper's scope.
    /// </summary>
    public void ChangePrinter(string name, uint pid)
    {
        if (name == _lbx.CurrentPrinterName && pid == _lbx.CurrentPrinterId)
        {
            return;
        }

        using (new CableWrapObjectsResizeHelper(_lbx.GetPtObjects().OfType<ICableObj>()))
        {
            _lbx.ChangePrinter(name, pid);

            LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);

            OnPrinterChanged(new PrinterChangedEventArgs(name));
        }
    }

    /// <summary>
    /// IsAutoResize is applied from _isAutoResize before MediaId is set. Any exception from these
    /// assignments is swallowed, so IsLbxAutoLength and LabelSizeMayChanged are skipped when the
    /// media change fails.
    /// </summary>
    public void ChangeMedia(int mediaId)
    {
        if (_lbx.MediaId == mediaId)
        {
            return;
        }

        try
        {
            using (new CableWrapObjectsResizeHelper(_lbx.GetPtObjects().OfType<ICableObj>()))
            {
                _lbx.IsAutoResize = _isAutoResize;
                _lbx.MediaId = mediaId;

                IsLbxAutoLength.Value = _lbx.IsAutoLength;

                LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        catch
        {
            // NOTE: 自動長さ/長さ固定が用紙と一致しないエラー
        }
    }

    /// <summary>
    /// Returns the document's success flag and raises the size event only on success; unlike
    /// margin, no cable helper is used.
    /// </summary>
    public bool ChangeLength(int length_lbxunit)
    {
        var result = _lbx.ChangeLength(length_lbxunit);

        if (result)
        {
            LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
        }

        return result;
    }

    /// <summary>
    /// Passes false as the second argument to the document and raises the size event only when it
    /// reports success.
    /// </summary>
    public bool ChangeMargin(int length_lbxunit)
    {
        using (new CableWrapObjectsResizeHelper(_lbx.GetPtObjects().OfType<ICableObj>()))
        {
            var result = _lbx.ChangeMargin(length_lbxunit, false);

            if (result)
            {
                LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }
    }

    public bool SetKumimoji(ITextObj text) => text.SetKumimoji(_canvas);

    /// <summary>
    /// Fields and merge styles are read before the source properties change and written back
    /// afterwards, so switching the file keeps them.
    /// </summary>
    public void ChangeDatabaseFileNameWithoutCheck(string filePath, string fileName)
    {
        var fields = _lbx.GetDatabaseFields();
        var mergeFieldStyles = _lbx.GetDatabaseMergeFieldStyles();

        _lbx.DatabaseSourceType = DatabaseSourceType.Table;
        _lbx.DatabaseFileName = filePath;
        _lbx.DatabaseTableName = fileName;
        _lbx.DatabaseType = DatabaseType.File;

        _lbx.SetDatabaseFields(fields);
        _lbx.SetDatabaseMergeFieldStyles(mergeFieldStyles);
    }

    /// <summary>
    /// Points the document at a table-type file source. When file, table and header option are
    /// unchanged, merges to fields that still exist survive; otherwise fields are rebuilt from the
    /// source columns only when databaseDataChanged is true, and the view data is replaced only
    /// then.
    /// </summary>
    public void SetDatabaseData(
        DataTable source,
        string filePath,
        string tableName,
        bool useFirstRowAsHeader,
        bool databaseDataChanged)
    {
        if (_lbx.DatabaseFileName.IsSameFileName(filePath) &&
            _lbx.DatabaseTableName.Equals(tableName) &&
            _lbx.IsFieldNameFromDatabaseTopLine == useFirstRowAsHeader)
        {
            // NOTE:
            // フィールド名とJoinedFieldが一致しているか確認
            // 同じ名前のフィールドに対してはMergeFieldStyleをクリアしない
            var fieldNames = source.Columns.ToColumnNames().ToList();
            var joinedFieldNames = _lbx.GetDatabaseFields()
                .Where(x => x.IsJoinedField)
                .Select(x => x.FieldName)
                .ToList();

            // Objects merged to a name that is neither a new column nor a joined field lose their
            // merge. Example: columns Name and Code, joined Full; an object merged to Price is
            // cleared, one merged to Code is kept.
            ClearDbMergeProperty(GetMergedObjs(), fieldNames, joinedFieldNames);

            var fields = fieldNames
                .Select(field => new DatabaseField() { FieldName = field })
                .ToArray();

            var mergeFieldStyles = fieldNames
                .Select(field => new DatabaseMergeFieldStyle()
                {
                    FieldName = field,
                    Name = field,
                    IsJoinedField = false
                })
                .ToArray();

            _lbx.SetDatabaseFields(fields);
            _lbx.SetDatabaseMergeFieldStyles(mergeFieldStyles);
            // Fields were just rebuilt from columns alone, so the joined fields read earlier are
            // appended back here.
            SetJoinedFields(joinedFieldNames);

            UpdateDateTimesData();
        }
        else
        {
            DatabaseField[] fields;
            DatabaseMergeFieldStyle[] mergeFieldStyles;

            if (databaseDataChanged)
            {
                // NOTE: コピーしたファイルに開く場合、
                // フィールド更新だけだと以前のフィールド名がLBXファイルに残るため、
                // 以下の処理でフィールド名をクリアする
                var fieldNames = source.Columns.ToColumnNames().ToList();
                fields = fieldNames
                    .Select(field => new DatabaseField() { FieldName = field })
                    .ToArray();

                mergeFieldStyles = fieldNames
                    .Select(field => new DatabaseMergeFieldStyle()
                    {
                        FieldName = field,
                        Name = field,
                        IsJoinedField = false
                    })
                    .ToArray();

                // FilePathが異なる場合、条件にかかわらずMergeFieldStyleをクリアしてしまうので、ここでクリア
                if (NeedsClearDbMergeProperty(filePath, tableName, mergeFieldStyles))
                {
                    ClearDbMergeProperty(GetAllMergedObjs());
                    ClearMergedDateTimesProperty();
                }
            }
            else
            {
                // With unchanged data the existing fields and styles are kept and written back
                // after the source properties change.
                fields = _lbx.GetDatabaseFields();
                mergeFieldStyles = _lbx.GetDatabaseMergeFieldStyles();
            }

            _lbx.DatabaseSourceType = DatabaseSourceType.Table;
            _lbx.DatabaseFileName = filePath;
            _lbx.DatabaseTableName = tableName;
            _lbx.DatabaseType = DatabaseType.File;

            _lbx.SetDatabaseFields(fields);
            _lbx.SetDatabaseMergeFieldStyles(mergeFieldStyles);

            if (databaseDataChanged)
            {
                // NOTE:
                // ファイルを開いた直後に見出し行のチェックを切り替えてもMergeFieldStyleがクリアされないように、
                // 見出し行のチェックを切り替えたときに、ここでクリアする
                _lbx.DatabaseRecordNo = 1;
                // The record number is reset to 1 and the header option updated only when the data
                // changed.
                _lbx.IsFieldNameFromDatabaseTopLine = useFirstRowAsHeader;
            }
        }

        if (databaseDataChanged)
        {
            DatabaseData.Value = source;
            IsRerenderRequired.Value = true;

            VisibleDatabaseRecordNumbers.Clear();
            // A null source yields no rows. Visible record numbers are 0-based indices, e.g. 3
            // rows give 0, 1 and 2.
            var rowCount = source?.Rows.Count ?? 0;

            for (var recordNumber = 0; recordNumber < rowCount; recordNumber++)
            {
                VisibleDatabaseRecordNumbers.Add(recordNumber);
            }
        }
        // databaseDataChangedがfalseの場合、Viewのデータを削除しない。
    }

    /// <summary>
    /// Keeps every non-joined field and style in its current order and replaces all joined ones
    /// with joinedFields. Example: A, B, J1(joined) with joinedFields J2 becomes A, B, J2.
    /// joinedFields is enumerated twice, once per list.
    /// </summary>
    public void SetJoinedFields(IEnumerable<string> joinedFields)
    {
        var otherFields = _lbx.GetDatabaseFields()
                                .Where(field => !field.IsJoinedField)
                                .ToList();

        var otherMergeFields = _lbx.GetDatabaseMergeFieldStyles()
                                    .Where(field => !field.IsJoinedField)
                                    .ToList();

        var joinedDataFields = joinedFields.Select(field => new DatabaseField() { FieldName = field, IsJoinedField = true });
        var joinedMergeFields = joinedFields.Select(field => new DatabaseMergeFieldStyle() { FieldName = field, Name = field, IsJoinedField = true });

        _lbx.SetDatabaseFields(otherFields.Concat(joinedDataFields).ToArray());
        _lbx.SetDatabaseMergeFieldStyles(otherMergeFields.Concat(joinedMergeFields).ToArray());
    }

    /// <summary>
    /// Only repoints objects merged to oldFieldName; the document's field and style lists are not
    /// changed here.
    /// </summary>
    public void RenameJoinedField(string oldFieldName, string newFieldName)
    {
        foreach (var obj in GetAllMergedObjs())
        {
            var prop = obj.GetDbMergeProperty();

            if (prop.MergeFieldStyle == oldFieldName)
            {
                prop.MergeFieldStyle = newFieldName;
                obj.SetDbMergeProperty(prop);
            }
        }
    }

    /// <summary>
    /// Stores the options in fields and then refreshes merged objects so they use the new values.
    /// </summary>
    public void SetOption(
        int dateType,
        int timeType,
        bool isNumberSeparator,
        bool isShowObjectFrame,
        bool isShowAttributeIcon,
        bool isAlignToGuides,
        bool isAutoResize,
        bool isAlignToGuidesByAlignment)
    {
        _dateType = dateType;
        _timeType = timeType;
        _isNumberSeparator = isNumberSeparator;
        _isShowObjectFrame = isShowObjectFrame;
        _isShowAttributeIcon = isShowAttributeIcon;
        _isAlignToGuides = isAlignToGuides;
        _isAutoResize = isAutoResize;
        UpdateMergeObjectsData();
    }

    public void SetGridOption(bool isSnapToGrid,
                              double gridIntervalMm)
    {
        _isSnapToGrid = isSnapToGrid;
        // The millimetre interval is converted to lbx units, and anything below 1 unit becomes 0.
        var gridIntervalLp = UnitConverter.ToLbxUnitFromMm(gridIntervalMm);
        _gridIntervalLp = gridIntervalLp >= 1 ? gridIntervalLp : 0;
    }

    /// <summary>
    /// Empties the file and table names, removes every object's merge, replaces the view data with
    /// an empty DataTable and clears date-time merges.
    /// </summary>
    public void ClearDbInfo()
    {
        _lbx.DatabaseTableName = string.Empty;
        _lbx.DatabaseFileName = string.Empty;

        ClearDbMergeProperty(GetAllMergedObjs());
        DatabaseData.Value = new DataTable();
        ClearMergedDateTimesProperty();
    }

    /// <summary>
    /// True when DatabaseMergeFieldUtil reports the new file, table and styles differ from the
    /// document's current source.
    /// </summary>
    private bool NeedsClearDbMergeProperty(
        string newFilePath,
        string newTableName,
        DatabaseMergeFieldStyle[] newMergeFieldStyles)
        => !DatabaseMergeFieldUtil.IsDatabaseSameAsCurrent(_lbx, newFilePath, newTableName, newMergeFieldStyles);

    private void ClearDbMergeProperty(IEnumerable<IPtObj> objs)
    {
        foreach (var obj in objs)
        {
            obj.SetDbMergeProperty(new DbMergeProperty());
        }
    }

    /// <summary>
    /// Clears the merge only on objects whose merged name is in neither list; matches in either
    /// list are kept.
    /// </summary>
    private void ClearDbMergeProperty(
        IEnumerable<IPtObj> objs,
        List<string> mergeFields,
        List<string> joinedFields)
    {
        foreach (var obj in objs)
        {
            var mergedField = obj.GetDbMergeProperty().MergeFieldStyle;
            if (!mergeFields.Contains(mergedField) &&
                !joinedFields.Contains(mergedField))
            {
                obj.SetDbMergeProperty(new DbMergeProperty());
            }
        }
    }

    /// <summary>
    /// Ignored while objects are resized, the tape length is resized or a cutline is moved. In text
    /// editing with a selection it selects the text instead; otherwise every object not already
    /// selected (by Equals) is added, so the existing selection stays and nothing is added twice.
    /// </summary>
    public void SelectAllObjects()
    {
        if (CurrentState == State.ResizingObjects)
        {
            return;
        }

        if (CurrentTapeState == TapeState.ResizingTapeLength)
        {
            return;
        }

        if (CurrentCutlineState == CutlineState.MovingCutline)
        {
            return;
        }

        if (CurrentState == State.EditingText && SelectedObjects.Any())
        {
            _selectAllOnEditingText();
            IsRerenderRequired.Value = true;
        }
        else
        {
            var allObjs = _lbx.GetPtObjects().Where(obj => SelectedObjects.FirstOrDefault(x => x.Equals(obj)) is null);
            SelectedCells.Clear();
            SelectedObjects.AddRange(allObjs);
            CurrentState = State.SelectedObjects;
        }
    }

    /// <summary>
    /// Needs at least two selected objects. The selection is copied first so the members stay
    /// available for Group and for restoring the selection if grouping fails.
    /// </summary>
    public void GroupSelectedObjects()
    {
        if (SelectedObjects.Count < 2)
        {
            return;
        }

        var addingSelectedObjects = new List<IPtObj>(SelectedObjects);

        var groupObj = (IGroupObj)AddNewObject(ObjectType.Group, false);

        // On failure the empty group is removed through RemoveObject, which registers its own undo
        // point, and the original selection is restored.
        if (groupObj.Group(addingSelectedObjects.ToArray()))
        {
            groupObj.UpdateSize();
            SelectedObjects.ClearAndAdd(groupObj);
        }
        else
        {
            // NOTE: グループ化オブジェクトに含まれるオブジェクトが0で「グループ化」を試みた場合。
            RemoveObject(groupObj);
            SelectedObjects.ClearAndAddRange(addingSelectedObjects);
        }
    }

    /// <summary>
    /// Returns without an undo point when there is nothing to ungroup. Each group is dropped from
    /// the selection and replaced by the objects UngroupAndDelete returns.
    /// </summary>
    public void UngroupSelectedObjects()
    {
        var ptGroupObjectList = ExtractPtGroupObject();
        if (ptGroupObjectList.Count == 0)
        {
            return;
        }

        _undoManager.RegisterUndoPoint();

        var ungroupObjects = new List<IPtObj>();
        foreach (var gr in ptGroupObjectList)
        {
            SelectedObjects.Remove(gr);
            ungroupObjects.AddRange(gr.UngroupAndDelete());
        }

        SelectedObjects.AddRange(ungroupObjects);
    }
}
