/*
 * Returns the resource named by the bound string key, searching from the XAML root control that
 * ProvideValue captures; when no root was captured, it searches the application resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xaml;

namespace PrinoRa.Wpf.Converters;

public class StaticResourceConverter : MarkupExtension, IValueConverter
{
    private Control? _target;

    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return null;
        var key = (string)value;
        // FindResource throws when the key is missing, so the application lookup runs only when no
        // root control exists.
        return _target?.FindResource(key) ?? Application.Current.FindResource(key);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootObjectProvider)
        {
            _target = rootObjectProvider.RootObject as Control;
        }

        return this;
    }
}
