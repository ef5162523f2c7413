/*
 * Attached bool, registered as MakeFocused, that calls Focus on a UIElement when its value changes
 * to true; a change to false, or a non-UIElement target, does nothing.
 */
using System.Windows;

namespace LbxViewBase.Wpf.AttachedProperties;

public static class AttachedFocusProperty
{
    public static readonly DependencyProperty FocusProperty =
        DependencyProperty.RegisterAttached("MakeFocused", typeof(bool), typeof(AttachedFocusProperty),
            new PropertyMetadata(false, OnMakeFocusedChanged));

    public static void SetMakeFocused(DependencyObject obj, bool value)
    {
        obj.SetValue(FocusProperty, value);
    }

    public static bool GetMakeFocused(DependencyObject obj)
    {
        return (bool)obj.GetValue(FocusProperty);
    }

    private static void OnMakeFocusedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is UIElement uiElement)
        {
            if (e.NewValue is bool value)
            {
                // The callback runs only on a change, so focusing again needs the value set to
                // false and then back to true.
                if (value == true)
                {
                    uiElement.Focus();
                }
            }
        }
    }
}
