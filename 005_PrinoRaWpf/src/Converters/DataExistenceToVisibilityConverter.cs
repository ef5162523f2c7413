/*
 * Turns a bound value into a Visibility: null or an empty string hides the element, and any other
 * value shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PrinoRa.Wpf.Converters
{
    public class DataExistenceToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is cast to string, so it must be a string or null. Only text that
            // parses as true picks Hidden, which keeps the element's layout space.
            if (bool.TryParse((string)parameter, out bool reverse) && reverse)
            {
                return value == null || value.Equals(string.Empty) ? Visibility.Hidden : Visibility.Visible;
            }
            return value == null || value.Equals(string.Empty) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
