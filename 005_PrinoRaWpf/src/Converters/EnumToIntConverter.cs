using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PrinoRa.Wpf.Converters;

/// <summary>
/// Lets a list whose entries carry an enum code select by a view-model property that keeps the
/// code as an int. The converter parameter is the enum type.
/// </summary>
public class EnumToIntConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        Enum.ToObject((Type)parameter, value);

    // With no entry selected there is no code, so the property keeps its value.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is Enum code ? System.Convert.ToInt32(code) : Binding.DoNothing;

    public override object ProvideValue(IServiceProvider serviceProvider) => this;
}
