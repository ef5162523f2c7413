/*
 * Named text styles: bold, italic, single and double underline or strikethrough, shadows,
 * horizontal, outline, surround, frameout and inverted colors.
 */
namespace PrinoRa.Wpf.ViewModels;
public enum TextStyleName
{
    Bold,
    Italic,
    Underline,
    DoubleUnderline,
    Strikethrough,
    DoubleStrikethrough,
    ShadowLight,
    Shadow,
    Horizontal,
    Outline,
    Surround,
    Frameout,
    InvertTextColors,
}
