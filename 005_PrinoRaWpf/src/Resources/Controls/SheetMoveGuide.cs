/*
 * Places an arrow control from the "DownArrowTemplate" application resource as an adorner over a
 * target element, and removes such adorners again. ShowSheetMoveDrag looks up the adorner layer of
 * the given visual, adds a TriangleAdorner for the target and remembers it. Clear removes every
 * remembered adorner from the layer that was fetched last and then resets the state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Size = System.Windows.Size;

namespace PrinoRa.Wpf.Resources.Controls
{
    /// <summary>
    /// Hosts one visual child, the passed control, measured to its desired size.
    /// </summary>
    public class TriangleAdorner(UIElement adornedElement,UserControl UCArrow) : Adorner(adornedElement)
    {
        protected UserControl _UCArrow = UCArrow;

        protected override Visual GetVisualChild(int index)
        {
            return _UCArrow;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _UCArrow.Measure(constraint);
            return _UCArrow.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Placed at offset (-8, -5.7) from the adorned element's top-left corner.
            _UCArrow.Arrange(new Rect(-8, -5.7, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
    }

    public class SheetMoveGuide
    {
        private AdornerLayer _layer;
        private readonly List<Adorner> _adornerList = [];

        public void ShowSheetMoveDrag(Visual layerElement, UIElement adornedElement)
        {
            // Overwritten on every call, so Clear removes all listed adorners from this last
            // layer.
            _layer = AdornerLayer.GetAdornerLayer(layerElement);
            UserControl UCArrow = Application.Current.Resources["DownArrowTemplate"] as UserControl;
            Adorner adorner = new TriangleAdorner(adornedElement, UCArrow);

            _layer.Add(adorner);
            _adornerList.Add(adorner);

        }

        public void Clear()
        {
            // Nothing happens if no adorner has been shown since the last clear.
            if (_layer != null && _adornerList.Count != 0)
            {
                foreach (Adorner adorner in _adornerList)
                {
                    _layer.Remove(adorner);
                }
                _adornerList.Clear();
                _layer = null;
            }
        }
    }

}
