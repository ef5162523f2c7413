/*
 * Builds axis-aligned rectangles from points and turns rectangles with negative width or height
 * into equivalents with positive extents.
 */
namespace LbxViewBase.Wpf.Util;

using System;
using System.Collections.Generic;
using System.Drawing;

public static class RectangleUtil
{
    public static Rectangle CreateRectangleContaining(Point p1, Point p2)
    {
        return CreateRectangleContaining(new List<Point> { p1, p2 });
    }

    public static Rectangle CreateRectangleContaining(List<Point> points)
    {
        // Fewer than two points gives Rectangle.Empty. Two identical points give a zero-size
        // rectangle at that point.
        if (points.Count < 2)
        {
            return Rectangle.Empty;
        }

        int minX = int.MaxValue;
        int minY = int.MaxValue;
        int maxX = int.MinValue;
        int maxY = int.MinValue;

        points.ForEach(p =>
        {
            minX = Math.Min(minX, p.X);
            minY = Math.Min(minY, p.Y);
            maxX = Math.Max(maxX, p.X);
            maxY = Math.Max(maxY, p.Y);
        });

        // For the points (5, 2) and (1, 8), the result is X 1, Y 2, width 4 and height 6.
        return new Rectangle(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// 矩形の幅や高さが負の値になっていないかチェックし、負の値になっている場合は補正する
    /// </summary>
    public static Rectangle Normalize(this Rectangle rect)
    {
        // For example, X 10 with width -4 becomes Left 6 and Right 10, so the same area is
        // described with a positive width.
        if (rect.Width < 0 || rect.Height < 0)
        {
            return Rectangle.FromLTRB(
                Math.Min(rect.Left, rect.Right),
                Math.Min(rect.Top, rect.Bottom),
                Math.Max(rect.Left, rect.Right),
                Math.Max(rect.Top, rect.Bottom)
                );
        }

        return rect;
    }
}
