/*
 * Behavior that keeps a CaretSelectionInfo property in step with the TextBox it is attached to, in
 * both directions. The TextBox's SelectionChanged event writes the current caret index, selection
 * start and selection length into the property. The property binds two-way by default and updates
 * its source on every change, so the bound source sees each caret move. A value set from the bound
 * source runs the change callback, which copies it into the TextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using LbxViewBase.Wpf.Models;

namespace LbxViewBase.Wpf.Behaviors;

public class CaretIndexPropertyBehavior : Behavior<TextBox>
{
    // CaretSelectionInfo プロパティを依存プロパティとして定義
    public static readonly DependencyProperty CaretSelectionInfoProperty =
        DependencyProperty.Register(
            nameof(CaretSelectionInfo),
            typeof(CaretSelectionInfo),
            typeof(CaretIndexPropertyBehavior),
            new FrameworkPropertyMetadata
            {
                DefaultValue = new CaretSelectionInfo(0, 0, 0),
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                PropertyChangedCallback = OnCaretSelectionInfoPropertyChanged,
            }
        );

    public CaretSelectionInfo CaretSelectionInfo
    {
        get => (CaretSelectionInfo)GetValue(CaretSelectionInfoProperty);
        set => SetValue(CaretSelectionInfoProperty, value);
    }

    // プロパティ変更時のハンドラ
    private static void OnCaretSelectionInfoPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is CaretIndexPropertyBehavior behavior)
        {
            // AssociatedObject is null before attaching and after detaching; then the value is
            // only stored and is not applied to any TextBox.
            var textBox = behavior.AssociatedObject;
            if (textBox != null && e.NewValue is CaretSelectionInfo caretSelectionInfo)
            {
                // Writes only when != reports a difference from the TextBox's current state, so a
                // value that OnSelectionChanged just built from that same state is not pushed back
                // into the box.
                if (ToCaretSelectionInfo(textBox) != caretSelectionInfo)
                {
                    textBox.CaretIndex = caretSelectionInfo.CaretIndex;
                    textBox.SelectionStart = caretSelectionInfo.SelectionStart;
                    textBox.SelectionLength = caretSelectionInfo.SelectionLength;
                }
            }
        }
    }

    private static CaretSelectionInfo ToCaretSelectionInfo(TextBox textBox)
    {
        return new CaretSelectionInfo(textBox.CaretIndex, textBox.SelectionStart, textBox.SelectionLength);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        // TextBoxのSelectionChangedイベントをリッスン
        AssociatedObject.SelectionChanged += OnSelectionChanged;
    }

    /// <summary>
    /// Unsubscribing here stops a detached TextBox from writing into this property.
    /// </summary>
    protected override void OnDetaching()
    {
        base.OnDetaching();
        // TextBoxのSelectionChangedイベントを解除
        AssociatedObject.SelectionChanged -= OnSelectionChanged;
    }

    private void OnSelectionChanged(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            // キャレットの位置を更新
            CaretSelectionInfo = new CaretSelectionInfo(textBox.CaretIndex, textBox.SelectionStart,
                textBox.SelectionLength);
        }
    }
}
