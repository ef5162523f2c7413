/*
 * Attached Range property that, when its value changes on a TextBox, selects the text between the
 * range's two index values.
 */
using System.Windows;
using System.Windows.Controls;

namespace LbxViewBase.Wpf.AttachedProperties;

public static class AttachedTextSelectionProperty
{
    public static readonly DependencyProperty TextSelectionProperty =
        DependencyProperty.RegisterAttached("TextSelection", typeof(Range), typeof(AttachedTextSelectionProperty),
            new PropertyMetadata(default(Range), OnTextSelectionChanged));

    public static void SetTextSelection(DependencyObject obj, Range value)
    {
        obj.SetValue(TextSelectionProperty, value);
    }

    public static Range GetTextSelection(DependencyObject obj)
    {
        return (Range)obj.GetValue(TextSelectionProperty);
    }

    private static void OnTextSelectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is TextBox textBox)
        {
            if (e.NewValue is Range value)
            {
                // Min and Abs make the order of the ends irrelevant: 2..5 and 5..2 both call
                // Select(2, 3), selecting three characters from index 2.
                textBox.Select(Math.Min(value.Start.Value, value.End.Value), Math.Abs(value.End.Value - value.Start.Value));
            }
        }
    }
}
