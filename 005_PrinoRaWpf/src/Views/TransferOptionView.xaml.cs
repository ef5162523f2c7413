/*
 * Converts Windows line breaks in the custom command box to single newlines and keeps the caret at
 * the same logical place.
 */
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace PrinoRa.Wpf.Views;

public partial class TransferOptionView
{
    public TransferOptionView() => InitializeComponent();

    private void CustomCommandTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is not TextBox textBox)
        {
            return;
        }

        var originalText = textBox.Text;
        var normalizedText = originalText.Replace("\r\n", "\n");
        // This return ends the re-entry, because setting Text below raises this handler again.
        if (originalText == normalizedText)
        {
            return;
        }

        var oldCaretIndex = textBox.CaretIndex;
        // Only the text before the caret is counted, so "a\r\nb" with the caret at 4 becomes
        // "a\nb" with the caret at 3.
        var normalizedCaretIndex = originalText.Substring(0, oldCaretIndex).Replace("\r\n", "\n").Length;

        textBox.Text = normalizedText;
        textBox.CaretIndex = Math.Max(0, Math.Min(normalizedCaretIndex, normalizedText.Length));
    }
}
