using TextBoxStyle = PrinoRa.Wpf.Model.PtTextObjectProperty.TextBoxStyle;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Reads and changes the three traits of a text box style (fixed width, fixed height, wrapped
/// text), and gives the text flags that go with a text control.
/// </summary>
internal static class TextBoxControlHelper
{
    public static bool GetFixedWidth(TextBoxStyle style) =>
        style is TextBoxStyle.LongText or TextBoxStyle.FixedFrame or TextBoxStyle.FixedFrameWrapText;

    public static bool GetFixedHeight(TextBoxStyle style) =>
        style is TextBoxStyle.AutoLen or TextBoxStyle.FixedFrame or TextBoxStyle.FixedFrameWrapText;

    public static bool GetWrapText(TextBoxStyle style) =>
        style is TextBoxStyle.LongText or TextBoxStyle.FixedFrameWrapText;

    /// <summary>
    /// Wrapped text needs a fixed width, so clearing the width also clears wrapping; a fixed width
    /// with a free height always wraps (long text).
    /// </summary>
    public static TextBoxStyle SetFixedWidth(TextBoxStyle style, bool isFixedWidth) =>
        ToStyle(isFixedWidth, GetFixedHeight(style), isFixedWidth && GetWrapText(style));

    public static TextBoxStyle SetFixedHeight(TextBoxStyle style, bool isFixedHeight) =>
        ToStyle(GetFixedWidth(style), isFixedHeight, GetWrapText(style));

    /// <summary>Wrapping fixes the width; unwrapping a long text frees it again.</summary>
    public static TextBoxStyle SetWrapText(TextBoxStyle style, bool isWrapText) =>
        ToStyle(isWrapText || (GetFixedWidth(style) && GetFixedHeight(style)), GetFixedHeight(style), isWrapText);

    private static TextBoxStyle ToStyle(bool isFixedWidth, bool isFixedHeight, bool isWrapText) =>
        (isFixedWidth, isFixedHeight) switch
        {
            (false, false) => TextBoxStyle.FreeSize,
            (false, true) => TextBoxStyle.AutoLen,
            (true, false) => TextBoxStyle.LongText,
            (true, true) => isWrapText ? TextBoxStyle.FixedFrameWrapText : TextBoxStyle.FixedFrame,
        };

    /// <summary>
    /// The flags a text control implies: (IsShrink, IsAutoLF, IsKeepingAspectRatio, IsClipFrame,
    /// IsAvoidingImage). Fixed frames shrink and clip the text; wrapping controls break lines.
    /// </summary>
    public static (bool IsShrink, bool IsAutoLF, bool IsKeepingAspectRatio, bool IsClipFrame, bool IsAvoidingImage)
        TextProperties(LibLbx.TextControl control) => control switch
        {
            LibLbx.TextControl.AutoFixed => (false, true, false, false, false),
            LibLbx.TextControl.FixedFrame => (true, false, true, true, false),
            LibLbx.TextControl.TextWithFrame => (true, true, false, true, false),
            _ => (false, false, false, false, false),
        };
}
