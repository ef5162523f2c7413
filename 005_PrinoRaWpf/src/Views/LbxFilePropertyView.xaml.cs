using System.Windows.Controls;

namespace PrinoRa.Wpf.Views;

public partial class LbxFilePropertyView : UserControl
{
    public LbxFilePropertyView()
    {
        InitializeComponent();
    }

    private void CustomCommandTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is not TextBox textBox)
            return;

        var original = textBox.Text;
        // Collapse CRLF pairs to single LF; when no pair exists the text is left alone, which also
        // stops the reassignment below from looping through TextChanged.
        var normalized = original.Replace("\r\n", "\n");
        if (original == normalized)
            return;

        var caretIndex = textBox.CaretIndex;
        // Map the caret into the normalized text, e.g. "a\r\nb" with caret 4 becomes caret 3 in
        // "a\nb".
        var adjustedCaret = original.Substring(0, caretIndex).Replace("\r\n", "\n").Length;
        textBox.Text = normalized;
        textBox.CaretIndex = Math.Max(0, Math.Min(adjustedCaret, normalized.Length));
    }
}
