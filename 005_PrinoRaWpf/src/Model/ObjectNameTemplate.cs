/*
 * Name entry read from or written to JSON, with two non-serialized display strings that fall back
 * to the bare object name when DisplayName is null or empty.
 */
using System.Text.Json.Serialization;

namespace PrinoRa.Wpf.Model
{
    public class ObjectNameTemplate
    {
        [JsonPropertyName("objectName")]
        public string? ObjectName { get; set; }

        [JsonPropertyName("displayName")]
        public string? DisplayName { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonIgnore]
        public string? EffectiveDisplayName => !string.IsNullOrEmpty(DisplayName) ? DisplayName : ObjectName;

        [JsonIgnore]
        public string? NameWithDisplayName => !string.IsNullOrEmpty(DisplayName) ? $"{ObjectName}({DisplayName})" : ObjectName;
    }
}
