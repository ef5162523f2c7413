/*
 * Shows a bound merge-field name, or the DlgDbMergeNone resource text when the value is not a
 * string or is empty. Because it is a MarkupExtension, it can be written inline in XAML as the
 * converter.
 */
using PrinoRa.Wpf.Properties.Resx;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PrinoRa.Wpf.Converters
{
    public class DatabaseMergeFieldConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string mergeField && !string.IsNullOrEmpty(mergeField)) return mergeField;
            return Resource.DlgDbMergeNone;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each XAML use gets the instance that its own markup created, so no instance is
            // shared between uses.
            return this;
        }
    }
}
