/*
 * Turns pointer moves and double-clicks on the label canvas into state changes and events for the
 * rest of the view. This covers hover targets, tape-length and cut-line dragging, object moving
 * and resizing, rubber-band and table-cell range selection, and entering text editing. MouseMove
 * takes device pixels and converts them to layout units through _dpToLpConverter and back through
 * _lpToDpConverter, so all hit testing and dragging stops until that converter is set. Drag
 * handling relies on fields left by earlier calls, chiefly _mouseDownStartPoint, CurrentState,
 * _resizingObj, _selectingHandle and _previousMousePoint, and finishes by setting
 * IsRerenderRequired so the canvas repaints. A DispatcherTimer sized to the system double-click
 * time defers selecting a candidate object, and CancelPendingRotation can drop it before it fires;
 * Tab navigation between cells, scroll requests and AddNewObject overloads share the same
 * selection collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using Prism.Mvvm;
using LbxViewBase.Wpf.Util;
using LbxViewBase.Wpf.ViewModels;
using LibLbx;
using Reactive.Bindings;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using System.Runtime.CompilerServices;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using static LbxViewBase.Wpf.Models.LbxViewParameter;

namespace LbxViewBase.Wpf.Models;

/// <summary>
/// ラベルオブジェクト操作クラス
/// </summary>
internal partial class LbxObjectHandler : BindableBase, ILbxObjectHandler
{
    /// <summary>
    /// ポインターが動いたとき
    /// </summary>
    /// <param name="point">画像の左上を原点とした座標（単位：デバイスピクセル）</param>
    /// <param name="isShiftDown"></param>
    /// <param name="isCtrlDown"></param>
    /// <returns></returns>
    public void MouseMove(Point point, bool isShiftDown, bool isCtrlDown)
    {
        // Guideline positions are reset with nulls at the start of every move; only the grid-snap
        // step in the object-moving code below calls this again with real values.
        UpdateGuidelinePosition(null, null);//ガイドライン更新

        // Called before the tape switch, whose three cases all read _labelResizeRect.
        GetLabelRectangle();

        // The tape switch runs on every move regardless of the object state below; tape states not
        // listed here raise nothing.
        switch (CurrentTapeState)
        {
            //リサイズ開始時はこっちから。
            case ILbxObjectHandler.TapeState.None:
                //チューブ変更三種の場合にラベル外枠の表示/非表示を切り替え
                // 枠線は見た目だけなので IsRerenderRequired フラグは不要
                OnTapeLengthResizing(new RectResizeEventArgs(
                    _labelResizeRect, _labelResizeRect,
                    ObjectResizeShapeType.Rectangle, CurrentTapeState));
                break;

            // As in the None case, the old and new rectangles are both the current label
            // rectangle, so no size change is reported while the length handle is only selected.
            case ILbxObjectHandler.TapeState.SelectingTapeLength:
                //リサイズ中はこっち
                OnTapeLengthResizing(new RectResizeEventArgs(
                    _labelResizeRect, _labelResizeRect,
                    ObjectResizeShapeType.Rectangle, CurrentTapeState));
                break;

            case ILbxObjectHandler.TapeState.ResizingTapeLength:
                //白い部分を取り除く
                point.X = point.X + TopLeftMargin;
                point.Y = point.Y + TopLeftMargin;

                // Seeds _rectResized with the layout sheet's minimum sheet rectangle in device
                // pixels; it goes into ResizedRectPosition together with the label rectangle, the
                // dragged handle and the shifted point.
                _rectResized = _lpToDpConverter(_lbx.GetLayoutSheet().MinSheetRect);

                _rectResized = ObjectResizeUtil.ResizedRectPosition(_labelResizeRect, _rectResized, _selectingHandle.Handle, point);

                //ObjectRet最大値を超えないように制限する
                var dpMaxRect = _lpToDpConverter(new Rectangle(0, 0, _objectLpMaxSize.Width, _objectLpMaxSize.Height));
                if (_rectResized.Width > dpMaxRect.Width)
                {
                    _rectResized.Width = dpMaxRect.Width;
                }
                if (_rectResized.Height > dpMaxRect.Height)
                {
                    _rectResized.Height = dpMaxRect.Height;
                }

                //IsRerenderRequired フラグを廃止。RectResizeEventArgs で Rect と TapeStateType と ShapeType を渡す
                OnTapeLengthResizing(new RectResizeEventArgs(
                    _labelResizeRect, _rectResized,
                    ObjectResizeShapeType.Rectangle, CurrentTapeState));
                break;
        }

        // Cut-line dragging is checked separately from the tape switch, so both kinds of event can
        // be raised on the same move.
        switch (CurrentCutlineState)
        {
            case ILbxObjectHandler.CutlineState.MovingCutline:
                //Editor.Lib側で呼べる状態確認（PaintReturnPrinterMarkを呼び出すと裁断線が移動する
                //重なったときや、閾値というのがあるかも
                int x = _lbx.IsPortrait ? point.Y : point.X;

                //カット線の移動範囲が使用テープ幅の範囲内に収まるように制限
                var range = _lbx.GetCutlineMinMax();
                // GetCutlineMinMax gives layout units; a zero-size rectangle placed at each limit
                // is converted so its X can be compared with the device-pixel pointer coordinate.
                int dpMin = _lpToDpConverter(new Rectangle(range.Item1, 0, 0, 0)).X;
                int dpMax = _lpToDpConverter(new Rectangle(range.Item2, 0, 0, 0)).X;
                // Clamping happens before the margin is added, in the same space as point: with
                // limits 20 and 300, an x of 350 becomes 300 and the event then carries 300 plus
                // TopLeftMargin.
                if(x < dpMin)
                {
                    x = dpMin;
                }
                if(x > dpMax)
                {
                    x = dpMax;
                }

                //調整幅があるので64ピクセル加算する
                x = x + TopLeftMargin;
                //CutlineMoveEventArgs に CutlineState を追加（プレビューへの転送は MainWindow.xaml.cs で行う）
                OnCutlineMoving(new CutlineMoveEventArgs(x, x,
                    ObjectResizeShapeType.Line, CurrentCutlineState));
                break;
        }

        //範囲内
        if (_dpToLpConverter is null)
        {
            return;
        }

        // While a shape tool is armed and no drag has started, only the start point of the shape
        // to be created follows the pointer.
        if (IsCreatingShape && CurrentState == ILbxObjectHandler.State.None)
        {
            //リサイズ開始位置だけ更新する
            Point lpPointcr = _dpToLpConverter(point);

            //フル編集モードで図形を作成中の場合
            if(_isAlignToGuides)
            {
                // The guideline helper is called with no object and its returned offset is added
                // to the start point, so the shape starts on a guide.
                var gOffset = GuidelineUtil.RenderResizeObjectGuideline(null, lpPointcr, this);
                lpPointcr.Offset(gOffset);
            }

            // Stored in layout units for when the shape is actually created.
            _creatingShapeStartPoint = lpPointcr;
        }
        else if (_mouseDownStartPoint is null)
        {
            //ドラッグしていない場合（カーソルの下にあるオブジェクトを調べる）
            Point lpPoint = _dpToLpConverter(point);
            // ObjectAt may return a group; the block below narrows it to a child.
            var target = _lbx.ObjectAt(lpPoint);

            // The hit object and its descendants are enumerated and reversed, so the
            // last-enumerated object whose bounds contain the point is reported; if none contains
            // it the target becomes null.
            if (target is not null)
            {
                //グループ化オブジェクトの場合は、カーソル位置を含む最前面の子オブジェクトを返す
                target = PtObjectUtil.EnumerateAllPtObjects(new[] { target }, true, false, false, true)
                    .Reverse()
                    .FirstOrDefault(obj => obj.Position.Contains(lpPoint));
            }

            // Raised on every move without a pressed button, with null when nothing is under the
            // pointer.
            ObjectMouseOver?.Invoke(this, new ObjectMouseOverEventArgs(target));
        }
        else
        {
            // During a drag the hover target is always cleared.
            ObjectMouseOver?.Invoke(this, new ObjectMouseOverEventArgs(null));

            //ドラッグ中
            var mouseDownPoint = _mouseDownStartPoint.Value;

            // Text insertion tools need movement past the system drag distance on both axes: if
            // either axis stays under its threshold the preview area is cleared and no insertion
            // rectangle exists.
            if (CurrentState is ILbxObjectHandler.State.SelectedToInsertHorizontalText or ILbxObjectHandler.State.SelectedToInsertVerticalText)
            {
                if (Math.Abs(point.X - mouseDownPoint.X) < SystemParameters.MinimumHorizontalDragDistance || Math.Abs(point.Y - mouseDownPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    //モードを変更せずに、不完全な長方形を作られないようにする。
                    DraggingAreaToInsertText = null;
                }
                else
                {
                    // The rectangle spans the press point and the current point, in device pixels.
                    DraggingAreaToInsertText = RectangleUtil.CreateRectangleContaining(mouseDownPoint, point);
                }
            }
            else
            {
                // Unlike the text insertion check above, these drags start as soon as either axis
                // passes its threshold; a move of 1 pixel across and 10 down starts a drag
                // whenever the vertical threshold is below 10.
                if (Math.Abs(point.X - mouseDownPoint.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(point.Y - mouseDownPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    //モードを変更せずに、不完全な長方形を作られないようにする。
                    return;
                }

                // The first move past the threshold turns a press state into a drag state; states
                // with no drag behaviour leave the method here.
                switch (CurrentState)
                {
                    case ILbxObjectHandler.State.None:
                        return;

                    case ILbxObjectHandler.State.SelectingObjects:
                        // The undo point is recorded once, before any object changes; later moves
                        // are already in MovingObjects and skip this case.
                        _undoManager.CreatePotentialUndoPoint();
                        CurrentState = ILbxObjectHandler.State.MovingObjects;
                        break;

                    case ILbxObjectHandler.State.SelectingHandleOnObject:
                        // Resizes that are part of creating a shape record no undo point here.
                        if (!IsCreatingShape) { _undoManager.CreatePotentialUndoPoint(); }
                        CurrentState = ILbxObjectHandler.State.ResizingObjects;
                        break;

                    case ILbxObjectHandler.State.SelectedObjects:
                    case ILbxObjectHandler.State.EditingText:
                        return ;

                    // States that are already dragging fall through to the per-state handling
                    // below.
                    case ILbxObjectHandler.State.DraggingToSelectObjects:
                    case ILbxObjectHandler.State.SelectingTableCells:
                    case ILbxObjectHandler.State.MovingObjects:
                    case ILbxObjectHandler.State.ResizingObjects:
                    case ILbxObjectHandler.State.DraggingOnEditingText:
                    case ILbxObjectHandler.State.DraggingEditingTextToMove:
                    case ILbxObjectHandler.State.DraggingEditingTextToResize:
                        break;

                    default:
                        return;
                }

                // Ctrl or Shift, or a press that did not start on a cell, leaves the cell
                // selection unchanged.
                if (CurrentState == ILbxObjectHandler.State.SelectingTableCells)
                {
                    //セル範囲選択中（表選択状態で左ボタンが押されたままの場合を含む。そのときは Shift、Ctrl が押されていないこと）
                    if (_mouseDownCell is null || isCtrlDown || isShiftDown)
                    {
                        return;
                    }
                    Point lpPoint = _dpToLpConverter(point);
                    var mouseUpCell = SelectedTableObj.GetCellAt(lpPoint, CellSide.Select);

                    // The range is rebuilt only when the pointer enters a different cell, tracked
                    // in _currentMouseCellAdress, so moving inside one cell does no work.
                    if (mouseUpCell is not null && _currentMouseCellAdress != mouseUpCell.Address)
                    {
                        _currentMouseCellAdress = mouseUpCell.Address;

                        //セルの範囲選択
                        SelectedCells.ClearAndAddRange(GetRangeCells(SelectedTableObj , _mouseDownCell, mouseUpCell));
                    }
                }

                if (CurrentState == ILbxObjectHandler.State.MovingObjects || CurrentState == ILbxObjectHandler.State.DraggingEditingTextToMove)
                {
                    // Moves are incremental: the delta is taken from the last point at which
                    // something actually moved, or from the press point on the first move. Press
                    // at (10,10), previous (30,10), now (35,12) gives a device delta of (5,2).
                    Point diff = _previousMousePoint ?? mouseDownPoint;
                    var moveFromPreviousPoint = new Point(point.X - diff.X, point.Y - diff.Y);
                    // The device-pixel delta is converted as if it were a point, giving a delta in
                    // layout units.
                    var moveFromPreviousLpPoint = _dpToLpConverter(moveFromPreviousPoint);
                    
                    bool isAnyMovableObjectMoveTo = false;
                    
                    // Every movable selected object is shifted by one shared delta variable, so a
                    // clamp or snap applied while handling one object also carries into the
                    // objects after it.
                    foreach (var obj in SelectedObjects.Where(x => x.CanMove))
                    {
                        var newBounds = obj.Position;
                        newBounds.Offset(moveFromPreviousLpPoint.X, moveFromPreviousLpPoint.Y);
                        
                        // Only the left and top edges are pulled back: when the moved bounds would
                        // cross the left or top of a non-empty movable area, the delta is reduced
                        // so that edge lands on the area edge. Area X 0, object X 5 and delta -8
                        // give a delta of -5.
                        if (!_objectMovableLpArea.IsEmpty && !_objectMovableLpArea.Contains(newBounds))
                        {
                            if (newBounds.X < _objectMovableLpArea.X)
                            {
                                moveFromPreviousLpPoint.X = _objectMovableLpArea.X - obj.Position.X;
                            }
                            if (newBounds.Y < _objectMovableLpArea.Y)
                            {
                                moveFromPreviousLpPoint.Y = _objectMovableLpArea.Y - obj.Position.Y;
                            }
                        }

                        // Grid and guide snapping apply only when exactly one object is selected.
                        if (SelectedObjects.Count == 1)
                        {
                            // グリッド/ガイド線へのスナップ補正
                            if ((_isSnapToGrid && _gridIntervalLp > 0) || _isAlignToGuides)
                            {
                                // ドラッグ前のバウンディングボックスを現在のマウス位置で移動させたもの
                                var previewBounds = _draggingOriginalRect;
                                var movedMouseDp = new Point(point.X - mouseDownPoint.X, point.Y - mouseDownPoint.Y);
                                var movedMouseLp = _dpToLpConverter(movedMouseDp);
                                previewBounds.Offset(movedMouseLp);

                                if (_isSnapToGrid && _gridIntervalLp > 0)
                                {
                                    // グリッドスナップ補正
                                    (moveFromPreviousLpPoint, int? renderX, int? renderY) =
                                        GuidelineUtil.RenderMoveObjectGridSnap(
                                            obj.Position, moveFromPreviousLpPoint,
                                            previewBounds, _gridIntervalLp);
                                    UpdateGuidelinePosition(renderX, renderY);
                                }

                                // Guide alignment runs after grid snapping and starts from the
                                // already grid-adjusted delta.
                                if (_isAlignToGuides)
                                {
                                    // ガイドスナップ補正
                                    moveFromPreviousLpPoint =
                                        GuidelineUtil.RenderMoveObjectGuideline(
                                            obj, moveFromPreviousLpPoint,
                                            previewBounds, this);
                                }
                            }
                        }
                        
                        if (obj.CanMove)
                        {
                            // The results are ORed, so one object that moved is enough to count
                            // the move.
                            isAnyMovableObjectMoveTo |= obj.MoveTo(moveFromPreviousLpPoint.X, moveFromPreviousLpPoint.Y);
                        }
                    }

                    // _previousMousePoint advances only when something moved; if every object was
                    // blocked, the next delta is measured from the older point, so the movement is
                    // not lost.
                    if (isAnyMovableObjectMoveTo)
                    {
                        ObjectsMoving?.Invoke(this, EventArgs.Empty);
                        _previousMousePoint = point;
                    }
                }
                else if (CurrentState == ILbxObjectHandler.State.ResizingObjects || CurrentState == ILbxObjectHandler.State.DraggingEditingTextToResize)
                {
                    // Nothing is resized unless the press set _resizingObj.
                    if (_resizingObj is not null)
                    {
                        var lpPoint = _dpToLpConverter(point);

                        // The raw device point and the Ctrl state are kept in fields so they
                        // persist after this call.
                        _mouseMovingPoint = point;
                        _isCtrlDown = isCtrlDown;

                        // コーナーハンドルドラッグ時のグリッドスナップ
                        if (_isSnapToGrid && _gridIntervalLp > 0)
                        {
                            // Grid snapping is applied to the handle point first; guideline
                            // offsets are then added on top of the snapped point.
                            lpPoint = GuidelineUtil.SnapResizePointToGrid(lpPoint, _gridIntervalLp);
                        }

                        if (_isAlignToGuides)
                        {
                            //ガイドライン中心位置補正
                            var glOffset = GuidelineUtil.RenderResizeObjectGuideline(_resizingObj, lpPoint, this);
                            lpPoint.Offset(glOffset);
                        }

                        // Three resize paths follow: line shapes, the rounded-corner handle of a
                        // round rectangle, and every other shape.
                        if (_resizingObj is IPolyObj && ((IPolyObj)_resizingObj).Shape == PolyShape.Line)
                        {
                            //線分の場合、リサイズ先を計算し直す
                            Rectangle lpRect = ObjectResizeUtil.ResizedLineObjectPosition((IPolyObj)_resizingObj, _selectingHandle, lpPoint, isShiftDown);

                            // Adjusts lpRect in place through ref before any guide offset is
                            // applied.
                            LimitLineObjectSize(ref lpRect);

                            // Only Left and Top take the guide offset while Right and Bottom stay,
                            // so the size changes too: (10,10,50,30) with offset (2,-1) becomes
                            // left 12, top 9, right 60, bottom 40. With Shift held, the width and
                            // height go to the helper as the extra point.
                            if (_isAlignToGuides)
                            {
                                //ガイドライン中心位置補正
                                var lineGlOffset = GuidelineUtil.RenderResizeObjectGuideline(
                                    _resizingObj, lpRect.Location, this,
                                    isShiftDown ? new Point(lpRect.Width, lpRect.Height) : null);
                                lpRect = Rectangle.FromLTRB(
                                    lpRect.Left + lineGlOffset.X, lpRect.Top + lineGlOffset.Y,
                                    lpRect.Right, lpRect.Bottom);
                            }

                            // While creating, the handle is moved on the object itself; otherwise
                            // the new rectangle is only previewed through _resizingPosition and
                            // the resizing event.
                            if (IsCreatingShape)
                            {
                                _resizingObj.MoveHandleTo(_canvas, _selectingHandle, lpRect.Location, SelectMode.Start, isCtrlDown);
                            }
                            else
                            {
                                _resizingPosition = lpRect;
                                OnObjectResizing(new ObjectResizeEventArgs(_resizingObj.Position, lpRect, ObjectResizeShapeType.Line));
                            }
                        }
                        else if(_resizingObj is IRectObj && ((IRectObj)_resizingObj).Shape == RectShape.RoundRectangle && _selectingHandle.Handle == HandleType.CenterPointForRoundedCorners)
                        {
                            //角丸角のRoundObj（黄色ハンドル）をドラッグしているとき

                            if (_isAlignToGuides)
                            {
                                //ガイドライン中心位置補正
                                var rnOffset = GuidelineUtil.RenderResizeObjectGuideline(_resizingObj, lpPoint, this);
                                lpPoint.Offset(rnOffset);
                            }

                            //角丸の内側
                            int dx = lpPoint.X - _resizingObj.Position.X;
                            int dy = lpPoint.Y - _resizingObj.Position.Y;
                            dx = Math.Min(dx, _resizingObj.Position.Width / 2);
                            dy = Math.Min(dy, _resizingObj.Position.Height / 2);
                            dx = Math.Max(dx, 0);
                            dy = Math.Max(dy, 0);
                            Rectangle r = Rectangle.Inflate(_resizingObj.Position, -dx, -dy);
                            OnObjectResizing(new ObjectResizeEventArgs(_resizingObj.Position, r, ObjectResizeShapeType.RoundRectangle));
                        }
                        else
                        {
                            // When set, snapLpPoint holds the vector from the dragged point back
                            // to the fixed corner and is passed to the guideline helper.
                            Point? snapLpPoint = null;

                            // By default the fixed corner is the object's top-left, which is the
                            // anchor when drawing a new shape.
                            int fixedLpX = _resizingObj.Position.X;
                            int fixedLpY = _resizingObj.Position.Y;
                            int stretchX = lpPoint.X - fixedLpX;
                            int stretchY = lpPoint.Y - fixedLpY;

                            if (IsCreatingShape)
                            {
                                // Shift while creating makes a square: both sides take the larger
                                // absolute stretch, capped by the smaller maximum dimension, and
                                // keep each direction's sign. Stretch (30,-12) with a 1000x500
                                // maximum gives 30 right and 30 up. The long casts keep Math.Abs
                                // from overflowing on int.MinValue.
                                if (isShiftDown)
                                {
                                    long distance = Math.Min(Math.Max(Math.Abs((long)stretchX), Math.Abs((long)stretchY)),
                                        Math.Min(_objectLpMaxSize.Width, _objectLpMaxSize.Height));
                                    lpPoint = new Point(
                                        (int)(fixedLpX + (stretchX < 0 ? -distance : distance)),
                                        (int)(fixedLpY + (stretchY < 0 ? -distance : distance)));
                                    snapLpPoint = new Point(fixedLpX - lpPoint.X, fixedLpY - lpPoint.Y);
                                }
                                else
                                {
                                    // Without Shift each axis is capped at the maximum size from
                                    // above only; a negative stretch is not limited here.
                                    lpPoint = new Point(fixedLpX + Math.Min(stretchX, _objectLpMaxSize.Width), fixedLpY + Math.Min(stretchY, _objectLpMaxSize.Height));
                                }
                            }
                            else
                            {
                                // Shift on a corner handle keeps the aspect ratio, anchored at the
                                // opposite corner.
                                if (isShiftDown && _selectingHandle.Handle is HandleType.TopLeft or HandleType.TopRight or HandleType.BottomLeft or HandleType.BottomRight)
                                {
                                    // TopLeft and BottomLeft anchor on the right edge; TopLeft and
                                    // TopRight anchor on the bottom edge.
                                    fixedLpX = _selectingHandle.Handle is HandleType.TopLeft or HandleType.BottomLeft ? _resizingObj.Position.Right : _resizingObj.Position.Left;
                                    fixedLpY = _selectingHandle.Handle is HandleType.TopLeft or HandleType.TopRight ? _resizingObj.Position.Bottom : _resizingObj.Position.Top;
                                    stretchX = lpPoint.X - fixedLpX;
                                    stretchY = lpPoint.Y - fixedLpY;
                                    int lengthW = Math.Abs(stretchX);
                                    int lengthH = Math.Abs(stretchY);
                                    // Width over height: 0/0 gives NaN, width over zero height
                                    // gives infinity, and zero width gives 0.
                                    double proportion = (double)_resizingObj.Position.Width/ _resizingObj.Position.Height;
                                    // Clearing isShiftDown here also makes ResizedObjectPosition
                                    // below run without the Shift flag.
                                    if (double.IsNaN(proportion))
                                    {
                                        //要素幅と高さがともにゼロのときは縦横比固定を行わないようにする
                                        isShiftDown = false;
                                    }
                                    else
                                    {
                                        // Whichever axis the pointer stretched relatively more
                                        // drives the size: if the pointer's width-to-height ratio
                                        // exceeds the object's, or the height is zero, width
                                        // follows the pointer and height is derived; otherwise
                                        // height follows. A zero proportion always takes the
                                        // height branch.
                                        if (proportion != 0 && (double.IsInfinity(proportion) || ((double)lengthW / (double)lengthH) > proportion))
                                        {
                                            //要素の幅 / 要素の高さの値が横の生成なら横方向の長さを調べて比率を計算し直す
                                            double normalize = Math.Min(1, Math.Min((double)_objectLpMaxSize.Width / (double)lengthW, (double)_objectLpMaxSize.Height / (double)lengthW * proportion));
                                            lpPoint = new Point((int)(fixedLpX + normalize * stretchX), (int)(fixedLpY + normalize * lengthW / proportion * Math.Sign(stretchY)));
                                        }
                                        else
                                        {
                                            //縦の生成
                                            double normalize = Math.Min(1, Math.Min((double)_objectLpMaxSize.Height / (double)lengthH, (double)_objectLpMaxSize.Width / (double)lengthH / proportion));
                                            lpPoint = new Point((int)(fixedLpX + normalize * lengthH * proportion * Math.Sign(stretchX)), (int)(fixedLpY + normalize * stretchY));
                                        }
                                        // Recorded and passed to the guideline helper below
                                        // together with the ratio-corrected point.
                                        snapLpPoint = new Point(fixedLpX - lpPoint.X, fixedLpY - lpPoint.Y);
                                    }
                                }
                            }

                            // ガイドラインが有効であることを確認する
                            if (_isAlignToGuides)
                            {
                                var alignedOffset = GuidelineUtil.RenderResizeObjectGuideline(_resizingObj, lpPoint, this, snapLpPoint);
                                lpPoint.Offset(alignedOffset);
                            }

                            if (IsCreatingShape)
                            {
                                _resizingObj.MoveHandleTo(_canvas, _selectingHandle, lpPoint, SelectMode.Start, isCtrlDown);

                                // A new round rectangle gets its corner handle one eighth of the
                                // smaller side in from the top-left of the span between its
                                // position and the pointer. An 80x40 rectangle at (10,10) with the
                                // pointer at (90,50) has margin 5 and a handle at (15,15).
                                if (CreatingShape.Item2 == ILbxObjectHandler.ShapeObjectType.RoundRectangle)
                                {
                                    var rect = _resizingObj.Position;
                                    int margin = Math.Min(Math.Abs(rect.Width), Math.Abs(rect.Height)) / 8;
                                    _resizingObj.MoveHandleTo(
                                        _canvas,
                                        HandleNumber.CenterPointForRoundedCorners,
                                        new Point(
                                            Math.Min(rect.X, lpPoint.X) + margin,
                                            Math.Min(rect.Y, lpPoint.Y) + margin));
                                }
                            }
                            else
                            {
                                // Only width and height are capped to the maximum; the location
                                // returned by ResizedObjectPosition is kept.
                                Rectangle lpRect = ObjectResizeUtil.ResizedObjectPosition(_resizingObj, _selectingHandle, lpPoint, isShiftDown);
                                
                                if (lpRect.Width > _objectLpMaxSize.Width)
                                {
                                    lpRect.Width = _objectLpMaxSize.Width;
                                }
                                if (lpRect.Height > _objectLpMaxSize.Height)
                                {
                                    lpRect.Height = _objectLpMaxSize.Height;
                                }
                                
                                _resizingPosition = lpRect;
                                // Ellipses get their own preview shape type; every other shape
                                // previews as a rectangle.
                                OnObjectResizing(new ObjectResizeEventArgs(_resizingObj.Position, lpRect, _resizingObj is IRectObj && ((IRectObj)_resizingObj).Shape == RectShape.Ellipse ? ObjectResizeShapeType.Ellipse : ObjectResizeShapeType.Rectangle));
                            }
                        }
                    }
                }
                else if (CurrentState == ILbxObjectHandler.State.DraggingToSelectObjects)
                {
                    // The rubber-band area is kept in device pixels.
                    DraggingAreaToSelectObjects = RectangleUtil.CreateRectangleContaining(mouseDownPoint, point);
                }
                else if (CurrentState == ILbxObjectHandler.State.DraggingOnEditingText)
                {
                    // Text selection drags are forwarded in layout units to the notify delegate
                    // when one is set.
                    _mouseMoveOnEditingTextNotify?.Invoke(_dpToLpConverter(point));
                }

                // Reached for every drag state that passed the state switch, including the cell
                // and move branches when nothing changed.
                IsRerenderRequired.Value = true;
            }
        }
    }

    /// <summary>
    /// Tab / Shift+Tab による表セル移動処理
    /// </summary>
    /// <param name="isShiftDown">Shift が押されている場合は逆方向に移動する</param>
    /// <returns>セルを移動した場合は true、無視した場合は false</returns>
    /// <remarks>
    /// 複数セルを選択している場合は最後に選択したセルを基準に移動し、
    /// すべての表セル選択状態を解除してから移動先の一セルを選択する。
    /// </remarks>
    private bool MoveTableCellByTab(bool isShiftDown)
    {
        // With no selected cell the key is not handled, and false lets other handling take it.
        if (SelectedCells.Count == 0)
        {
            return false;
        }

        var tableObj = GetTableObjForCellSelection();
        if (tableObj is null)
        {
            return false;
        }

        // Size is read as columns by rows, and cell addresses as (column, row).
        var size = tableObj.Size;

        if (size.Width <= 0 || size.Height <= 0)
        {
            return false;
        }

        // 複数セルを選択している場合でも、Tabキーは最後に操作したセルを基準に移動する。
        var currentCell = SelectedCells[^1];
        var currentAddress = currentCell.Address;

        // Walks one row from fromColumn to toColumn inclusive, in steps of step, and returns the
        // first cell that GetCell finds whose address differs from the current one. With the
        // current cell at (2,1) going forward over 4 columns, x runs 3 then 4.
        ITableCell? FindNextCellInRow(int row, int fromColumn, int toColumn, int step)
        {
            for (int x = fromColumn; x != toColumn + step; x += step)
            {
                var cell = tableObj.GetCell(new Point(x, row));
                if (cell is not null && cell.Address != currentAddress)
                {
                    return cell;
                }
            }

            return null;
        }

        int columnCount = size.Width;
        int rowCount = size.Height;
        ITableCell? selectedCell = null;

        if (!isShiftDown)
        {
            // 同じ行の左から右へ順に探す。行末に到達したら次の行の左端から再開する。
            selectedCell = FindNextCellInRow(currentAddress.Y, currentAddress.X + 1, columnCount, 1);

            // Forward search continues on the next row from column 0 just once; it does not wrap
            // from the last row back to the first.
            if (selectedCell is null && currentAddress.Y < rowCount)
            {
                selectedCell = FindNextCellInRow(currentAddress.Y + 1, 0, columnCount, 1);
            }
        }
        else
        {
            // 同じ行の右から左へ順に探す。行頭に到達したら前の行の右端から再開する。
            selectedCell = FindNextCellInRow(currentAddress.Y, currentAddress.X - 1, 0, -1);

            // Backward search moves to the previous row starting from columnCount, unless the
            // current row is 0.
            if (selectedCell is null && currentAddress.Y > 0)
            {
                selectedCell = FindNextCellInRow(currentAddress.Y - 1, columnCount, 0, -1);
            }
        }

        // No candidate in the current or adjacent row means the key is not consumed.
        if (selectedCell is null)
        {
            return false;
        }

        // The whole cell selection collapses to the one target cell.
        SelectedCells.ClearAndAdd(selectedCell);
        IsRerenderRequired.Value = true;
        return true;
    }

    private ITableObj? GetTableObjForCellSelection()
    {
        // Resolution order: the selected table, then the single selected table object, then the
        // first table on the sheet that has a cell at the first selected cell's address.
        if (SelectedTableObj is not null)
        {
            return SelectedTableObj;
        }

        var selectedTables = SelectedObjects.OfType<ITableObj>().ToList();
        // With zero or several selected tables this step gives nothing.
        if (selectedTables.Count == 1)
        {
            return selectedTables[0];
        }

        if (SelectedCells.Count == 0)
        {
            return null;
        }

        // 表選択が解除されていても、選択セルが残っている間はそのセルのアドレスを持つ表を移動対象にする。
        // いずれの表にもそのセルが存在しない場合は何もしない。
        var currentCell = SelectedCells[0];
        // The first table in GetPtObjects order with a matching address wins, so with several
        // tables the result depends on that order.
        foreach (var tableObj in _lbx.GetPtObjects().OfType<ITableObj>())
        {
            if (tableObj.GetCell(currentCell.Address) is not null)
            {
                return tableObj;
            }
        }

        return null;
    }

    /// <summary>
    /// ポインターがパネルの上から外に移動したとき
    /// </summary>
    public void MouseLeave()
    {
        // Clears the hover target when the pointer leaves the panel.
        ObjectMouseOver?.Invoke(this, new ObjectMouseOverEventArgs(null));
    }

    private void CancelObjectResize()
    {
        // The stop event, with empty rectangles, is raised only when a resize was in progress.
        if (_resizingObj is not null)
        {
            _resizingObj = null;
            OnObjectResizeStop(new ObjectResizeEventArgs(Rectangle.Empty, Rectangle.Empty, ObjectResizeShapeType.Rectangle));
        }
    }

    private void SelectObjectsIn(Rectangle lpRect)
    {
        // Adds to the selection rather than replacing it; only objects whose bounds lie wholly
        // inside the rectangle are taken, so partly covered objects are left out.
        SelectedObjects.AddRange(_lbx.GetPtObjects().Where(obj => lpRect.Contains(obj.Position)));
    }

    private List<IPtObj> GetObjectsAt(Point lpPoint)
    {
        // Lists every object under the point, the last in GetPtObjects order first.
        return _lbx.GetPtObjects()
            .Where(obj => obj.Position.Contains(lpPoint))
            .Reverse()
            .ToList();
    }

    private void SchedulePendingRotation(IPtObj candidate)
    {
        // Any earlier pending object and timer are dropped first, so at most one object is pending
        // at a time.
        CancelPendingRotation();

        _pendingRotationObj = candidate;
        // The interval is the system double-click time in milliseconds.
        _pendingRotationTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(GetDoubleClickTime()),
        };
        // ApplyPendingRotation stops and discards this timer, so the tick runs once.
        _pendingRotationTimer.Tick += (_, _) => ApplyPendingRotation();
        _pendingRotationTimer.Start();
    }

    private void ApplyPendingRotation()
    {
        // The object is read before CancelPendingRotation clears the field.
        var pendingObj = _pendingRotationObj;
        CancelPendingRotation();

        if (pendingObj is null)
        {
            return;
        }

        // The selection is replaced by the pending object alone.
        SelectedObjects.ClearAndAdd(pendingObj);
        CurrentState = ILbxObjectHandler.State.SelectedObjects;
        IsRerenderRequired.Value = true;
    }

    private void CancelPendingRotation()
    {
        // When no timer exists only the object field is cleared.
        if (_pendingRotationTimer is not null)
        {
            _pendingRotationTimer.Stop();
            _pendingRotationTimer = null;
        }

        _pendingRotationObj = null;
    }

    /// <summary>
    /// マウスの左ボタンのダブルクリック時
    /// </summary>
    /// <param name="point">ダブルクリックしたポイントの座標（デバイスピクセル）</param>
    public void MouseDoubleClick(Point point)
    {
        // Without a converter no hit test is possible, so double-clicks are ignored, the cut-line
        // check included.
        if (_dpToLpConverter is null)
        {
            return;
        }

        // Only the selecting and text-editing states handle object double-clicks; every other
        // state only checks for a cut line.
        switch (CurrentState)
        {
            case ILbxObjectHandler.State.SelectingObjects:
            case ILbxObjectHandler.State.SelectingTableCells:
            case ILbxObjectHandler.State.EditingText:
            case ILbxObjectHandler.State.DraggingOnEditingText:
                var lpPoint = _dpToLpConverter(point);
                IPtObj? target;

                if (CurrentState == ILbxObjectHandler.State.SelectingTableCells)
                {
                    //表選択状態のときダブルクリック
                    var cell = SelectedTableObj.GetCellAt(lpPoint, CellSide.Inside);
                    var tObj = cell?.GetObject();

                    if (cell is not null)
                    {
                        if (tObj is null || tObj is ITextObj)
                        {
                            // An empty cell is given a new text object from
                            // CreateTextObjPreservingCellSize before editing.
                            var textObj = tObj as ITextObj
                                          ?? CreateTextObjPreservingCellSize(SelectedTableObj, cell);

                            // Merge-data, linked or non-editable text is not edited; see
                            // IsEditable.
                            if (!IsEditable(textObj))
                            {
                                return;
                            }

                            SelectedCells.ClearAndAdd(cell);
                            // Clearing _mouseDownCell makes the next drag move skip the cell range
                            // code.
                            _mouseDownCell = null;

                            SelectedObjsInTable.ClearAndAdd(textObj);
                            // The caret goes to the clicked point, as located by the text object
                            // in layout units.
                            textObj.SetCaretPos(_canvas, textObj.GetCaretPos(_canvas, lpPoint));
                            CurrentState = ILbxObjectHandler.State.EditingText;
                        }
                    }
                    // Table-cell mode always returns here, whether or not editing started.
                    return;
                }
                else
                {
                    target = _lbx.ObjectAt(lpPoint);

                    // If one object is selected and the click lands inside it but hits a different
                    // object, the selected object stays the target, so a double-click inside a
                    // selected group goes to that group.
                    if (SelectedObjects.Count == 1 && target is not null && !SelectedObjects[0].Equals(target))
                    {
                        if (SelectedObjects[0].Position.Contains(lpPoint))
                        {
                            //グループ化オブジェクトをダブルクリックした場合は選択中のグループ化オブジェクトに入る
                            target = SelectedObjects[0];
                        }
                    }
                }

                // In an editable text cell of a table, a double-click while already editing
                // selects all the text instead of moving the caret.
                if (PtObjectUtil.AsTableObj(target) is ITableObj tableObj)
                {
                    var cellTextObj = tableObj.GetCellAt(lpPoint, CellSide.Inside)?.GetObject() as ITextObj;
                    if (cellTextObj is not null && IsEditable(cellTextObj))
                    {
                        if (CurrentState is ILbxObjectHandler.State.EditingText or ILbxObjectHandler.State.DraggingOnEditingText)
                        {
                            _selectAllOnEditingText!();
                            return;
                        }
                    }
                }

                // How a double-click on editable text behaves depends on the TextClickBehavior
                // returned by _getTextClickBehavior.
                if (target is ITextObj textObj2 && IsEditable(textObj2))
                {
                    // In Select mode, double-clicking the text being edited selects all of it;
                    // otherwise the caret is placed, the text becomes the only selection and
                    // editing starts.
                    if (_getTextClickBehavior?.Invoke() == TextClickBehavior.Select)
                    {
                        if (CurrentState is ILbxObjectHandler.State.EditingText or ILbxObjectHandler.State.DraggingOnEditingText)
                        {
                            if (ReferenceEquals(SelectedObjects[0], textObj2) || SelectedObjects[0].Equals(textObj2))
                            {
                                _selectAllOnEditingText!();
                                return;
                            }
                        }

                        textObj2.SetCaretPos(_canvas, textObj2.GetCaretPos(_canvas, lpPoint));
                        SelectedObjects.ClearAndAdd(textObj2);
                        CurrentState = ILbxObjectHandler.State.EditingText;
                    }
                    else
                    {
                        // In other modes the text being edited likewise gets select-all, with a
                        // count check before the first selected object is read.
                        if (CurrentState is ILbxObjectHandler.State.EditingText or ILbxObjectHandler.State.DraggingOnEditingText)
                        {
                            if (SelectedObjects.Count > 0)
                            {
                                if (ReferenceEquals(SelectedObjects[0], textObj2) || SelectedObjects[0].Equals(textObj2))
                                {
                                    _selectAllOnEditingText!();
                                    return;
                                }
                            }
                        }

                        // Outside Select mode editing starts only when the text is already the
                        // first selected object; double-clicking unselected text changes nothing.
                        if ((CurrentState is ILbxObjectHandler.State.SelectingObjects or ILbxObjectHandler.State.SelectedObjects) && SelectedObjects.Count > 0 && (ReferenceEquals(SelectedObjects[0], textObj2) || SelectedObjects[0].Equals(textObj2)))
                        {
                            //ラベルオブジェクト選択中のラベルオブジェクトをダブルクリックしたとき
                            textObj2.SetCaretPos(_canvas, textObj2.GetCaretPos(_canvas, lpPoint));
                            CurrentState = ILbxObjectHandler.State.EditingText;
                        }
                    }
                }
                else
                {
                    // Any other target becomes the only selection; an empty spot clears the
                    // selection and returns to State.None.
                    if (target is not null)
                    {
                        SelectedObjects.ClearAndAdd(target);
                        CurrentState = ILbxObjectHandler.State.SelectedObjects;
                    }
                    else
                    {
                        SelectedObjects.Clear();
                        CurrentState = ILbxObjectHandler.State.None;
                    }
                }
                break;

            default:
                // HasCutline receives the device-pixel point.
                if (HasCutline(point))
                {
                    OnCutlineDoubleClicked(new CutlineDoubleClickEventArgs());
                }
                break;
        }
    }

    /// <summary>
    /// Text is editable only if it is not merge data, not linked, and its own CanEdit is true.
    /// </summary>
    private bool IsEditable(ITextObj textObj) => !textObj.IsDbMerge && textObj.LinkState != LinkStatus.Linked && textObj.CanEdit;


    private void RaiseObjectScrollRequested(
        Rectangle rect,
        ObjectScrollMode scrollMode = ObjectScrollMode.TopLeft)
    {
        // Without a converter or any subscriber the request is dropped.
        if (_lpToDpConverter is null || ObjectScrollRequested is null)
        {
            return;
        }

        // The layout rectangle is converted to device pixels before it is sent; the mode defaults
        // to TopLeft.
        ObjectScrollRequested(this, new ObjectScrollRequestEventArgs(_lpToDpConverter(rect), scrollMode));
    }

    /// <summary>
    /// オブジェクトプロパティから指定対象へのスクロール要求
    /// </summary>
    /// <param name="ptObject">スクロールさせるオブジェクト（null は何もしない）</param>
    public void RequestScrollToObject(IPtObj? ptObject)
    {
        // Scrolls to the object's bounds with the default TopLeft mode.
        if (ptObject is null)
        {
            return;
        }

        RaiseObjectScrollRequested(ptObject.Position);
    }

    /// <summary>
    /// 新しいラベルオブジェクトを生成する。
    /// 追加するオブジェクトのサイズはobjTypeに依存する。
    /// </summary>
    /// <param name="objType"></param>
    public IPtObj AddNewObject(ObjectType objType, bool isCell = false)
        => AddNewObject(objType, Rectangle.Empty, true, isCell);

    /// <summary>
    /// Forwards with isCell false; the overload above instead passes an empty rectangle with adjust
    /// true, leaving the size to the four-argument overload.
    /// </summary>
    public IPtObj AddNewObject(ObjectType objType, Rectangle rect, bool adjust)
        => AddNewObject(objType, rect, adjust, false);
}
