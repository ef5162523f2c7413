/*
 * Handles a mouse press on the label canvas. It converts the device point to a logical point, then
 * either starts drawing a new shape or, depending on CurrentState and what lies under the point,
 * does one of several things: starts a handle or table-border drag, a tape-length resize, a
 * cutline move or a rubber-band selection, changes the selection, or enters text editing in a text
 * object or table cell. Press data is stored in handler fields (_mouseDownStartPoint,
 * _resizingObj, _selectingHandle, _mouseDownCell, _rotationCandidateObj and others) that outlive
 * the call, and CurrentState records the resulting mode. Helper methods create a table cell's text
 * object, name it, report it through _onCellTextCreated, and then either restore the cell's former
 * size or widen the text to the cell.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using Reactive.Bindings;
using static LbxViewBase.Wpf.Util.GuidelineUtil;
using static LbxViewBase.Wpf.Util.PtObjectUtil;

namespace LbxViewBase.Wpf.Models;

internal partial class LbxObjectHandler : BindableBase, ILbxObjectHandler, IDisposable
{
    /// <summary>
    /// point is in device coordinates. Nothing happens, not even the field resets below, until a
    /// device-to-logical converter has been set.
    /// </summary>
    public void MouseDown(Point point, bool isShiftDown, bool isCtrlDown)
    {
        if (_dpToLpConverter is null)
        {
            return;
        }
        // Per-press fields are reset first, and any pending rotation is cancelled, so no value
        // from an earlier gesture survives into this one.
        _currentMouseCellAdress = Point.Empty;
        _mouseDownStartPoint = point;
        _previousMousePoint = null;
        _rotationCandidateObj = null;
        CancelPendingRotation();
        // All hit tests below use the logical point lp. The raw device point is kept for
        // _mouseDownStartPoint, the tape handle test and _mouseMovingPoint.
        var lp = _dpToLpConverter(point);
        GetLabelRectangle();
        if (IsCreatingShape)
        {
            // When snapping is on, the guideline call returns an offset that moves the start onto
            // a guide; for example, lp (100,50) with offset (2,-1) starts the shape at (102,49).
            if (_isAlignToGuides)
            {
                var v = RenderResizeObjectGuideline(null, lp, this);
                lp.Offset(v);
            }
            _creatingShapeStartPoint = lp;
            // The potential undo point is created before AddNewObject, so it is taken while the
            // document does not yet hold the new shape.
            _undoManager.CreatePotentialUndoPoint();
            // The shape is added with a 1×1 size at the start point; its real extent comes from
            // the drag that follows.
            var resizingObj = _lbx.AddNewObject(CreatingShape.ObjectType, new(_creatingShapeStartPoint, new(1, 1)), false, true);
            PtObjectUtil.SetInitialValue(resizingObj, CreatingShape.ShapeObjectType, resizingObj.Position);
            resizingObj.SetObjectName(_lbx);
            _onShapeCreationStarted?.Invoke(resizingObj);
            SelectedCells.Clear();
            SelectedObjects.Clear();
            IsRerenderRequired.Value = true;
            // The new object is then handled as if one of its handles had been grabbed: the
            // EndPoint handle for lines and the Center handle number for every other shape.
            CurrentState = ILbxObjectHandler.State.SelectingHandleOnObject;
            _resizingObj = resizingObj;
            _selectingHandle = new PtObjectHandle(
                CreatingShape.ObjectType == ObjectType.Line ? HandleNumber.EndPoint : HandleNumber.Center,
                resizingObj);
        }
        else
        {
            IPtObj ptObject;
            bool isTextMouseDown;
            switch (CurrentState)
            {
                case ILbxObjectHandler.State.None:
                case ILbxObjectHandler.State.SelectedObjects:
                case ILbxObjectHandler.State.SelectingTableCells:
                case ILbxObjectHandler.State.EditingText:
                    // Only in SelectedObjects state do the handles of already selected, movable
                    // objects take priority over everything else. The first such object whose hit
                    // test gives a resize handle wins, and the method returns without touching the
                    // selection.
                    if (CurrentState == ILbxObjectHandler.State.SelectedObjects)
                    {
                        var selectedPtObjs = SelectedObjects
                            .Where(x => x.CanMove);
                        foreach (var selectedPtObj in selectedPtObjs)
                        {
                            var selectingHandle = HitTest(selectedPtObj, lp);
                            if (selectingHandle.IsResizeHandle)
                            {
                                CurrentState = ILbxObjectHandler.State.SelectingHandleOnObject;
                                _resizingObj = selectedPtObj;
                                _selectingHandle = selectingHandle;
                                if (selectingHandle.IsLineHandle)
                                {
                                    var start = _resizingObj.GetHandle(PtObjectHandle.StartPoint);
                                    var end = _resizingObj.GetHandle(PtObjectHandle.EndPoint);
                                    // FromLTRB uses start as left/top and end as right/bottom, so
                                    // a line drawn up or left gives a negative size; for example,
                                    // start (10,20) and end (4,30) give X=10, Width=-6, Height=10.
                                    var rect = Rectangle.FromLTRB(start.X, start.Y, end.X, end.Y);
                                    OnObjectResizeStarted(new(rect, rect, ObjectResizeShapeType.Line));
                                }
                                else
                                {
                                    OnObjectResizeStarted(new(_resizingObj.Position, _resizingObj.Position, ObjectResizeShapeType.Rectangle));
                                }
                                return;
                            }
                            // The rounded-corner center handle starts its resize feedback with
                            // empty rectangles rather than the object's position.
                            if (selectingHandle == HandleType.CenterPointForRoundedCorners)
                            {
                                CurrentState = ILbxObjectHandler.State.SelectingHandleOnObject;
                                _resizingObj = selectedPtObj;
                                _selectingHandle = selectingHandle;
                                OnObjectResizeStarted(new(Rectangle.Empty, Rectangle.Empty, ObjectResizeShapeType.Rectangle));
                                return;
                            }
                        }
                    }
                    // The tape state becomes ResizingTapeLength before the handle test. When the
                    // point misses every handle of _labelResizeRect, the press goes on to the
                    // checks below with that tape state kept.
                    if (CurrentTapeState == ILbxObjectHandler.TapeState.SelectingTapeLength)
                    {
                        CurrentTapeState = ILbxObjectHandler.TapeState.ResizingTapeLength;
                        _selectingHandle = GetHandleForPoint(_labelResizeRect, point);
                        if (_selectingHandle != HandleType.Nowhere)
                        {
                            OnTapeLengthResizeStarted(new(_labelResizeRect, _labelResizeRect, ObjectResizeShapeType.Rectangle, CurrentTapeState));
                            return;
                        }
                    }
                    if (CurrentCutlineState == ILbxObjectHandler.CutlineState.SelectingCutline)
                    {
                        CurrentCutlineState = ILbxObjectHandler.CutlineState.MovingCutline;
                        // The cutline coordinate is the Y value on portrait labels and the X value
                        // otherwise. The start and current positions both begin at that value.
                        var cutlinePos = _lbx.IsPortrait ? lp.Y : lp.X;
                        OnCutlineMoveStarted(new(cutlinePos, cutlinePos, ObjectResizeShapeType.Line, CurrentCutlineState));
                        return;
                    }
                    ptObject = _lbx.ObjectAt(lp);
                    if (ptObject is null)
                    {
                        // While editing in a continuous text-insert mode, a press on empty space
                        // switches to that insert state and keeps the current selection instead of
                        // starting a rubber band.
                        if (CurrentState == ILbxObjectHandler.State.EditingText)
                        {
                            if (ContinuousTextInsertState == ILbxObjectHandler.State.SelectedToInsertHorizontalText
                                || ContinuousTextInsertState == ILbxObjectHandler.State.SelectedToInsertVerticalText)
                            {
                                CurrentState = ContinuousTextInsertState;
                                _mouseDownStartPoint = point;
                                return;
                            }
                        }
                        // A press on empty space in any other case clears object and cell
                        // selection and starts a rubber-band selection.
                        SelectedObjects.Clear();
                        SelectedCells.Clear();
                        CurrentState = ILbxObjectHandler.State.DraggingToSelectObjects;
                    }
                    else
                    {
                        // Click cycling: with exactly one selected object and no modifier key, if
                        // several objects lie under lp and the selected one is among them,
                        // ptObject becomes the selected one so the click keeps it. In
                        // SelectedObjects state the next object in the list is stored as the
                        // rotation candidate, wrapping round; for example, index 2 of 3 gives
                        // index 0.
                        if (!isCtrlDown && !isShiftDown && SelectedObjects.Count == 1
                            && (CurrentState == ILbxObjectHandler.State.SelectedObjects
                                || CurrentState == ILbxObjectHandler.State.EditingText))
                        {
                            var objectsAtLp = GetObjectsAt(lp);
                            var currentIndex = objectsAtLp.FindIndex(x => x.Equals(SelectedObjects[0]));
                            if (currentIndex >= 0 && objectsAtLp.Count > 1)
                            {
                                ptObject = objectsAtLp[currentIndex];
                                if (CurrentState == ILbxObjectHandler.State.SelectedObjects)
                                {
                                    _rotationCandidateObj = objectsAtLp[(currentIndex + 1) % objectsAtLp.Count];
                                }
                            }
                        }
                        // This is the object's position before any drag, recorded from the object
                        // finally chosen for the press.
                        _draggingOriginalRect = ptObject.Position;
                        var textClickBehavior = _getTextClickBehavior?.Invoke();
                        // The && order means the IME callback runs only in Edit mode while editing
                        // and pressing outside the editing target. When it reports true, the press
                        // is consumed with no selection or state change.
                        if (textClickBehavior == TextClickBehavior.Edit
                            && CurrentState == ILbxObjectHandler.State.EditingText
                            && !IsClickOnEditingTarget(ptObject, lp)
                            && _completeImeCompositionNotify?.Invoke() == true)
                        {
                            return;
                        }
                        // Marks a press on a text-bearing object in the None, SelectedObjects or
                        // EditingText state. Branches that enter editing clear it, and at the end
                        // it raises SelectedTextChanged.
                        isTextMouseDown = PtObjHasText(ptObject) && (CurrentState == ILbxObjectHandler.State.None || CurrentState == ILbxObjectHandler.State.SelectedObjects || CurrentState == ILbxObjectHandler.State.EditingText);
                        // A press on the table that is already selected can grab a row or column
                        // border, enter cell editing, or restart cell selection.
                        if (SelectedTableObj is not null && SelectedTableObj.Equals(ptObject))
                        {
                            if (SelectedTableObj.CanMove
                                && (CurrentState == ILbxObjectHandler.State.SelectedObjects || CurrentState == ILbxObjectHandler.State.SelectingTableCells))
                            {
                                // A border hit saves the device point and the Ctrl flag and makes
                                // the table the resizing object with that border handle.
                                var tableHandle = HitTest(SelectedTableObj, lp);
                                if (tableHandle == HandleType.TableBorderV || tableHandle == HandleType.TableBorderH)
                                {
                                    _mouseMovingPoint = point;
                                    _isCtrlDown = isCtrlDown;
                                    CurrentState = ILbxObjectHandler.State.SelectingHandleOnObject;
                                    _resizingObj = SelectedTableObj;
                                    _selectingHandle = tableHandle;
                                    return;
                                }
                            }
                            // The cell under lp can be null when the press is on the table but
                            // outside every cell.
                            _mouseDownCell = SelectedTableObj.GetCellAt(lp);
                            if (textClickBehavior == TextClickBehavior.Edit)
                            {
                                if (_mouseDownCell is not null)
                                {
                                    // A missing cell text object is created through
                                    // CreateTextObjPreservingCellSize, which puts back the cell's
                                    // width or height if the creation changed them.
                                    var cellTextObj = _mouseDownCell.GetTextObject(createIfNotExist: false) ?? CreateTextObjPreservingCellSize(SelectedTableObj, _mouseDownCell);
                                    if (cellTextObj is not null && IsEditable(cellTextObj))
                                    {
                                        // When not yet editing, the table, the cell and its text
                                        // object are selected, the caret goes to the press point,
                                        // and editing starts.
                                        if (CurrentState != ILbxObjectHandler.State.EditingText)
                                        {
                                            SelectedObjects.ClearAndAdd(SelectedTableObj);
                                            SelectedCells.ClearAndAdd(_mouseDownCell);
                                            SelectedObjsInTable.ClearAndAdd(_mouseDownCell.GetTextObject(createIfNotExist: true));
                                            cellTextObj.SetCaretPos(_canvas, cellTextObj.GetCaretPos(_canvas, lp));
                                            _mouseDownCell = null;
                                            CurrentState = ILbxObjectHandler.State.EditingText;
                                            isTextMouseDown = false;
                                            return;
                                        }
                                        else if (SelectedCells.Count == 0 || SelectedCells[0].Address != _mouseDownCell.Address)
                                        {
                                            // When already editing but with no cell selected, or
                                            // with a different cell selected, editing moves to
                                            // this cell. The state passes through SelectedObjects
                                            // before EditingText is assigned again. A press on the
                                            // same cell goes on to the checks below.
                                            SelectedObjects.ClearAndAdd(SelectedTableObj);
                                            SelectedCells.ClearAndAdd(_mouseDownCell);
                                            SelectedObjsInTable.ClearAndAdd(_mouseDownCell.GetTextObject(createIfNotExist: true));
                                            cellTextObj.SetCaretPos(_canvas, cellTextObj.GetCaretPos(_canvas, lp));
                                            _mouseDownCell = null;
                                            isTextMouseDown = false;
                                            CurrentState = ILbxObjectHandler.State.SelectedObjects;
                                            CurrentState = ILbxObjectHandler.State.EditingText;
                                            return;
                                        }
                                    }
                                }
                            }
                            // In cell-selection mode, a press on a cell restarts the cell
                            // selection from that cell, and the break skips all later handling. A
                            // press on the table outside any cell falls back to selecting the
                            // whole table alone.
                            if (CurrentState == ILbxObjectHandler.State.SelectingTableCells)
                            {
                                if (_mouseDownCell is not null)
                                {
                                    SelectedCells.ClearAndAdd(_mouseDownCell);
                                    CurrentState = ILbxObjectHandler.State.SelectingTableCells;
                                    break;
                                }
                                SelectedCells.Clear();
                                CurrentState = ILbxObjectHandler.State.SelectedObjects;
                                var resetSelectedObj = SelectedObjects[0];
                                SelectedObjects.ClearAndAdd(resetSelectedObj);
                            }
                        }
                        else
                        {
                            // A press on any object other than the selected table drops the cell
                            // selection.
                            SelectedCells.Clear();
                        }
                        // A press on an already selected object keeps the selection, so the object
                        // can be dragged. With Ctrl or Shift the object is also stored in
                        // _unselectObjIfNotMoved.
                        if (CurrentState == ILbxObjectHandler.State.SelectedObjects
                            && SelectedObjects.Any(x => x.Equals(ptObject)))
                        {
                            if (isCtrlDown || isShiftDown)
                            {
                                _unselectObjIfNotMoved = ptObject;
                            }
                            CurrentState = ILbxObjectHandler.State.SelectingObjects;
                        }
                        else
                        {
                            // EditingText is not in this list, so a press on an unselected object
                            // while editing leaves the selection to the editing handling further
                            // down.
                            if (CurrentState == ILbxObjectHandler.State.None
                                || CurrentState == ILbxObjectHandler.State.SelectedObjects
                                || CurrentState == ILbxObjectHandler.State.SelectingTableCells)
                            {
                                // With a modifier key the object is added to the selection;
                                // without one it replaces the selection.
                                if (isCtrlDown || isShiftDown)
                                {
                                    SelectedObjects.Add(ptObject);
                                    CurrentState = ILbxObjectHandler.State.SelectingObjects;
                                }
                                else
                                {
                                    SelectedCells.Clear();
                                    SelectedObjects.ClearAndAdd(ptObject);
                                    CurrentState = ILbxObjectHandler.State.SelectingObjects;
                                }
                            }
                        }
                        // In Edit mode, a press inside an editable text object's body starts
                        // editing with the caret at lp. A non-center handle of the text already
                        // being edited starts a resize while editing, and any other handle leads
                        // to a plain object selection.
                        if (textClickBehavior == TextClickBehavior.Edit)
                        {
                            if (ptObject is ITextObj textObject)
                            {
                                if (IsEditable(textObject))
                                {
                                    var textHandle = HitTest(textObject, lp);
                                    if (textHandle == HandleType.Nowhere)
                                    {
                                        // If this text object is already the one being edited,
                                        // nothing changes here, and the EditingText block below
                                        // decides what the press does.
                                        if (CurrentState != ILbxObjectHandler.State.EditingText
                                            || !SelectedObjects.Any(x => x.Equals(textObject)))
                                        {
                                            textObject.SetCaretPos(_canvas, textObject.GetCaretPos(_canvas, lp));
                                            SelectedObjects.ClearAndAdd(textObject);
                                            isTextMouseDown = false;
                                            // When editing is moving from another target, the
                                            // state passes through SelectedObjects before being
                                            // set back to EditingText.
                                            if (CurrentState == ILbxObjectHandler.State.EditingText)
                                            {
                                                CurrentState = ILbxObjectHandler.State.SelectedObjects;
                                            }
                                            CurrentState = ILbxObjectHandler.State.EditingText;
                                        }
                                    }
                                    else if (CurrentState == ILbxObjectHandler.State.EditingText
                                        && SelectedCells.Count == 0
                                        && textHandle != HandleType.Center
                                        && SelectedObjects.Any(x => x.Equals(textObject)))
                                    {
                                        _selectingHandle = textHandle;
                                        _resizingObj = textObject;
                                        _resizingPosition = textObject.Position;
                                        CurrentState = ILbxObjectHandler.State.DraggingEditingTextToResize;
                                        return;
                                    }
                                    else
                                    {
                                        CurrentState = ILbxObjectHandler.State.SelectingObjects;
                                        return;
                                    }
                                }
                            }
                            // This repeats the cell-editing entry for a table reached in Edit
                            // mode, using the cell under lp of this table.
                            if (ptObject.AsTableObj() is ITableObj tableObject2)
                            {
                                var cell = tableObject2.GetCellAt(lp);
                                // With no cell under lp the text object stays null and no text is
                                // created.
                                var cellTextObj = cell?.GetTextObject(createIfNotExist: false) ?? (cell is null ? null : CreateTextObjPreservingCellSize(tableObject2, cell));
                                if (cellTextObj is not null && IsEditable(cellTextObj))
                                {
                                    // The first press enters editing of this cell. While already
                                    // editing, only a press on a different cell, or with no cell
                                    // selected, moves editing here.
                                    if (CurrentState != ILbxObjectHandler.State.EditingText)
                                    {
                                        SelectedObjects.ClearAndAdd(ptObject);
                                        SelectedCells.ClearAndAdd(cell!);
                                        _mouseDownCell = null;
                                        SelectedObjsInTable.ClearAndAdd(cell!.GetTextObject(createIfNotExist: true));
                                        cellTextObj.SetCaretPos(_canvas, cellTextObj.GetCaretPos(_canvas, lp));
                                        CurrentState = ILbxObjectHandler.State.EditingText;
                                        isTextMouseDown = false;
                                        return;
                                    }
                                    else if (SelectedCells.Count == 0 || SelectedCells[0].Address != cell!.Address)
                                    {
                                        SelectedObjects.ClearAndAdd(ptObject);
                                        SelectedCells.ClearAndAdd(cell!);
                                        _mouseDownCell = null;
                                        SelectedObjsInTable.ClearAndAdd(cell!.GetTextObject(createIfNotExist: true));
                                        cellTextObj.SetCaretPos(_canvas, cellTextObj.GetCaretPos(_canvas, lp));
                                        isTextMouseDown = false;
                                        CurrentState = ILbxObjectHandler.State.SelectedObjects;
                                        CurrentState = ILbxObjectHandler.State.EditingText;
                                        return;
                                    }
                                }
                            }
                        }
                        // While still editing, the press is on the edit target when it hits the
                        // first selected cell of the selected table, or, with no cells selected,
                        // when it hits the first selected object.
                        if (CurrentState == ILbxObjectHandler.State.EditingText)
                        {
                            var selectedObj = GetSelectedPtObjs().FirstOrDefault();
                            var judge = SelectedCells.Count != 0
                                ? SelectedTableObj?.GetCellAt(lp)?.Address == SelectedCells[0].Address
                                : ptObject.Equals(selectedObj);
                            if (judge)
                            {
                                isTextMouseDown = false;
                                _selectingHandle = HitTest(ptObject, lp);
                                // A press in the body of the edit target notifies the text editor
                                // with lp and starts a drag inside the text. The center handle
                                // leads to a move, and other handles resize the text only when no
                                // table cell is being edited.
                                if (_selectingHandle == HandleType.Nowhere)
                                {
                                    _mouseDownOnEditingTextNotify?.Invoke(lp);
                                    IsRerenderRequired.Value = true;
                                    CurrentState = ILbxObjectHandler.State.DraggingOnEditingText;
                                }
                                else if (_selectingHandle == HandleType.Center)
                                {
                                    CurrentState = ILbxObjectHandler.State.SelectingObjects;
                                }
                                else if (SelectedCells.Count == 0)
                                {
                                    _resizingObj = ptObject;
                                    _resizingPosition = ptObject.Position;
                                    CurrentState = ILbxObjectHandler.State.DraggingEditingTextToResize;
                                }
                                else
                                {
                                    CurrentState = ILbxObjectHandler.State.SelectingObjects;
                                }
                            }
                            else
                            {
                                // A press on another object ends editing and selects that object
                                // alone.
                                SelectedCells.Clear();
                                SelectedObjects.ClearAndAdd(ptObject);
                                IsRerenderRequired.Value = true;
                                CurrentState = ILbxObjectHandler.State.SelectingObjects;
                            }
                        }
                        // This file only ever sets SelectedTextChanged to true; nothing here
                        // resets it.
                        if (isTextMouseDown)
                        {
                            SelectedTextChanged.Value = true;
                        }
                    }
                    break;

                // Presses in any other state, such as during a drag, are ignored.
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Creates a cell's text object and then sets its width to the cell's width, keeping its
    /// position and height.
    /// </summary>
    private ITextObj? CreateTextObjFitCell(ITableObj tableObj, ITableCell cell)
    {
        var result = CreateTextObj(cell);
        FitTextObjToCell(tableObj, cell, result!);
        return result;
    }
    /// <summary>
    /// Returns null when the cell provides no text object. Otherwise the text object gets a name
    /// from the document and is reported through _onCellTextCreated.
    /// </summary>
    private ITextObj? CreateTextObj(ITableCell cell)
    {
        var cellTextObj = cell.GetTextObject(createIfNotExist: true);
        if (cellTextObj == null)
        {
            return null;
        }
        cellTextObj.SetObjectName(_lbx);
        _onCellTextCreated?.Invoke(cellTextObj);
        return cellTextObj;
    }
    private ITextObj? CreateTextObjPreservingCellSize(ITableObj tableObj, ITableCell cell)
    {
        // The cell size is measured before the text object is created, so RestoreCellSize can undo
        // any size change the creation caused.
        var cellSize = tableObj.GetCellSize(cell);
        var result = CreateTextObj(cell);
        RestoreCellSize(tableObj, cell, cellSize);
        return result;
    }
    private static void RestoreCellSize(ITableObj tableObj, ITableCell cell, Size cellSize)
    {
        // The rectangle covers the cell's full span; for example, address (2,1) with span (2,1)
        // covers columns 2–3 of row 1. Each dimension is written back only when it differs from
        // the saved size.
        var span = new Rectangle(cell.Address, cell.Span);
        if (tableObj.GetCellSize(cell).Width != cellSize.Width)
        {
            tableObj.SetCellWidth(span, cellSize.Width);
        }
        if (tableObj.GetCellSize(cell).Height != cellSize.Height)
        {
            tableObj.SetCellHeight(span, cellSize.Height);
        }
    }
    private void FitTextObjToCell(ITableObj tableObj, ITableCell cell, ITextObj textObj)
    {
        var posProp = textObj.GetPosProperty();
        var rect = posProp.Pos;
        // The cell address is turned into a handle number to look up the cell rectangle. Only the
        // rectangle's width is copied to the text object's position.
        var handleNumber = tableObj.AdrToHandle(cell.Address);
        var cellRect = tableObj.GetCellRect(handleNumber);
        rect.Width = cellRect.Width;
        posProp.Pos = rect;
        textObj.SetPosProperty(posProp);
    }
}
