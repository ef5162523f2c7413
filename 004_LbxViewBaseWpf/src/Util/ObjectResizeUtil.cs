/*
 * Turns the mouse position during a handle drag into the object's new bounding rectangle. Box-like
 * objects move only the edges the handle touches; a dragged edge may cross the opposite edge,
 * which flips the rectangle, and corner handles accept a Shift constraint. Lines keep their other
 * end fixed and can snap the drag to an axis or a diagonal. Ruled-line rectangles grow only to the
 * right or downward and never shrink below a minimum size.
 */
using System.Drawing;
using LbxViewBase.Wpf.Models;
using LibLbx;

namespace LbxViewBase.Wpf.Util;

public static class ObjectResizeUtil
{
    /// <summary>
    /// オブジェクトリサイズのハンドル ID
    /// </summary>
    public enum ObjectResizeHandleId
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    /// <summary>
    /// リサイズ後のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptObj">対象のオブジェクト</param>
    /// <param name="handleId">操作するハンドルの ID</param>
    /// <param name="mousePosition">マウスの現在位置</param>
    /// <returns>リサイズ後のオブジェクトの位置</returns>
    public static Rectangle ResizedObjectPosition(IPtObj ptObj, HandleNumber handleId, Point mousePosition, bool withShift)
    {
        // Shift handling is forced on for text objects with IsAutoLen set, whatever the key state.
        // Only corner handles use it. An unrecognised handle returns the default, empty rectangle.
        bool shift = ptObj is ITextObj { IsAutoLen: true } || withShift;
        
        return handleId switch
        {
            HandleNumber.TopLeft => ResizeObjectWithTopLeftHandle(ptObj, mousePosition, shift),
            HandleNumber.Top => ResizeObjectWithTopHandle(ptObj, mousePosition),
            HandleNumber.TopRight => ResizeObjectWithTopRightHandle(ptObj, mousePosition, shift),
            HandleNumber.Left => ResizeObjectWithLeftHandle(ptObj, mousePosition),
            HandleNumber.Right => ResizeObjectWithRightHandle(ptObj, mousePosition),
            HandleNumber.BottomLeft => ResizeObjectWithBottomLeftHandle(ptObj, mousePosition, shift),
            HandleNumber.Bottom => ResizeObjectWithBottomHandle(ptObj, mousePosition),
            HandleNumber.BottomRight => ResizeObjectWithBottomRightHandle(ptObj, mousePosition, shift),
            _ => default,
        };
    }

    /// <summary>
    /// 指定された矩形とハンドルIDから、操作点を取得する
    /// </summary>
    /// <param name="rect">取得する矩形</param>
    /// <param name="handleId">ハンドル ID</param>
    /// <returns>操作ポイント</returns>
    public static Point GetHandlePoint(this Rectangle rect, HandleNumber handleId) => handleId switch
    {
        HandleNumber.TopLeft => new(rect.Left, rect.Top),
        HandleNumber.Top => new((rect.Left + rect.Right) / 2, rect.Top),
        HandleNumber.TopRight => new(rect.Right, rect.Top),
        HandleNumber.Left => new(rect.Left, (rect.Top + rect.Bottom) / 2),
        HandleNumber.Right => new(rect.Right, (rect.Top + rect.Bottom) / 2),
        HandleNumber.BottomLeft => new(rect.Left, rect.Bottom),
        HandleNumber.Bottom => new((rect.Left + rect.Right) / 2, rect.Bottom),
        HandleNumber.BottomRight => new(rect.Right, rect.Bottom),
        _ => default
    };

    #region 文字オブジェクトのリサイズ
    /// <summary>
    /// 取手(左上)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// 左辺と上辺に対して個別に計算した位置の和集合を取ることで実装
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithTopLeftHandle(IPtObj ptObj, Point mouse, bool withShift)
    {
        // With Shift, the mouse position is replaced by the point that the object's GetShiftPoint
        // returns for this handle, before either edge calculation uses it.
        if (withShift)
        {
            mouse = ptObj.GetShiftPoint(HandleNumber.TopLeft, mouse, SelectMode.Select, ptObj.Position);
        }

        // Both edge results start from the same Position, so X/Width from the left-edge result and
        // Y/Height from the top-edge result combine independently.
        var left = ResizeObjectWithLeftHandle(ptObj, mouse);
        var top = ResizeObjectWithTopHandle(ptObj, mouse);
        return new Rectangle(left.X, top.Y, left.Width, top.Height);
    }

