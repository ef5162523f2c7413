/*
 * Handle kinds; PtObjectHandle casts these to and from HandleNumber and treats TopLeft through
 * BottomRight as resize handles, so order matters.
 */
namespace LbxViewBase.Wpf.Models;

public enum HandleType
{
    Nowhere,
    TopLeft,
    Top,
    TopRight,
    Left,
    Right,
    BottomLeft,
    Bottom,
    BottomRight,
    Center,
    CenterPointForRoundedCorners,
    TableBorderV,
    TableBorderH,
    TableCell,
    StartPoint,
    EndPoint,
}
