/*
 * Formats grid cell values for display through DatabaseConverter, and turns edited text back into
 * a DateTime when it parses as one.
 */
using LbxViewBase.Wpf.Util;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrinoRa.Wpf.Converters
{
    public class DataGridConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DatabaseConverter.FormatDataByOS(value);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null here, fails the parse and is returned unchanged.
            return DateTime.TryParse(value as string, out var dt)
                ? dt
                : value;
        }
    }
}
