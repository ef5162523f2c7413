/*
 * Finishes on mouse release whatever gesture earlier mouse events started, using a set of state
 * enums as the record of what was in progress. A device-to-logical converter must be set, or
 * nothing happens. The tape-length resize and the cutline drag are closed first, and each raises
 * its stop event. Text insertion returns early. Otherwise the method works only in the listed
 * selecting, dragging and resizing states, and it settles selection, resize geometry and undo
 * points from fields set during the press and drag. The method then clears those fields so the
 * next gesture starts fresh.
 */
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static LbxViewBase.Wpf.Models.LbxObjectHandler;
using static LibLbx.PtLbx;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace LbxViewBase.Wpf.Models
{
    internal partial class LbxObjectHandler : BindableBase, ILbxObjectHandler
    {
        public void MouseUp(Point point, bool isShiftDown, bool isCtrlDown)
        {
            // Every later step needs logical coordinates, so without a converter the release is
            // ignored and all pending state is left untouched.
            if (_dpToLpConverter == null)
            {
                return;
            }

            if (this.CurrentTapeState == ILbxObjectHandler.TapeState.ResizingTapeLength)
            {
                // The state is reset before the event is raised, so handlers receive None in the
                // event args rather than ResizingTapeLength.
                this.CurrentTapeState = ILbxObjectHandler.TapeState.None;

                this.OnTapeLengthResizeStop(new RectResizeEventArgs(this._labelResizeRect, this._labelResizeRect, ObjectResizeShapeType.Rectangle, this.CurrentTapeState));
            }

            Point lpPoint = _dpToLpConverter(point);

            if (this.CurrentCutlineState == ILbxObjectHandler.CutlineState.MovingCutline && this._mouseDownStartPoint.HasValue)
            {
                this.CurrentCutlineState = ILbxObjectHandler.CutlineState.None;
                // Only the axis along the tape length matters: Y in portrait, X otherwise.
                int cutlinePosition = (this._lbx.IsPortrait) ? lpPoint.Y : lpPoint.X;

                var isFixed = !this._lbx.IsAutoLength;
                int[] freeCutlines = this._lbx.GetFreeCutlines(isFixed);

                // The tolerance is a 5-unit vertical device offset converted to logical units, and
                // it is used to match the press point to an existing free cutline.
                var tolerance = this._dpToLpConverter(new Point(0, 5)).Y;
                var mouseDownPoint = this._dpToLpConverter(this._mouseDownStartPoint.Value);
                var LpMouseDownPos = (this._lbx.IsPortrait) ? mouseDownPoint.Y : mouseDownPoint.X;

                var minMaxPos = this._lbx.GetCutlineMinMax();
                // Clamps the drop position into the allowed range. For example, with a min of 20
                // and a max of 500, a release at 600 becomes 500 and a release at 5 becomes 20.
                if (cutlinePosition < minMaxPos.Item1)
                {
                    cutlinePosition = minMaxPos.Item1;
                }

                if (cutlinePosition > minMaxPos.Item2)
                {
                    cutlinePosition = minMaxPos.Item2;
                }

                // The free cutline is picked by where the press began, not by where the release
                // happened. FirstOrDefault yields 0 when no cutline lies within the tolerance, and
                // the check below treats 0 as "none".
                var selectedFreeCutlinePos = freeCutlines.FirstOrDefault(pos =>
                {
                    return (Math.Abs(LpMouseDownPos - pos) <= tolerance);
                });

                this.OnCutlineMoveStop(new CutlineMoveEventArgs(cutlinePosition, cutlinePosition, ObjectResizeShapeType.Line, this.CurrentCutlineState));

                // A free cutline is moved only when the press started on one, and otherwise only
                // the stop events are raised.
                if (selectedFreeCutlinePos != 0)
                {
                    // The undo point is opened before the move so that a rejected move can discard
                    // it instead of leaving an empty undo step.
                    this._undoManager.CreatePotentialUndoPoint();

                    if (this._lbx.MoveFreeCutline(cutlinePosition, selectedFreeCutlinePos))
                    {
                        this._undoManager.ResolvePotentialUndoPoint();
                    }
                    else
                    {
                        this._undoManager.DeletePotentialUndoPoint();
                        this.OnErrorNotification(LbxEditErrorType.CutlineMoveError);
                    }
                }

                this.OnCutlineMoveStop(new CutlineMoveEventArgs(cutlinePosition, cutlinePosition, ObjectResizeShapeType.Line, this.CurrentCutlineState));
            }

            // In a text-insert state the release creates the text object. A dragged area gives
            // framed text sized to that area, and a plain click gives free-position text at the
            // click point.
            if (this.CurrentState == ILbxObjectHandler.State.SelectedToInsertHorizontalText ||
                this.CurrentState == ILbxObjectHandler.State.SelectedToInsertVerticalText)
            {
                var isVertical = (this.CurrentState == ILbxObjectHandler.State.SelectedToInsertVerticalText);
                var obj = this.AddNewObject(ObjectType.Text, false) as ITextObj;
                obj!.IsVertical = isVertical;

                if (DraggingAreaToInsertText != null)
                {
                    obj.IsUnsettled = false;
                    obj!.SetTextControl(TextControl.TextWithFrame);
                    Rectangle area = this.DraggingAreaToInsertText!.Value;

                    // Both corners of the dragged device-space rectangle are converted to logical
                    // units to place and size the frame.
                    Point point1 = _dpToLpConverter(new Point(area.Left, area.Top));
                    Point point2 = _dpToLpConverter(new Point(area.Right, area.Bottom));
                    // MoveTo receives the difference between the target corner and the object's
                    // current position, and the bottom-right handle is then dragged to the second
                    // corner to set the size.
                    obj.MoveTo(point1.X - obj.Position.X, point1.Y - obj.Position.Y);
                    obj.MoveHandleTo(_canvas, HandleNumber.BottomRight, point2, SelectMode.Start, false);
                    SetModified(false);
                }
                else
                {
                    obj.SetTextControl(TextControl.TextWithFreePosition);
                    this._onTextWithFreePositionCreated?.Invoke(obj);
                    obj.MoveTo(lpPoint.X - obj.Position.X, lpPoint.Y - obj.Position.Y);
                    obj.IsUnsettled = true;

                    //配置中心点を活性化させるために、該当テキスト更新を行う
                    this.SelectedObjects.AddRange([]);
                }

                // The method returns early below and so skips the flag cleanup at the end, which
                // is why the drag area and press point are cleared here.
                this.DraggingAreaToInsertText = null;
                this._mouseDownStartPoint = null;

                this.CurrentState = ILbxObjectHandler.State.EditingText;
                this.IsRerenderRequired.Value = true;

                this.RaiseObjectScrollRequested(obj.Position, ObjectScrollMode.TopLeft);

                return;
            }

            // Any state outside this list has no gesture to finish on release, so the method
            // returns with its flags left as they are.
            if (this.CurrentState != ILbxObjectHandler.State.SelectingObjects && this.CurrentState != ILbxObjectHandler.State.SelectingHandleOnObject &&
                this.CurrentState != ILbxObjectHandler.State.DraggingToSelectObjects &&
                this.CurrentState != ILbxObjectHandler.State.SelectingTableCells &&
                this.CurrentState != ILbxObjectHandler.State.MovingObjects && this.CurrentState != ILbxObjectHandler.State.ResizingObjects &&
                this.CurrentState != ILbxObjectHandler.State.DraggingOnEditingText &&
                this.CurrentState != ILbxObjectHandler.State.DraggingEditingTextToMove && this.CurrentState != ILbxObjectHandler.State.DraggingEditingTextToResize)
            {
                return;
            }

            // Hit-tests the release point. Only the plain SelectingObjects branch uses the result.
            var selectedObj = this._lbx.ObjectAt(lpPoint);

            //テーブルセルを選択し始めていたが、選択完了前にマウスを離した場合.
            if (this._mouseDownCell != null)
            {
                // A press on a cell followed by a release with no selected cells selects that one
                // cell. The state changes to SelectingTableCells either way, which keeps the later
                // branches from treating this release as an object move.
                if (this.SelectedTableObj != null && this.CurrentState == ILbxObjectHandler.State.SelectingObjects)
                {
                    //セルを1つも選択していない＆マウスアップした=単一セルを選択
                    if (this.SelectedCells.Count == 0)
                    {
                        this.SelectedCells.Add(this._mouseDownCell);
                    }

                    this.CurrentState = ILbxObjectHandler.State.SelectingTableCells;
                }

                this._mouseDownCell = null;
            }

            if (this.CurrentState == ILbxObjectHandler.State.DraggingOnEditingText ||
                this.CurrentState == ILbxObjectHandler.State.EditingText ||
                this.CurrentState == ILbxObjectHandler.State.DraggingEditingTextToMove)
            {
                //装飾テキスト編集モードのままにする
                this.CurrentState = ILbxObjectHandler.State.EditingText;
                this.SelectedTextChanged.Value = false;
            }
            else if (this.CurrentState == ILbxObjectHandler.State.SelectingHandleOnObject)
            {
                // Releasing on a handle without dragging while a shape is being created abandons
                // the creation.
                if (this.IsCreatingShape)
                {
                    this.CancelCreatingShape();
                }
                else
                {
                    if (this._resizingObj != null)
                    {
                        // The same rectangle is passed as both old and new bounds because the
                        // resize is only being closed, not changed.
                        this.OnObjectResizeStop(new ObjectResizeEventArgs(this._resizingObj!.Position, this._resizingObj!.Position, ObjectResizeShapeType.Rectangle));
                        this._resizingObj = null;
                        this.IsRerenderRequired.Value = true;
                    }

                    this.CurrentState = ILbxObjectHandler.State.SelectedObjects;
                }
            }
            else if (this.CurrentState == ILbxObjectHandler.State.ResizingObjects ||
                     this.CurrentState == ILbxObjectHandler.State.DraggingEditingTextToResize)
            {
                // Finishes a newly drawn shape: the pending undo point is kept, and the shape
                // becomes the sole selection.
                if (this.IsCreatingShape)
                {
                    this._undoManager.ResolvePotentialUndoPoint();

                    // Line shapes keep their signed extent, because a line's direction is encoded
                    // in it. Other shapes are normalized to a positive size.
                    if (this.CreatingShape.Item2 != ILbxObjectHandler.ShapeObjectType.Line)
                    {
                        Rectangle selectedRect = new Rectangle(_resizingObj!.Position.Location, _resizingObj!.Position.Size);
                        if (selectedRect.Width < 0)
                        {
                            // Flips a negative width into a positive one. For example, X=100 with
                            // Width=-30 becomes Width=30 and X=70, which covers the same span.
                            selectedRect.Width *= -1;
                            selectedRect.X -= selectedRect.Width;
                        }
                        if (selectedRect.Height < 0)
                        {
                            selectedRect.Height *= -1;
                            selectedRect.Y -= selectedRect.Height;
                        }
                        _resizingObj!.MoveTo(selectedRect);
                    }

                    this.SelectedObjects.ClearAndAdd(_resizingObj!);

                    this._resizingObj = null;
                    this.SetModified(false);
                    this.CurrentState = ILbxObjectHandler.State.SelectedObjects;
                }
                else if (this._resizingObj != null)
                {
                    this._undoManager.ResolvePotentialUndoPoint();

                    // Objects that can't move skip geometry adjustment, but the resize-stop event,
                    // modified flag and state reset below still run.
                    if (this._resizingObj.CanMove)
                    {
                        // All handle moves run inside this helper's scope, which is disposed once
                        // they finish. The cast yields null for objects that are not cable
                        // objects.
                        using (var cableWrapScope = new LbxViewBase.Wpf.Util.CableWrapObjectResizeHelper(this._resizingObj as ICableObj))
                        {
                            // Snapping runs only with a positive grid interval, so a zero interval
                            // leaves the point unchanged.
                            if (this._isSnapToGrid && this._gridIntervalLp > 0)
                            {
                                lpPoint = GuidelineUtil.SnapResizePointToGrid(lpPoint, this._gridIntervalLp);
                            }

                            if (this._isAlignToGuides)
                            {
                                // The guideline offset is applied after grid snapping, so
                                // alignment to guides takes priority over the grid.
                                var offsetGuidelineValue = GuidelineUtil.RenderResizeObjectGuideline(this._resizingObj, lpPoint, this);
                                lpPoint.Offset(offsetGuidelineValue);
                            }

                            // The rounded-corner handle and table border handles use the raw
                            // point, while a polyline of Line shape uses the tracked resize
                            // position instead of the pointer.
                            if (this._selectingHandle == HandleType.CenterPointForRoundedCorners)
                            {
                                this._resizingObj.MoveHandleTo(this._canvas, this._selectingHandle, lpPoint);
                            }
                            else if (this._selectingHandle == HandleType.TableBorderH || this._selectingHandle == HandleType.TableBorderV)
                            {
                                this._resizingObj.MoveHandleTo(this._canvas, this._selectingHandle, lpPoint, SelectMode.Start, isCtrlDown);
                            }
                            else if (this._resizingObj is IPolyObj { Shape: PolyShape.Line })
                            {
                                this._resizingObj.MoveHandleTo(_canvas, this._selectingHandle, this._resizingPosition.Location, SelectMode.Start, isCtrlDown);
                            }
                            else
                            {
                                // With Shift held, the point is constrained by the object's shift
                                // rule. Otherwise the pointer point is used unchanged.
                                var pts = isShiftDown == false ? new Point(lpPoint.X, lpPoint.Y) : this._resizingObj.GetShiftPoint(this._selectingHandle, lpPoint, SelectMode.Start, this._resizingObj.Position);

                                // A coordinate that isn't already on an edge of the tracked resize
                                // rectangle is pulled to the nearer edge. For example, with
                                // Left=10, Right=110 and X=40, the distances are 30 and 70, so X
                                // becomes 10.
                                if (this._resizingPosition.Left != pts.X && this._resizingPosition.Right != pts.X)
                                {
                                    pts.X = Math.Abs(this._resizingPosition.Left - pts.X) >
                                            Math.Abs(this._resizingPosition.Right - pts.X)
                                                ? this._resizingPosition.Right
                                                : this._resizingPosition.Left;
                                }

                                if (this._resizingPosition.Top != pts.Y && this._resizingPosition.Bottom != pts.Y)
                                {
                                    pts.Y = Math.Abs(this._resizingPosition.Top - pts.Y) >
                                            Math.Abs(this._resizingPosition.Bottom - pts.Y)
                                                ? this._resizingPosition.Bottom
                                                : this._resizingPosition.Top;
                                }

                                this._resizingObj.MoveHandleTo(this._canvas, this._selectingHandle, pts, SelectMode.Start, isCtrlDown);

                                // The handle move can leave a negative width or height, so the
                                // bounds are normalized the same way as for new shapes before the
                                // final MoveTo.
                                Rectangle selectedRect = new Rectangle(this._resizingObj.Position.Location, this._resizingObj.Position.Size);
                                if (selectedRect.Width < 0)
                                {
                                    selectedRect.Width *= -1;
                                    selectedRect.X -= selectedRect.Width;
                                }
                                if (selectedRect.Height < 0)
                                {
                                    selectedRect.Height *= -1;
                                    selectedRect.Y -= selectedRect.Height;
                                }

                                this._resizingObj.MoveTo(selectedRect);
                            }
                        }
                    }

                    this.OnObjectResizeStop(new ObjectResizeEventArgs(this._resizingObj.Position, this._resizingObj.Position, ObjectResizeShapeType.Rectangle));
                    this.SetModified(false);

                    this._resizingObj = null;
                    this.IsRerenderRequired.Value = true;
                    // A resize that began during text editing returns to the text-editing drag
                    // state, and any other resize returns to SelectedObjects.
                    this.CurrentState = this.CurrentState == ILbxObjectHandler.State.DraggingEditingTextToResize
                        ? ILbxObjectHandler.State.DraggingOnEditingText : ILbxObjectHandler.State.SelectedObjects;
                }
            }
            else if (this.CurrentState == ILbxObjectHandler.State.DraggingToSelectObjects && this._mouseDownStartPoint != null)
            {
                var mouseDownDp = this._mouseDownStartPoint!.Value;
                var mouseDownPoint = this._dpToLpConverter(mouseDownDp);
                var currentPoint = this._dpToLpConverter(point);

                // The selection rectangle is built from the press and release points in logical
                // units, so it can be dragged in any direction.
                Rectangle selectRect = RectangleUtil.CreateRectangleContaining(mouseDownPoint, currentPoint);
                this.SelectObjectsIn(selectRect);

                this.DraggingAreaToSelectObjects = null;
                this.IsRerenderRequired.Value = true;
                // An empty marquee falls back to SelectingObjects, which keeps the handler ready
                // for another selection.
                this.CurrentState = (this.SelectedObjects.Count > 0) ? ILbxObjectHandler.State.SelectedObjects : ILbxObjectHandler.State.SelectingObjects;
            }
            else if (this.CurrentState == ILbxObjectHandler.State.SelectingObjects)
            {
                if (isCtrlDown || isShiftDown)
                {
                    // With Ctrl or Shift held, a press that marked an already selected object for
                    // removal takes effect only here, when the object was not moved before the
                    // release.
                    if (this._unselectObjIfNotMoved != null)
                    {
                        var removeTarget = this.SelectedObjects.FirstOrDefault(x => { return x.Equals(this._unselectObjIfNotMoved); });
                        this.SelectedObjects.Remove(removeTarget);
                    }
                }
                else if (this._rotationCandidateObj != null)
                {
                    // A press on a rotation candidate without modifiers schedules the rotation
                    // instead of changing the selection.
                    this.SchedulePendingRotation(this._rotationCandidateObj!);
                }
                else if (selectedObj != null)
                {
                    this.SelectedObjects.ClearAndAdd(selectedObj);
                }

                // The state depends on whether any selected items remain, so a toggle that removed
                // the last item goes back to SelectingObjects.
                this.CurrentState = this.GetSelectedPtObjs().Any() ? ILbxObjectHandler.State.SelectedObjects : ILbxObjectHandler.State.SelectingObjects;
            }
            else if (this.CurrentState != ILbxObjectHandler.State.SelectingTableCells)
            {
                // This branch is reached by MovingObjects, and by DraggingToSelectObjects when no
                // press point was recorded. It commits the undo point opened for the move and
                // reports that the move has stopped.
                this._undoManager.ResolvePotentialUndoPoint();

                this.CurrentState = ILbxObjectHandler.State.SelectedObjects;
                this.ObjectsMoveStop?.Invoke(this, EventArgs.Empty);
                this.SetModified(false);
            }

            //フラグをクリア
            this._mouseDownStartPoint = null;
            this._unselectObjIfNotMoved = null;
            this._rotationCandidateObj = null;
            this._selectingHandle = HandleType.Nowhere;
            this.IsCreatingShape = false;
        }
    }
}
