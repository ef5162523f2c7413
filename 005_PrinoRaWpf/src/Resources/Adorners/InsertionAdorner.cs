/*
 * Draws a straight line on one edge of the adorned element to show where a dragged item will be
 * inserted. InsertInfo chooses the near or far edge, and the orientation chooses a vertical or a
 * horizontal line. The pen is built once for the type and shared by every instance. Hit testing is
 * off, so the line never takes the drop away from the element beneath it.
 */
using PrinoRa.Wpf.Behaviors;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Pen = System.Windows.Media.Pen;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace PrinoRa.Wpf.Resources.Adorners;

public class InsertionAdorner : Adorner
{
    private static readonly double LineThickness = 2;

    /// <summary>
    /// 挿入位置を表す図形の色
    /// </summary>
    private static readonly Pen LinePen = CreatePen();
    /// <summary>
    /// Runs once, when the static field is set up, so a later change to the resource is not picked
    /// up. If there is no application or the key is missing, the fixed fallback colour is used.
    /// </summary>
    private static Pen CreatePen()
    {
        // アプリケーション全体で定義された色を使用
        var brush =
            (Application.Current?.TryFindResource("View.Accent") as Brush)
            ?? new SolidColorBrush(Color.FromRgb(29, 86, 200));

        var pen = new Pen(brush, LineThickness);
        // The pen is frozen only when its brush already is; otherwise it is left mutable.
        if (brush.IsFrozen)
        {
            pen.Freeze();
        }
        return pen;
    }

    internal ListReorderDragBehavior.InsertInfo InsertInfo { get; }
    private InsertionOrientation Orientation { get; }

    internal InsertionAdorner(UIElement adornedElement, ListReorderDragBehavior.InsertInfo insertInfo, InsertionOrientation orientation) : base(adornedElement)
    {
        InsertInfo = insertInfo;
        Orientation = orientation;
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);

        var size = AdornedElement.RenderSize;
        if (Orientation == InsertionOrientation.Vertical)
        {
            // 垂直な挿入線を描画
            var x = InsertInfo.IsAbove ? 0 : size.Width;
            // Worked example: above with an even DropIndex gives x = 0 + 1 × 1 = 1, and below
            // gives x = Width − 2.
            if (InsertInfo.DropIndex % 2 == 0)
            {
                // ラベルの場合だけ0.5ステップ異なるため、差分に応じて位置を補正する。
                x += (LineThickness / 2) * (InsertInfo.IsAbove ? 1 : -2);
            }
            dc.DrawLine(LinePen, new Point(x, 0), new Point(x, size.Height));
        }
        else
        {
            // 横方向の挿入線を描画
            var y = InsertInfo.IsAbove ? 0 : size.Height;
            // Worked example: above gives y = 1 and below gives y = Height − 1; lines that are not
            // at an edge stay exactly on the border.
            if (InsertInfo.IsEdge)
            {
                // 端の場合は線の太さに応じて表示が切れるため、切れないように調整する。
                y += (LineThickness / 2) * (InsertInfo.IsAbove ? 1 : -1);
            }
            dc.DrawLine(LinePen, new Point(0, y), new Point(size.Width, y));
        }
    }
}
