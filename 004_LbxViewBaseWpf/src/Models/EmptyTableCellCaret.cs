/*
 * Moves the caret rectangle into the table cell when the edited text object is empty and inside a
 * table; in every other case the rectangle is returned unchanged.
 */
using LibLbx;
using LbxViewBase.Wpf.Util;
using System.Drawing;

namespace LbxViewBase.Wpf.Models;

public static class EmptyTableCellCaret
{
    public static Rectangle Adjust(
        Rectangle caretRect,
        ITableObj? tableObj,
        ITextObj textObj,
        Func<Rectangle, Rectangle> lpToDp)
    {
        if (tableObj is null || !string.IsNullOrEmpty(textObj.Text))
            return caretRect;

        // A handle of 0 is treated as no cell holding this object, so the rectangle is left as is.
        int handle = tableObj.GetCellHandleHasObj(textObj);
        if (handle == 0)
            return caretRect;

        Rectangle cellRect = tableObj.GetCellRect(handle, CellSide.Outside);

        // The cell's outer rectangle is converted to device units to match the caret rectangle
        // before fitting.
        return caretRect.FitInsideCell(lpToDp(cellRect));
    }
}
