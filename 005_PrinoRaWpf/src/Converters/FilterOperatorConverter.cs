/*
 * Maps each text and numeric filter operator to its localized label from the resource strings. Any
 * other value is shown as its own string, and null is shown as an empty string.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrinoRa.Wpf.Converters;

public class FilterOperatorConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Both enums can share one switch because each constant pattern also checks the runtime
        // type. For example, TextFilterOperator.Equals never matches a NumericFilterOperator value
        // that has the same underlying number.
        return value switch
        {
            TextFilterOperator.Equals => Resource.DlgFilterCondEqual,
            TextFilterOperator.NotEquals => Resource.DlgFilterCondNotEqual,
            TextFilterOperator.StartsWith => Resource.DlgFilterCondStartsWith,
            TextFilterOperator.NotStartsWith => Resource.DlgFilterCondNotStartsWith,
            TextFilterOperator.EndsWith => Resource.DlgFilterCondEndsWith,
            TextFilterOperator.NotEndsWith => Resource.DlgFilterCondNotEndsWith,
            TextFilterOperator.Contains => Resource.DlgFilterCondContains,
            TextFilterOperator.NotContains => Resource.DlgFilterCondNotContains,

            NumericFilterOperator.Equal => Resource.DlgFilterCondNumEqual,
            NumericFilterOperator.NotEqual => Resource.DlgFilterCondNumNotEqual,
            NumericFilterOperator.GreaterThan => Resource.DlgFilterCondGreater,
            NumericFilterOperator.GreaterThanOrEqual => Resource.DlgFilterCondGreaterEqual,
            NumericFilterOperator.LessThan => Resource.DlgFilterCondLess,
            NumericFilterOperator.LessThanOrEqual => Resource.DlgFilterCondLessEqual,
            _ => value?.ToString() ?? ""
        };
    }

    /// <summary>
    /// The conversion is one-way; binding a label back to an operator throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
