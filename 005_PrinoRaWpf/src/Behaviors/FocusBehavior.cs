/*
 * Adds an attached boolean property that makes a UIElement take keyboard focus each time it
 * becomes visible. If the element is a TextBox, all of its text is also selected. Setting the
 * property to true subscribes the shared static handler to IsVisibleChanged, and setting it to
 * false removes that same handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PrinoRa.Wpf.Behaviors;

public static class FocusBehavior
{
    public static readonly DependencyProperty FocusWhenVisibleProperty =
        DependencyProperty.RegisterAttached(
            "FocusWhenVisible", typeof(bool), typeof(FocusBehavior),
            new PropertyMetadata(false, OnFocusWhenVisibleChanged));

    public static bool GetFocusWhenVisible(DependencyObject obj) =>
        (bool)obj.GetValue(FocusWhenVisibleProperty);

    public static void SetFocusWhenVisible(DependencyObject obj, bool value) =>
        obj.SetValue(FocusWhenVisibleProperty, value);

    private static void OnFocusWhenVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element)
        {
            return;
        }

        if ((bool)e.NewValue)
        {
            element.IsVisibleChanged += OnIsVisibleChanged;
        }
        else
        {
            element.IsVisibleChanged -= OnIsVisibleChanged;
        }
    }

    private static void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Only the change to visible acts; becoming hidden is ignored.
        if (sender is not UIElement element || !(bool)e.NewValue)
        {
            return;
        }

        // Focus is queued on the dispatcher at Input priority instead of being called directly, so
        // it runs after this visibility handler has returned.
        element.Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
        {
            element.Focus();
            if (element is TextBox textBox)
            {
                textBox.SelectAll();
            }
        });
    }
}
