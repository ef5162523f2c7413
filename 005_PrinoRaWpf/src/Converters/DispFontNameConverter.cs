/*
 * Checks whether a font can draw its own name. If any typeface in the family has a glyph for every
 * character of the name, the name is returned unchanged; otherwise the system menu font family is
 * returned.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using FontFamily = System.Windows.Media.FontFamily;
using SystemFonts = System.Windows.SystemFonts;

namespace PrinoRa.Wpf.Converters;

public class DispFontNameConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a string makes this cast throw.
        string fontName = (string)value;
        var font = new FontFamily(fontName);
        foreach (var typeface in font.GetTypefaces())
        {
            if (typeface.TryGetGlyphTypeface(out var glyph) &&
                fontName.All(c => glyph.CharacterToGlyphMap.ContainsKey(c)))
            {
                return value;
            }
        }
        return SystemFonts.MenuFontFamily;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
