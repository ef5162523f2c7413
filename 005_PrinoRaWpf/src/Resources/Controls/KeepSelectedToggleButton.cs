/*
 * Extends ToggleButton with one bindable bool dependency property, IsKeepSelected, registered with
 * a default of false so that styles and bindings can set it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PrinoRa.Wpf.Resources.Controls;

public class KeepSelectedToggleButton : ToggleButton
{
    public static readonly DependencyProperty IsKeepSelectedProperty =
        DependencyProperty.Register(
            nameof(IsKeepSelected),
            typeof(bool),
            typeof(KeepSelectedToggleButton),
            new(false)
        );

    public bool IsKeepSelected
    {
        get => (bool)GetValue(IsKeepSelectedProperty);
        set => SetValue(IsKeepSelectedProperty, value);
    }
}
