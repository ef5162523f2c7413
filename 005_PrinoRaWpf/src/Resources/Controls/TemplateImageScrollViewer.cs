/*
 * A scroll viewer that reacts to the wheel only while Shift alone is held, scrolling sideways,
 * with wheel up going left. Other wheel input is left unhandled. The empty left-button override
 * skips the base ScrollViewer handling.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace PrinoRa.Wpf.Resources.Controls
{
    public class TemplateImageScrollViewer : ScrollViewer
    {
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.Shift) return;
            if (e.Delta > 0)
            {
                ScrollInfo.MouseWheelLeft();
            }
            else
            {
                ScrollInfo.MouseWheelRight();
            }
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
