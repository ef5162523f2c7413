/*
 * Wraps a raw HandleNumber hit on a drawing object into a HandleType, reclassifying some raw
 * numbers into their own kinds for table, round-rectangle and line objects. The result drives the
 * mouse cursor choice and the resize test. The HandleType constructor and the implicit conversion
 * from HandleType go the other way for code that names a handle kind. Equality and hashing use
 * only Handle, while the implicit conversion to HandleNumber gives back RawHandle for calls into
 * the library.
 */
using LibLbx;
using LbxViewBase.Wpf.Util;

namespace LbxViewBase.Wpf.Models;

public class PtObjectHandle : IEquatable<PtObjectHandle>
{
    /// <summary>
    /// Cursor returned for StartPoint and EndPoint handles.
    /// </summary>
    private readonly MouseCursorType _lineCursor = MouseCursorType.SizeNWSE;

    public HandleNumber RawHandle { get; }

    public HandleType Handle { get; }

    /// <summary>
    /// Unlisted values fall to Default, as do Nowhere and TableCell.
    /// </summary>
    public MouseCursorType CursorType => Handle switch
    {
        HandleType.Nowhere => MouseCursorType.Default,
        HandleType.TopLeft => MouseCursorType.SizeNWSE,
        HandleType.BottomRight => MouseCursorType.SizeNWSE,
        HandleType.Top => MouseCursorType.SizeNS,
        HandleType.Bottom => MouseCursorType.SizeNS,
        HandleType.TopRight => MouseCursorType.SizeNESW,
        HandleType.BottomLeft => MouseCursorType.SizeNESW,
        HandleType.Left => MouseCursorType.SizeWE,
        HandleType.Right => MouseCursorType.SizeWE,
        HandleType.Center => MouseCursorType.Move,
        HandleType.CenterPointForRoundedCorners => MouseCursorType.SizeAll,
        HandleType.StartPoint => _lineCursor,
        HandleType.EndPoint => _lineCursor,
        HandleType.TableBorderV => MouseCursorType.Vertical,
        HandleType.TableBorderH => MouseCursorType.Horizontal,
        HandleType.TableCell => MouseCursorType.Default,
        _ => MouseCursorType.Default
    };

    public PtObjectHandle(int handle, IPtObj? obj = null) : this((HandleNumber)handle, obj)
    {
    }

    public PtObjectHandle(HandleNumber rawHandle, IPtObj? obj = null)
    {
        RawHandle = rawHandle;
        // Starts with a direct cast, so ordinary handles keep the same number in both enums; the
        // checks below override it for special objects.
        Handle = (HandleType)RawHandle;
        var tableObj = PtObjectUtil.AsTableObj(obj);
        // Numbers from FirstHandleOfTableCell up are cells; below that, the offset from
        // FirstHandleOfTable is compared with the table width. With width 3, offset 2 gives
        // TableBorderV, offset 3 still gives TableBorderV, and offset 4 gives TableBorderH.
        if (tableObj != null && RawHandle >= HandleNumber.FirstHandleOfTable)
        {
            if (RawHandle >= HandleNumber.FirstHandleOfTableCell)
            {
                Handle = HandleType.TableCell;
            }
            else if (RawHandle - HandleNumber.FirstHandleOfTable > tableObj.GetTableProperty().Size.Width)
            {
                Handle = HandleType.TableBorderH;
            }
            else
            {
                Handle = HandleType.TableBorderV;
            }
        }

        // Only a round rectangle's Center changes kind; on other objects Center keeps the Move
        // cursor.
        if (obj is IRectObj { Shape: RectShape.RoundRectangle } && RawHandle == HandleNumber.Center)
        {
            Handle = HandleType.CenterPointForRoundedCorners;
        }

        // On a Line shape only the raw start and end numbers are renamed; other raw numbers keep
        // their cast value.
        if (obj is IPolyObj { Shape: PolyShape.Line })
        {
            if (RawHandle == HandleNumber.StartPoint)
            {
                Handle = HandleType.StartPoint;
            }
            else if (RawHandle == HandleNumber.EndPoint)
            {
                Handle = HandleType.EndPoint;
            }

            _lineCursor = MouseCursorType.SizeNWSE;
        }
    }

    public PtObjectHandle(HandleType handle)
    {
        Handle = handle;
        // Both border kinds and CenterPointForRoundedCorners map to Center, and TableCell maps to
        // the first cell number, so the cell or border index a raw handle carried cannot be
        // rebuilt from a kind.
        RawHandle = handle switch
        {
            HandleType.CenterPointForRoundedCorners => HandleNumber.Center,
            HandleType.TableBorderV => HandleNumber.Center,
            HandleType.TableBorderH => HandleNumber.Center,
            HandleType.TableCell => HandleNumber.FirstHandleOfTableCell,
            HandleType.StartPoint => HandleNumber.StartPoint,
            HandleType.EndPoint => HandleNumber.EndPoint,
            _ => (HandleNumber)handle
        };
    }

    public bool IsLineHandle => Handle is HandleType.StartPoint or HandleType.EndPoint;

    /// <summary>
    /// Relies on enum order: TopLeft through BottomRight covers the eight corner and side handles,
    /// and the two line end handles also count.
    /// </summary>
    public bool IsResizeHandle => HandleType.TopLeft <= Handle && Handle <= HandleType.BottomRight || IsLineHandle;

    /// <summary>
    /// Each access builds a new instance through the implicit conversion, so compare with == rather
    /// than by reference.
    /// </summary>
    public static PtObjectHandle StartPoint => HandleType.StartPoint;

    public static PtObjectHandle EndPoint => HandleType.EndPoint;

    /// <summary>
    /// Compares only Handle: two nulls are equal, a null and a non-null are not, and two TableCell
    /// handles with different raw numbers are equal.
    /// </summary>
    public static bool operator ==(PtObjectHandle? l, PtObjectHandle? r) => l?.Handle == r?.Handle;

    public static bool operator !=(PtObjectHandle? l, PtObjectHandle? r) => !(l == r);

    public override bool Equals(object? obj) => Equals(obj as PtObjectHandle);

    public bool Equals(PtObjectHandle? obj)
    {
        if (obj != null)
        {
            PtObjectHandle other = obj;
            return this == other;
        }

        return false;
    }

    /// <summary>
    /// Hashes Handle alone, matching the equality above.
    /// </summary>
    public override int GetHashCode() => Handle.GetHashCode();

    public override string ToString() => Handle.ToString();

    /// <summary>
    /// Yields RawHandle as set at construction, not Handle; a handle built from a HandleType yields
    /// the mapped number chosen above.
    /// </summary>
    public static implicit operator HandleNumber(PtObjectHandle h) => h.RawHandle;

    public static implicit operator PtObjectHandle(HandleType h) => new(h);
}
