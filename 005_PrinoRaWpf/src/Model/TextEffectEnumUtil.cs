/*
 * Translates the text panel's horizontal alignment, vertical alignment and text box style into the
 * label library's values and back. Each mapping is one dictionary, read forwards by key and
 * backwards by searching its values, so the two directions agree. A forward lookup throws
 * KeyNotFoundException for an unmapped value. A backward lookup throws InvalidOperationException
 * from First when no entry holds the value.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Maps the text panel's alignment and text box styles to the label library's values in both
/// directions.
/// </summary>
internal static class TextEffectEnumUtil
{
    /// <summary>
    /// Five one-to-one pairs; the backward search relies on each library value appearing only once.
    /// </summary>
    private static readonly Dictionary<PtTextObjectProperty.HorizontalAlignment, LibLbx.TextHAlign> _hAlignDictionary =
        new()
        {
            { PtTextObjectProperty.HorizontalAlignment.Left, LibLbx.TextHAlign.Left },
            { PtTextObjectProperty.HorizontalAlignment.Center, LibLbx.TextHAlign.Center },
            { PtTextObjectProperty.HorizontalAlignment.Right, LibLbx.TextHAlign.Right },
            { PtTextObjectProperty.HorizontalAlignment.Justify, LibLbx.TextHAlign.Justify },
            { PtTextObjectProperty.HorizontalAlignment.Equal, LibLbx.TextHAlign.Equal }
        };

    /// <summary>
    /// Three pairs only; any other library value finds no panel value and makes ToVerticalAlignment
    /// throw.
    /// </summary>
    private static readonly Dictionary<PtTextObjectProperty.VerticalAlignment, LibLbx.TextVAlign> _vAlignDictionary =
        new()
        {
            { PtTextObjectProperty.VerticalAlignment.Top, LibLbx.TextVAlign.Top },
            { PtTextObjectProperty.VerticalAlignment.Center, LibLbx.TextVAlign.Center },
            { PtTextObjectProperty.VerticalAlignment.Bottom, LibLbx.TextVAlign.Bottom }
        };

    /// <summary>
    /// Free size grows both ways, long text keeps its width and grows downwards, auto length grows
    /// sideways, and the two fixed frames keep the frame, shrinking or wrapping the text.
    /// </summary>
    private static readonly Dictionary<PtTextObjectProperty.TextBoxStyle, LibLbx.TextControl> _textBoxDictionary =
        new()
        {
            { PtTextObjectProperty.TextBoxStyle.FreeSize, LibLbx.TextControl.TextWithFreePosition },
            { PtTextObjectProperty.TextBoxStyle.LongText, LibLbx.TextControl.AutoFixed },
            { PtTextObjectProperty.TextBoxStyle.AutoLen, LibLbx.TextControl.AutoLen },
            { PtTextObjectProperty.TextBoxStyle.FixedFrame, LibLbx.TextControl.FixedFrame },
            { PtTextObjectProperty.TextBoxStyle.FixedFrameWrapText, LibLbx.TextControl.TextWithFrame }
        };

    public static LibLbx.TextHAlign ToPtTextHAlign(PtTextObjectProperty.HorizontalAlignment hAlign) => _hAlignDictionary[hAlign];

    /// <summary>
    /// A linear search over the pairs, returning the first panel value whose library value matches.
    /// </summary>
    public static PtTextObjectProperty.HorizontalAlignment ToHorizontalAlignment(LibLbx.TextHAlign hAlign) =>
        _hAlignDictionary.First(x => x.Value == hAlign).Key;

    public static LibLbx.TextVAlign ToPtTextVAlign(PtTextObjectProperty.VerticalAlignment vAlign) => _vAlignDictionary[vAlign];

    public static PtTextObjectProperty.VerticalAlignment ToVerticalAlignment(LibLbx.TextVAlign vAlign) =>
        _vAlignDictionary.First(x => x.Value == vAlign).Key;

    /// <summary>
    /// For example, FixedFrameWrapText gives TextWithFrame, and ToTextBoxStyle(TextWithFrame)
    /// returns FixedFrameWrapText again.
    /// </summary>
    public static LibLbx.TextControl ToPtTextControl(PtTextObjectProperty.TextBoxStyle style) => _textBoxDictionary[style];

    public static PtTextObjectProperty.TextBoxStyle ToTextBoxStyle(LibLbx.TextControl control) =>
        _textBoxDictionary.First(x => x.Value == control).Key;
}
