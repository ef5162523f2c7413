/*
 * Turns a default-setting option object into the text shown for its current value, choosing the
 * text by the object's runtime type; an unknown type gives null.
 */
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Properties.Resx;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PrinoRa.Wpf.Converters;

public class DefaultSettingItemDisplayValueConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The arms are tested from top to bottom, so an object that matches more than one type
        // takes the earliest arm. EnumOptionBase is the last option arm and only catches types not
        // matched above it.
        return value switch
        {
            LineWeightOption option => option.Options[option.SelectedIndex].Name,
            DateTimeFormatOption dateOption => GetDateTimeFormatDisplayText(dateOption),
            StringOption stringOption => stringOption.Value,
            NumberInput numberOption => numberOption.Value,
            BoolOption boolOption => boolOption.Value ? Resource.DlgUpdateDefaultColValueOn : Resource.DlgUpdateDefaultColValueOff,
            EnumOptionBase enumOption => enumOption.SelectedItem,
            _ => null
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    private static string? GetDateTimeFormatDisplayText(DateTimeFormatOption option)
    {
        if (option.DisplayValue != null)
        {
            return option.DisplayValue;
        }

        // When no preset DisplayValue exists, the Choices entry whose Key equals Value supplies
        // the text; if the lookup yields null, the raw Value's string is used.
        var choiceText = option.Choices.FirstOrDefault(choice => choice.Key == option.Value).Value;
        return choiceText ?? option.Value?.ToString();
    }
}