    /// <summary>
    /// 取手(上)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithTopHandle(IPtObj ptObj, Point mouse)
    {
        var rect = ptObj.Position;
        var newRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        // While the mouse is at or above the fixed bottom edge, the top edge follows it. Past the
        // bottom, the old bottom becomes the top so the height stays non-negative. Example: Y 10,
        // Height 20 (bottom 30), mouse Y 40 gives Y 30, Height 10.
        if (mouse.Y <= rect.Y + rect.Height)
        {
            newRect.Y = mouse.Y;
            newRect.Height = rect.Y + rect.Height - mouse.Y;
        }
        else
        {
            newRect.Y = rect.Y + rect.Height;
            newRect.Height = mouse.Y - newRect.Y;
        }
        return newRect;
    }

    /// <summary>
    /// 取手(右上)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// 右辺と上辺に対して個別に計算した位置の和集合を取ることで実装
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithTopRightHandle(IPtObj ptObj, Point mouse, bool withShift)
    {
        if (withShift)
        {
            mouse = ptObj.GetShiftPoint(HandleNumber.TopRight, mouse, SelectMode.Select, ptObj.Position);
        }

        // X and Width come from the right-edge result, and Y and Height from the top-edge result.
        var left = ResizeObjectWithRightHandle(ptObj, mouse);
        var top = ResizeObjectWithTopHandle(ptObj, mouse);
        return new Rectangle(left.X, top.Y, left.Width, top.Height);
    }

    /// <summary>
    /// 取手(左)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithLeftHandle(IPtObj ptObj, Point mouse)
    {
        var rect = ptObj.Position;
        var newRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        // The same rule on the X axis with the right edge fixed: X 10, Width 20, mouse X 35 gives
        // X 30, Width 5.
        if (mouse.X <= rect.X + rect.Width)
        {
            newRect.X = mouse.X;
            newRect.Width = rect.X + rect.Width - mouse.X;
        }
        else
        {
            newRect.X = rect.X + rect.Width;
            newRect.Width = mouse.X - newRect.X;
        }
        return newRect;
    }

    /// <summary>
    /// 取手(右)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithRightHandle(IPtObj ptObj, Point mouse)
    {
        var rect = ptObj.Position;
        var newRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        // The left edge stays fixed while the mouse is at or to the right of it. Past the left
        // edge, the mouse becomes the new left and the old left becomes the right edge. Example: X
        // 10, mouse X 4 gives X 4, Width 6.
        if (rect.X <= mouse.X)
        {
            newRect.Width = mouse.X - rect.X;
        }
        else
        {
            newRect.X = mouse.X;
            newRect.Width = rect.X - mouse.X;
        }
        return newRect;
    }

    /// <summary>
    /// 取手(左下)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// 左辺と下辺に対して個別に計算した位置の和集合を取ることで実装
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithBottomLeftHandle(IPtObj ptObj, Point mouse, bool withShift)
    {
        if (withShift)
        {
            mouse = ptObj.GetShiftPoint(HandleNumber.BottomLeft, mouse, SelectMode.Select, ptObj.Position);
        }

        var left = ResizeObjectWithLeftHandle(ptObj, mouse);
        var bottom = ResizeObjectWithBottomHandle(ptObj, mouse);
        return new Rectangle(left.X, bottom.Y, left.Width, bottom.Height);
    }

    /// <summary>
    /// 取手(下)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithBottomHandle(IPtObj ptObj, Point mouse)
    {
        var rect = ptObj.Position;
        var newRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
        // The same rule vertically with the top edge fixed: Y 10, mouse Y 4 gives Y 4, Height 6.
        if (rect.Y <= mouse.Y)
        {
            newRect.Height = mouse.Y - rect.Y;
        }
        else
        {
            newRect.Y = mouse.Y;
            newRect.Height = rect.Y - mouse.Y;
        }
        return newRect;
    }

    /// <summary>
    /// 取手(右下)をドラッグしてオブジェクトをリサイズした際のオブジェクト位置を取得する
    /// 右辺と下辺に対して個別に計算した位置の和集合を取ることで実装
    /// </summary>
    /// <param name="ptObj">利用するオブジェクト</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeObjectWithBottomRightHandle(IPtObj ptObj, Point mouse, bool withShift)
    {
        if (withShift)
        {
            mouse = ptObj.GetShiftPoint(HandleNumber.BottomRight, mouse, SelectMode.Select, ptObj.Position);
        }

        // X and Width come from the right-edge calculation, and Y and Height from the bottom-edge
        // one.
        var left = ResizeObjectWithRightHandle(ptObj, mouse);
        var bottom = ResizeObjectWithBottomHandle(ptObj, mouse);
        return new Rectangle(left.X, bottom.Y, left.Width, bottom.Height);
    }
    #endregion

