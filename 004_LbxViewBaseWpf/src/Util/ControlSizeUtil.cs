/*
 * Measures a text block's string as one formatted text run built from its font settings, flow
 * direction and brush, at a pixels-per-dip of 1 and with no width constraint.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LbxViewBase.Wpf.Util;

public static class ControlSizeUtil
{
    public static Size CalculateTextSize(TextBlock text)
    {
        var typeface = new Typeface(text.FontFamily, text.FontStyle, text.FontWeight, text.FontStretch);
        var formattedText = new FormattedText(text.Text, CultureInfo.CurrentCulture, text.FlowDirection, typeface, text.FontSize, text.Foreground, new NumberSubstitution(), 1);
        return new Size(formattedText.Width, formattedText.Height);
    }
}
