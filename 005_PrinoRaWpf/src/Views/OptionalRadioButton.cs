/*
 * A radio button that, while IsOptional (true by default), unchecks itself when clicked again
 * while already checked, so the choice can be cleared.
 */
using System.Windows;

namespace PrinoRa.Wpf.Views;

public class OptionalRadioButton : System.Windows.Controls.RadioButton
{
    public static readonly DependencyProperty IsOptionalProperty = DependencyProperty.Register(
        "IsOptional", typeof(bool), typeof(OptionalRadioButton), new PropertyMetadata(true));

    public bool IsOptional
    {
        get => (bool)GetValue(IsOptionalProperty);
        set => SetValue(IsOptionalProperty, value);
    }

    protected override void OnClick()
    {
        var prev = IsChecked;
        base.OnClick();
        // prev is read before base.OnClick, because afterwards a clicked radio button always
        // reports checked.
        if (IsOptional && prev is true)
        {
            IsChecked = false;
        }
    }
}
