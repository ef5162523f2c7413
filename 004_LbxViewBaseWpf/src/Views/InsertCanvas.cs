using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// Overlay that marks where a database column goes: a framed box for a drop target and a tinted
/// box for each object merged with the column under the pointer. The boxes are drawn in the
/// adorner layer above the owner control, so the control itself is not redrawn.
/// </summary>
public class InsertCanvas
{
    private static readonly Brush _dropFill = new SolidColorBrush(Color.FromArgb(0x30, 0x00, 0x78, 0xD7));
    private static readonly Pen _dropPen = new Pen(new SolidColorBrush(Color.FromRgb(0x00, 0x78, 0xD7)), 2);
    private static readonly Brush _mouseOverFill = new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xC8, 0x00));

    private InsertAdorner _adorner;

    /// <summary>
    /// Removes every box. Does nothing when none is shown.
    /// </summary>
    public void Clear()
    {
        if (_adorner == null) return;
        AdornerLayer.GetAdornerLayer(_adorner.AdornedElement)?.Remove(_adorner);
        _adorner = null;
    }

    /// <summary>
    /// rect is in the coordinates of relativeTo; the box is shown over owner.
    /// </summary>
    public void ShowDatabaseColumnDrop(UIElement owner, UIElement relativeTo, Rectangle rect)
    {
        Show(owner, relativeTo, new Rect(rect.X, rect.Y, rect.Width, rect.Height), _dropFill, _dropPen);
    }

    public void ShowDatabaseColumnMouseOver(UIElement owner, UIElement relativeTo, Rectangle rect)
    {
        ShowDatabaseColumnMouseOver(owner, relativeTo, new Rect(rect.X, rect.Y, rect.Width, rect.Height));
    }

    public void ShowDatabaseColumnMouseOver(UIElement owner, UIElement relativeTo, Rect rect)
    {
        Show(owner, relativeTo, rect, _mouseOverFill, null);
    }

    private void Show(UIElement owner, UIElement relativeTo, Rect rect, Brush fill, Pen pen)
    {
        // A box for another owner replaces the boxes shown so far.
        if (_adorner != null && _adorner.AdornedElement != owner)
        {
            Clear();
        }
        if (_adorner == null)
        {
            // Without an adorner layer (owner not yet shown in a window) there is nothing to draw on.
            var layer = AdornerLayer.GetAdornerLayer(owner);
            if (layer == null) return;
            _adorner = new InsertAdorner(owner);
            layer.Add(_adorner);
        }

        var topLeft = relativeTo.TranslatePoint(rect.TopLeft, owner);
        _adorner.Add(new Rect(topLeft, rect.Size), fill, pen);
    }

    private class InsertAdorner : Adorner
    {
        private readonly List<(Rect Rect, Brush Fill, Pen Pen)> _boxes = new();

        public InsertAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // The boxes only show; mouse input still goes to the control below.
            IsHitTestVisible = false;
        }

        public void Add(Rect rect, Brush fill, Pen pen)
        {
            _boxes.Add((rect, fill, pen));
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            foreach (var box in _boxes)
            {
                drawingContext.DrawRectangle(box.Fill, box.Pen, box.Rect);
            }
        }
    }
}
