/*
 * Turns an integer index into a stacking offset. X and Y start at 4 and grow by 5 per step, so
 * index 2 gives 14; Z returns the negated index.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrinoRa.Wpf.Converters;

public class IndexToOffsetConverter : IValueConverter
{
    private const double BaseOffset = 4.0;
    private const double OffsetStep = 5.0;

    // parameter: "X" / "Y" / "Z"
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not an int, or an unknown parameter, yields 0.0.
        if (value is not int index)
        {
            return 0.0;
        }

        return (parameter as string) switch
        {
            "X" => BaseOffset + index * OffsetStep,
            "Y" => BaseOffset + index * OffsetStep,
            "Z" => -index,
            _ => 0.0,
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
