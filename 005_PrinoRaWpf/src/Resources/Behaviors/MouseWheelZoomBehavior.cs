using PrinoRa.Wpf.ViewModels;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Behaviors;

/// <summary>
/// A WPF behavior that adjusts the zoom level of the associated zoom view model
/// when the user scrolls the mouse wheel over a scroll viewer while holding the Control key.
/// </summary>
/// <remarks>This behavior enables zooming by listening for mouse wheel events on a ScrollViewer
/// and raising the plus or minus push triggers of the bound <see cref="ZoomControlViewModel"/>.
/// To use the behavior, attach it to a ScrollViewer in XAML and bind the Zoom property.</remarks>
public class MouseWheelZoomBehavior : Behavior<ScrollViewer>
{
    public static readonly DependencyProperty ZoomProperty =
        DependencyProperty.Register(
            nameof(Zoom),
            typeof(ZoomControlViewModel),
            typeof(MouseWheelZoomBehavior),
            new PropertyMetadata(null));

    public ZoomControlViewModel Zoom
    {
        get { return (ZoomControlViewModel)GetValue(ZoomProperty); }
        set { SetValue(ZoomProperty, value); }
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
    }

    /// <summary>
    /// Ctrl+wheel gives one zoom step per event, whatever the size of the delta. The event is
    /// marked handled only when a zoom step was requested, so the viewer does not also scroll.
    /// </summary>
    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
        {
            return;
        }

        if (Zoom == null)
        {
            return;
        }

        // A delta of zero counts as zoom out.
        if (e.Delta > 0)
        {
            // Setting the trigger to true is read as a single push; the view-side behavior resets
            // it to false so the next push changes the value again.
            Zoom.RaisePlusButtonPushEvent.Value = true;
        }
        else
        {
            Zoom.RaiseMinusButtonPushEvent.Value = true;
        }

        e.Handled = true;
    }
}
