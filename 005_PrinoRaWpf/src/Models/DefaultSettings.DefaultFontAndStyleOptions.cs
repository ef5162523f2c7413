using System;
using System.Collections.Generic;
using System.Linq;
using LibLbx;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Models;

public partial class DefaultSettings
{
    /// <summary>
    /// When <paramref name="fontName"/> is one of the per-language default fonts, returns the first
    /// name of its language list that is among <paramref name="availableFonts"/>; otherwise null.
    /// </summary>
    private static string? GetAvailableDefaultFontName(string fontName, IEnumerable<string> availableFonts)
    {
        var available = availableFonts.ToList();
        return DefaultFontNamesByLanguage.Values
            .Where(fontNames => fontNames.Contains(fontName))
            .SelectMany(fontNames => fontNames)
            .FirstOrDefault(available.Contains);
    }

    public partial class LineStyleOption
    {
        public LineStyleOption(Enum itemKey, PenStyle value, LineStyleDisplayObject<PenStyle>[]? options)
            : base(itemKey, value, options)
        {
        }
    }

    public partial class EdgeStyleOption
    {
        public EdgeStyleOption(Enum itemKey, EdgeStyle value, LineStyleDisplayObject<EdgeStyle>[]? options)
            : base(itemKey, value, options)
        {
        }
    }
}
