/*
 * Shows a copy of an element floating above the adorned element at a position the caller moves
 * with SetPosition. Hit testing is off on both the adorner and its child, so pointer input passes
 * through to whatever lies underneath. SetPosition stores the offset and forces a new arrange, and
 * ArrangeOverride places the child at that offset.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace PrinoRa.Wpf.Resources.Adorners;

public class DragGhostAdorner : Adorner
{
    /// <summary>
    /// Holds the single child so WPF treats it as a real visual child for layout and rendering.
    /// </summary>
    private readonly VisualCollection _visuals;
    private readonly FrameworkElement _child;
    private double _left;
    private double _top;

    public DragGhostAdorner(UIElement adornedElement, FrameworkElement child)
        : base(adornedElement)
    {
        _visuals = new VisualCollection(this);
        _child = child;

        // 描画だけ行う。クリック判定は絶対にしない
        _child.IsHitTestVisible = false;
        this.IsHitTestVisible = false;

        _visuals.Add(_child);
    }

    public void SetPosition(double left, double top)
    {
        _left = left;
        _top = top;

        // The child's desired size does not change, so only arrange is invalidated; the layer
        // update asks it to redraw now.
        InvalidateArrange();
        (Parent as AdornerLayer)?.Update(AdornedElement);
    }

    protected override Size MeasureOverride(Size constraint)
    {
        _child.Measure(constraint);
        return _child.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // The child is placed at its desired size at the stored position, no matter what size the layer
        // gives.
        _child.Arrange(new Rect(new Point(_left, _top), _child.DesiredSize));
        return finalSize;
    }

    /// <summary>
    /// These two overrides are how WPF finds the child for rendering and layout.
    /// </summary>
    protected override int VisualChildrenCount => _visuals.Count;

    protected override Visual GetVisualChild(int index) => _visuals[index];
}
