/*
 * Clamps a caret rectangle vertically into a cell. The height is capped at the normalized cell
 * height, then Y is shifted so the caret lies between the cell's top and bottom; X and width are
 * kept.
 */
using System;

namespace LbxViewBase.Wpf.Util;

public static class CaretRectUtil
{
    public static System.Drawing.Rectangle FitInsideCell(this System.Drawing.Rectangle caretRect, System.Drawing.Rectangle cellRect)
    {
        cellRect = RectangleUtil.Normalize(cellRect);

        caretRect.Height = Math.Min(caretRect.Height, cellRect.Height);
        if (caretRect.Y < cellRect.Y)
        {
            caretRect.Y = cellRect.Y;
        }
        if (caretRect.Bottom > cellRect.Bottom)
        {
            caretRect.Y = cellRect.Bottom - caretRect.Height;
        }

        return caretRect;
    }
}
