/*
 * Two helpers for DefaultSettings items. DefaultSettingItemTemplateSelector picks a DataTemplate
 * from an item's runtime type. DefaultSettingItemConverter reads a DefaultSettingItem by looking
 * its "Key" up in a fixed table to find the concrete type, then deserializes the whole object as
 * that type. Writing emits just "Key" and "Value".
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Models;

public class DefaultSettingItemTemplateSelector : System.Windows.Controls.DataTemplateSelector
{
    public System.Windows.DataTemplate? FontNameOptionTemplate { get; set; }
    public System.Windows.DataTemplate? FontSizeOptionTemplate { get; set; }
    public System.Windows.DataTemplate? LineWeightOptionTemplate { get; set; }
    public System.Windows.DataTemplate? StyleOptionTemplate { get; set; }
    public System.Windows.DataTemplate? FillPatternOptionTemplate { get; set; }
    public System.Windows.DataTemplate? StringOptionTemplate { get; set; }
    public System.Windows.DataTemplate? DateTimeFormatOptionTemplate { get; set; }
    public System.Windows.DataTemplate? NumericOptionTemplate { get; set; }
    public System.Windows.DataTemplate? NumberInputTemplate { get; set; }
    public System.Windows.DataTemplate? BoolOptionTemplate { get; set; }
    public System.Windows.DataTemplate? EnumOptionTemplate { get; set; }

    public override System.Windows.DataTemplate? SelectTemplate(object item, System.Windows.DependencyObject container)
    {
        // Arms are tested top to bottom and the first matching type wins; an item of no listed
        // type goes to the base selector, which returns null by default.
        return item switch
        {
            DefaultSettings.FontNameOption => FontNameOptionTemplate,
            DefaultSettings.FontSizeOption => FontSizeOptionTemplate,
            DefaultSettings.LineWeightOption => LineWeightOptionTemplate,
            DefaultSettings.LineStyleOption or
            DefaultSettings.EdgeStyleOption => StyleOptionTemplate,
            DefaultSettings.FillPatternOption => FillPatternOptionTemplate,
            DefaultSettings.DateTimeFormatOption => DateTimeFormatOptionTemplate,
            DefaultSettings.StringOption => StringOptionTemplate,
            DefaultSettings.BoolOption => BoolOptionTemplate,
            DefaultSettings.NumberInput => NumberInputTemplate,
            DefaultSettings.EnumOptionBase => EnumOptionTemplate,
            _ => base.SelectTemplate(item, container)
        };
    }
}

/// <summary>
/// Key プロパティに基づいて Value の型を解決するカスタムコンバーター。
/// </summary>
internal sealed class DefaultSettingItemConverter : JsonConverter<DefaultSettings.DefaultSettingItem>
{
    /// <summary>
    /// Maps each key to the concrete type to deserialize. Several keys share one type, such as Bold
    /// and Italic. Lookups use the default ordinal, case-sensitive comparer, so "fontname" is an
    /// unknown key.
    /// </summary>
    private static readonly Dictionary<string, Type> s_keyToType = new()
    {
        ["FontName"] = typeof(DefaultSettings.FontNameOption),
        ["FontSize"] = typeof(DefaultSettings.FontSizeOption),
        ["Bold"] = typeof(DefaultSettings.BoolOption),
        ["Italic"] = typeof(DefaultSettings.BoolOption),
        ["Underline"] = typeof(DefaultSettings.EnumOption<PtFontObjectProperty.UnderLineStyle>),
        ["Strikethrough"] = typeof(DefaultSettings.EnumOption<PtFontObjectProperty.StrikeThroughLineStyle>),
        ["TextDecoration"] = typeof(DefaultSettings.EnumOption<PtFontObjectProperty.EffectStyle>),
        ["HorizontalAlignment"] = typeof(DefaultSettings.EnumOption<PtTextObjectProperty.HorizontalAlignment>),
        ["VerticalAlignment"] = typeof(DefaultSettings.EnumOption<PtTextObjectProperty.VerticalAlignment>),
        ["CharacterSpacing"] = typeof(DefaultSettings.NumberInput),
        ["LineSpacing"] = typeof(DefaultSettings.NumberInput),
        ["TextBoxType"] = typeof(DefaultSettings.EnumOption<PtTextObjectProperty.TextBoxStyle>),
        ["DateTimeType"] = typeof(DefaultSettings.EnumOption<DateTimeType>),
        ["DateTimeFormat"] = typeof(DefaultSettings.DateTimeFormatOption),
        ["HalfWidthDigits"] = typeof(DefaultSettings.BoolOption),
        ["PrintDateTime"] = typeof(DefaultSettings.BoolOption),
        ["LineWeight"] = typeof(DefaultSettings.LineWeightOption),
        ["LineStyle"] = typeof(DefaultSettings.LineStyleOption),
        ["StartEdgeStyle"] = typeof(DefaultSettings.EdgeStyleOption),
        ["EndEdgeStyle"] = typeof(DefaultSettings.EdgeStyleOption),
        ["FillPattern"] = typeof(DefaultSettings.FillPatternOption),
        ["FixedFrame"] = typeof(DefaultSettings.BoolOption),
        ["KeepAspectRatio"] = typeof(DefaultSettings.BoolOption),
    };

    public override DefaultSettings.DefaultSettingItem? Read(
        ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // The whole value is buffered first, so "Key" can be found wherever it sits among the
        // properties and the raw text can then be read again as the concrete type.
        using var doc = JsonDocument.ParseValue(ref reader);
        var root = doc.RootElement;

        // A missing "Key", a null "Key" or a key absent from the table each end in a JsonException
        // rather than a partial item.
        if (!root.TryGetProperty("Key", out var keyElement))
            throw new JsonException("DefaultSettingItem に 'Key' プロパティがありません。");

        string key = keyElement.GetString() ?? throw new JsonException("DefaultSettingItem の 'Key' が null です。");

        if (!s_keyToType.TryGetValue(key, out var valueType))
            throw new JsonException($"未知の DefaultSettingItem Key: '{key}'");

        // Deserializing as the concrete type does not re-enter this converter, because a
        // JsonConverter<T> by default converts only T itself, not its subclasses.
        return (DefaultSettings.DefaultSettingItem?)JsonSerializer.Deserialize(root.GetRawText(), valueType, options);
    }

    public override void Write(
        Utf8JsonWriter writer, DefaultSettings.DefaultSettingItem value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString("Key", value.Key);
        // Only Key and Value are written, and Value is serialized by its runtime type; a null
        // Value falls back to object and is written as null.
        writer.WritePropertyName("Value");
        JsonSerializer.Serialize(writer, value.Value, value.Value?.GetType() ?? typeof(object), options);
        writer.WriteEndObject();
    }
}
