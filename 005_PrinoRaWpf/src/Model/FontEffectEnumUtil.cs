/*
 * Translates font effects between PtFontObjectProperty.EffectStyle and LibLbx.FontEffect through
 * one shared table. Forward conversion looks up by key, and reverse conversion scans the values
 * and returns the key of the first match. The two non-nullable conversions fall back to NoEffect
 * for unmapped input, while the nullable extension returns null for null or unmapped input.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Model;

internal static class FontEffectEnumUtil
{
    /// <summary>
    /// Each of the eight styles maps to a different effect, so a reverse lookup by value finds at
    /// most one entry.
    /// </summary>
    private static readonly Dictionary<PtFontObjectProperty.EffectStyle, LibLbx.FontEffect> _fontEffectDictionary =
        new()
        {
            { PtFontObjectProperty.EffectStyle.NoEffect, LibLbx.FontEffect.NoEffect },
            { PtFontObjectProperty.EffectStyle.ShadowLight, LibLbx.FontEffect.ShadowLight },
            { PtFontObjectProperty.EffectStyle.Shadow, LibLbx.FontEffect.Shadow },
            { PtFontObjectProperty.EffectStyle.Horizontal, LibLbx.FontEffect.Horizontal },
            { PtFontObjectProperty.EffectStyle.Outline, LibLbx.FontEffect.Outline },
            { PtFontObjectProperty.EffectStyle.Surround, LibLbx.FontEffect.Surround },
            { PtFontObjectProperty.EffectStyle.FrameOut, LibLbx.FontEffect.FrameOut },
            { PtFontObjectProperty.EffectStyle.Reversal, LibLbx.FontEffect.Reversal }
        };

    public static LibLbx.FontEffect ToPtFontEffect(PtFontObjectProperty.EffectStyle style) =>
        _fontEffectDictionary.ContainsKey(style) ? _fontEffectDictionary[style] : LibLbx.FontEffect.NoEffect;

    /// <summary>
    /// A reverse lookup walks the table's values, so it costs a scan rather than a hash lookup; for
    /// example, FontEffect.Outline yields EffectStyle.Outline.
    /// </summary>
    public static PtFontObjectProperty.EffectStyle ToEffectStyle(LibLbx.FontEffect effect) =>
        _fontEffectDictionary.ContainsValue(effect)
            ? _fontEffectDictionary.First(x => x.Value == effect).Key
            : PtFontObjectProperty.EffectStyle.NoEffect;

    /// <summary>
    /// Unlike ToEffectStyle, an unmapped effect gives null here instead of NoEffect, so callers can
    /// tell "no value" apart from a real NoEffect.
    /// </summary>
    public static PtFontObjectProperty.EffectStyle? ToEffectStyleOrNull(this LibLbx.FontEffect? effect)
    {
        if (effect is null) return null;
        return _fontEffectDictionary.ContainsValue(effect.Value)
            ? _fontEffectDictionary.First(x => x.Value == effect.Value).Key
            : null;
    }
}
