/*
 * Defines the general application settings stored as JSON, with the default each option takes when
 * a new object is created or a key is absent. Enum settings carrying a string converter are stored
 * by name. A legacy key is still read into a nullable property and is omitted when writing unless
 * it holds a value.
 */
using System.Text.Json.Serialization;
using PrinoRa.Wpf.Model.Enums;
using LbxViewBase.Wpf.Models;

namespace PrinoRa.Wpf.Model;

public class General
{
    public string Unit { get; set; } = "mm";
    public bool IsAlignToGuides { get; set; } = true;
    public bool IsAutoResize { get; set; } = true;
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public AlignmentMode Alignment { get; set; } = AlignmentMode.Guide;
    public bool IsShowAttributeIcon { get; set; } = true;
    public bool IsShowExtendedPropertyTab { get; set; } = true;
    public bool IsSaveCreatedLabels { get; set; } = true;
    public bool IsUpdateChecked { get; set; } = true;
    /// <summary>
    /// Every new General object shares the same Default instance; its init-only values keep that
    /// sharing from leaking changes.
    /// </summary>
    public GridInterval GridInterval { get; set; } = GridInterval.Default;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public GeneralStartUp OnStartUp { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public DefaultPaperSettingType DefaultPaperSetting { get; set; }

    /// <summary>
    /// Keeps the old JSON key readable; because it is ignored when null, newly saved files drop it
    /// unless it has been set.
    /// </summary>
    [JsonPropertyName("IsGetPaperFromPrinter")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? LegacyIsGetPaperFromPrinter { get; set; }

    public string UILanguage { get; set; }
    public string ContentsLanguage { get; set; }


    public bool IsShowObjBorder { get; set; } = false;

    /// <summary>
    /// Unlike the neighbouring enum settings, this one has no string converter attribute.
    /// </summary>
    public TextClickBehavior TextClickAction { get; set; }

    public bool IsShowGrid { get; set; } = false;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public StartupCopiesBehavior StartupCopiesBehavior { get; set; }
}
