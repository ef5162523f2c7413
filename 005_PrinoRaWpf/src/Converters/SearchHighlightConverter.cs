/*
 * Chooses a background brush for a cell whose text matches the search keyword. The bound values
 * are the keyword, the cell text, the whole-word and ignore-case flags, a matched brush and a
 * fallback brush, and optionally the row index and the selected index. Cells that do not match,
 * and calls with fewer than six values, get Transparent. A match gets a tinted copy of the chosen
 * colour.
 */
using PrinoRa.Wpf.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;

namespace PrinoRa.Wpf.Converters;

public class SearchHighlightConverter : IMultiValueConverter
{
    private static readonly Color SelectedBackgroundColor = Color.FromRgb(204, 219, 246);
    private static readonly Color SelectedOverlapHighlightBaseColor = Color.FromRgb(204, 206, 108);
    private const int GreenScalePercent = 95;
    private const int BlueScalePercent = 57;
    private const int FullScalePercent = 100;

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length < 6)
        {
            return Brushes.Transparent;
        }

        string keyword = values[0]?.ToString() ?? "";
        string cellText = values[1] as string ?? "";

        bool matchWholeWord = (values[2] is bool isWholeWord) && isWholeWord;
        bool ignoreCase = (values[3] is bool isIgnoreCase) && isIgnoreCase;
        bool isMatched = DatabaseRecordFilter.MatchesCell(keyword, cellText, matchWholeWord, ignoreCase);
        if (!isMatched)
        {
            return Brushes.Transparent;
        }

        var isMatchedBrush = values[4] as SolidColorBrush;
        var isNotMatchedBrush = values[5] as SolidColorBrush;

        var matchedAlpha = isMatchedBrush?.Color.A;
        // The matched brush is used only when its alpha is above 0. A null or fully transparent
        // matched brush falls back to the second brush, and then to Transparent.
        Color color = (int?)matchedAlpha > 0 ? isMatchedBrush!.Color : isNotMatchedBrush?.Color ?? Colors.Transparent;
        // On the selected row, if the colour equals SelectedBackgroundColor, the fixed overlap
        // colour is returned instead of the tinted colour.
        if (values.Length >= 8 &&
            values[6] is int rowIndex &&
            values[7] is int selectedIndex &&
            rowIndex == selectedIndex &&
            color == SelectedBackgroundColor)
        {
            var overlapBrush = new SolidColorBrush(SelectedOverlapHighlightBaseColor);
            overlapBrush.Freeze();
            return overlapBrush;
        }

        // Green is scaled to 95% and blue to 57%, with integer truncation. For example, white
        // (255,255,255) becomes (255,242,145).
        var highlightBrush = new SolidColorBrush(Color.FromArgb(
            color.A,
            color.R,
            (byte)(color.G * GreenScalePercent / FullScalePercent),
            (byte)(color.B * BlueScalePercent / FullScalePercent)));
        highlightBrush.Freeze();
        return highlightBrush;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
