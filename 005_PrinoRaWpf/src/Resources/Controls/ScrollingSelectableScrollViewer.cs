/*
 * A scroll viewer whose mouse-wheel scrolling can be turned off with IsScrollable. When it is off,
 * wheel events are marked handled without scrolling, so outer scroll viewers do not scroll either.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Controls
{
    public class ScrollingSelectableScrollViewer : ScrollViewer
    {
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsScrollable)
            {
                base.OnMouseWheel(e);
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Defaults to true, so the control acts as a normal ScrollViewer until this is cleared.
        /// </summary>
        public static readonly DependencyProperty IsScrollableProperty =
            DependencyProperty.Register(nameof(IsScrollable), typeof(bool), typeof(ScrollingSelectableScrollViewer), new PropertyMetadata(true));

        public bool IsScrollable
        {
            get => (bool)GetValue(IsScrollableProperty);
            set => SetValue(IsScrollableProperty, value);
        }
    }
}
