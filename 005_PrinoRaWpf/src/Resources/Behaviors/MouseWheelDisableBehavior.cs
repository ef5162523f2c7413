/*
 * Stops a ScrollViewer from using the mouse wheel itself. Each wheel turn is marked handled in the
 * preview phase, and a new MouseWheel event is raised on the viewer's logical parent, so an outer
 * container can scroll instead.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Behaviors;

public class MouseWheelDisableBehavior : Behavior<ScrollViewer>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewMouseWheel += PreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.PreviewMouseWheel -= PreviewMouseWheel;
    }

    private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;
        // A fresh args object is needed because the original is already handled and was routed as
        // the preview event.
        var wheelArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent,
        };
        (AssociatedObject.Parent as UIElement)!.RaiseEvent(wheelArgs);
    }
}