    #region ラインオブジェクトのリサイズ
    /// <summary>
    /// ラインオブジェクトのリサイズ処理
    /// </summary>
    /// <param name="polyObj">リサイズするオブジェクト</param>
    /// <param name="handleId">操作しているハンドルID</param>
    /// <param name="mousePosition">操作しているマウスの座標</param>
    /// <param name="withShift">Shiftキーを押しているか</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    public static Rectangle ResizedLineObjectPosition(IPolyObj polyObj, HandleNumber handleId, Point mousePosition, bool withShift)
    {
        // The end not being dragged stays fixed: dragging TopLeft anchors at the Top handle point,
        // and any other handle anchors at TopLeft.
        var point = polyObj.GetHandle(handleId == HandleNumber.TopLeft ? HandleNumber.Top : HandleNumber.TopLeft);
        // FromLTRB does not normalise, so Width and Height may be negative and keep the direction
        // from the mouse to the anchor.
        var pos = Rectangle.FromLTRB(mousePosition.X, mousePosition.Y, point.X, point.Y);

        if (withShift)
        {
            int width = Math.Abs(pos.Width);
            int height = Math.Abs(pos.Height);
            // isTall holds only when the vertical extent is larger; equal extents count as not
            // tall.
            var isTall = width < height;
            int x, y;

            if (width != 0 && height != 0)
            {
                // This is integer division, so ratio < 2 means the longer side is under twice the
                // shorter. In that case the line snaps to a diagonal by copying the longer extent
                // onto the other axis. Example with anchor (0,0): mouse (30,20) becomes (30,30),
                // while mouse (50,20) has ratio 2 and becomes (50,0).
                var ratio = isTall ? height / width : width / height;
                if (ratio < 2)
                {
                    int xDiff = mousePosition.X - point.X;
                    int yDiff = mousePosition.Y - point.Y;
                    x = isTall
                        ? point.X + Math.Abs(yDiff) * Math.Sign(xDiff)
                        : mousePosition.X;
                    y = !isTall
                        ? point.Y + Math.Abs(xDiff) * Math.Sign(yDiff)
                        : mousePosition.Y;
                }
                else
                {
                    // 比率が大きすぎるので0にしてしまう
                    x = isTall ? point.X : mousePosition.X;
                    y = !isTall ? point.Y : mousePosition.Y;
                }
            }
            else
            {
                // Zero width with some height keeps the line vertical on the anchor's X. Any other
                // case with a zero extent sets it horizontal on the anchor's Y.
                x = isTall ? point.X : mousePosition.X;
                y = !isTall ? point.Y : mousePosition.Y;
            }

            // The rectangle is rebuilt from the constrained end and the anchor, in the same
            // mouse-to-anchor orientation.
            pos = Rectangle.FromLTRB(x, y, point.X, point.Y);
        }

        return pos;
    }
    #endregion


    #region 罫線のリサイズ処理
    /// <summary>
    /// 罫線オブジェクトのリサイズ処理
    /// </summary>
    /// <param name="ptObj">対象のオブジェクト</param>
    /// <param name="minTapeRect">最小サイズ</param>
    /// <param name="handleId">リサイズ手法</param>
    /// <param name="mousePosition">マウスの現在位置</param>
    /// <returns>リサイズ後の位置</returns>
    public static Rectangle ResizedRectPosition(Rectangle ptObj, Rectangle minTapeRect, HandleType handleId, Point mousePosition)
    {
        // Only the Right and Bottom handle types resize; any other type returns the default, empty
        // rectangle.
        return handleId switch
        {
            HandleType.Right => ResizeRectWithRightHandle(ptObj, minTapeRect, mousePosition),
            HandleType.Bottom => ResizeRectWithBottomHandle(ptObj, minTapeRect, mousePosition),
            _ => default,
        };
    }

    /// <summary>
    /// 取手(下)をドラッグして罫線をリサイズした際のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptRect">利用するオブジェクト</param>
    /// <param name="minTapeRect">最小サイズの矩形</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeRectWithBottomHandle(Rectangle ptRect, Rectangle minTapeRect, Point mouse)
    {
        // Rectangle is a struct, so only the local copy changes. The top stays fixed and the
        // height never drops below the minimum. Example: Y 10, minimum height 5, mouse Y 12 gives
        // Height 5.
        ptRect.Height = Math.Max(mouse.Y - ptRect.Y, minTapeRect.Height);

        return ptRect;
    }

    /// <summary>
    /// 取手(右)をドラッグして罫線をリサイズした際のオブジェクト位置を取得する
    /// </summary>
    /// <param name="ptRect">利用するオブジェクト</param>
    /// <param name="minTapeRect">最小サイズの矩形</param>
    /// <param name="mouse">マウスのドラッグ操作位置</param>
    /// <returns>リサイズ後のオブジェクト位置</returns>
    private static Rectangle ResizeRectWithRightHandle(Rectangle ptRect, Rectangle minTapeRect, Point mouse)
    {
        // The same rule for width with the left edge fixed: X 10, minimum width 5, mouse X 40
        // gives Width 30.
        ptRect.Width = Math.Max(mouse.X - ptRect.X, minTapeRect.Width);

        return ptRect;
    }
    #endregion
}
