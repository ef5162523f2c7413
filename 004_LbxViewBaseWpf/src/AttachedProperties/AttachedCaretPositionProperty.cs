/*
 * Attached int property that, when its value changes on a TextBox, sets that TextBox's CaretIndex
 * to it; on any other element the value is only stored.
 */
using System.Windows;
using System.Windows.Controls;

namespace LbxViewBase.Wpf.AttachedProperties;

public static class AttachedCaretPositionProperty
{
    public static readonly DependencyProperty CaretPositionProperty =
        DependencyProperty.RegisterAttached("CaretPosition", typeof(int), typeof(AttachedCaretPositionProperty),
            new PropertyMetadata(0, OnCaretPositionChanged));

    public static void SetCaretPosition(DependencyObject obj, int value)
    {
        obj.SetValue(CaretPositionProperty, value);
    }

    public static int GetCaretPosition(DependencyObject obj)
    {
        return (int)obj.GetValue(CaretPositionProperty);
    }

    /// <summary>
    /// Runs only when the value differs from the previous one, so setting the same index again does
    /// not move a caret the user has since moved.
    /// </summary>
    private static void OnCaretPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is TextBox textBox)
        {
            if (e.NewValue is int value)
            {
                textBox.CaretIndex = value;
            }
        }
    }
}
