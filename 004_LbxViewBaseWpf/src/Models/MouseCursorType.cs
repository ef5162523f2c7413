/*
 * Enums for the view: the outline shape used when resizing, how scrolling brings an object into
 * view, and the cursor that SuitableCursorType returns.
 */
namespace LbxViewBase.Wpf.Models;

public enum ObjectResizeShapeType
{
    Rectangle,
    RoundRectangle,
    Ellipse,
    Line,
}

public enum ObjectScrollMode
{
    TopLeft,      //オブジェクトの左上をスクロールする
    NearestEdge,  //オブジェクトが最も近い辺までをスクロールする
}

public enum MouseCursorType
{
    Default,
    SizeAll,
    SizeNS,
    SizeWE,
    SizeNESW,
    SizeNWSE,
    Move,
    IBeam,
    IBeam4Vertical,
    Vertical,
    Horizontal,
    Cross,
}
