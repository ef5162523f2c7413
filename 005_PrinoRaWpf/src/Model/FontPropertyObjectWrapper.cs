/*
 * Gives one front for reading and changing font and fill settings on a layout object, dispatching
 * by type to text or date-time objects. Font setters do nothing for any other object type, and
 * underline and strikeout apply to text only. Bold and italic are set as a pair, so each setter
 * first reads the other flag through GetFontProperty to keep it unchanged. Fill helpers work on
 * any object through its draw property and brush colour.
 */
using LibLbx;
using System;
using System.Drawing;

namespace PrinoRa.Wpf.Model;

internal class FontPropertyObjectWrapper(IPtObj fontObj)
{
    private readonly IPtObj obj = fontObj;

    public FontProperty GetFontProperty()
    {
        switch (obj)
        {
            // While a non-empty text is being edited, the font comes from the caret or selection
            // rather than from the whole object.
            case ITextObj text when text.IsEditing && text.Text.Length > 0:
                {
                    if (text.SelectionStart == text.SelectionEnd)
                    {
                        return text.GetFontProperty();
                    }
                    // The later end of the selection is used regardless of direction, and the
                    // character just before it is read. Example: SelectionStart 2 and SelectionEnd
                    // 5, or 5 and 2, both give index 4.
                    int start = Math.Max(text.SelectionStart, text.SelectionEnd);
                    start = (start > 0) ? start - 1 : 0;
                    return text.GetFontStatus(start);
                }
            case ITextObj text:
                {
                    return text.GetFontProperty();
                }
            case IDateTimeObj dateTime:
                {
                    return dateTime.GetFontProperty();
                }

            default:
                {
                    return null;
                }
        }
    }

    public Color GetFontBrushColor()
    {
        return obj.BrushColor;
    }

    public Color GetFontBackgroundColor()
    {
        return obj.BackgroundColor;
    }

    public void SetFontName(string name)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetFontName(name);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    dateTime.SetFontName(name);
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public void SetFontColor(Color fontColor)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetFontColor(fontColor);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    dateTime.SetFontColor(fontColor);
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public void SetFontSize(int point)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetFontSize(point);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    dateTime.SetFontSize(point);
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public void SetFontStyle(string fontStyle)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetFontStyle(fontStyle);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    dateTime.SetFontStyle(fontStyle);
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public void SetBold(bool isBold)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    // Italic is read before writing, so only bold changes; with a selection during
                    // editing the value comes from the character before the selection end.
                    bool isItalic = GetFontProperty().Italic;

                    text.SetFontStyle(isBold, isItalic);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    bool isItalic = GetFontProperty().Italic;

                    dateTime.SetFontStyle(isBold, isItalic);
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public void SetItalic(bool isItalic)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    // Bold is read first so that only italic changes when the pair is written
                    // back.
                    bool isBold = GetFontProperty().Bold;

                    text.SetFontStyle(isBold, isItalic);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    bool isBold = GetFontProperty().Bold;

                    dateTime.SetFontStyle(isBold, isItalic);
                    break;
                }

            default:
                {
                    break;
                }
        }
    }

    public void SetTextUnderLine(int style)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetTextUnderLine(style);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    public void SetTextStrikeout(int style)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetTextStrikeout(style);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    public void SetFontEffect(FontEffect effect)
    {
        switch (obj)
        {
            case ITextObj text:
                {
                    text.SetFontEffect(effect);
                    break;
                }
            case IDateTimeObj dateTime:
                {
                    dateTime.SetFontEffect(effect);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Acts only when the media and the object's font effect are both multi-colour; in that case
    /// the brush colour is reassigned its own current value and nothing else changes.
    /// </summary>
    public void SetFontBrush(bool isMediaMultiColor)
    {
        bool isMultiColor = obj switch
        {
            ITextObj text => text.GetFontProperty().Effect == FontEffect.Multi,
            IDateTimeObj dateTime => dateTime.GetFontProperty().Effect == FontEffect.Multi,
            _ => false,
        };
        if (isMediaMultiColor && isMultiColor)
        {
            obj.BrushColor = obj.BrushColor;
        }
    }
    /// <summary>
    /// Sets the fill method to a pattern when fill is enabled and clears it otherwise. The brush
    /// colour is changed only when fill is enabled and a colour is given, so SetDrawFill(false,
    /// null) just removes the fill.
    /// </summary>
    public void SetDrawFill(bool enable, Color? fillColor)
    {
        DrawProperty drawProperty = obj.GetDrawProperty();
        drawProperty.FillMethod = enable ? FillMethod.Pattern : FillMethod.None;
        obj.SetDrawProperty(drawProperty);

        if (enable && fillColor.HasValue)
        {
            obj.BrushColor = fillColor.Value;
        }
    }

    public void ApplyReversalFill(ILbx lbx)
    {
        // Nothing happens without a layout or when its MulticolorMediaId is anything other than 0.
        if (lbx is null || lbx.MulticolorMediaId != 0)
        {
            return;
        }
        SetDrawFill(true, lbx.GetLayoutSheet().MonoInkColor);
    }

    /// <summary>
    /// Any fill method other than None counts as filled, not only Pattern.
    /// </summary>
    public bool HasFill() => obj.GetDrawProperty().FillMethod != FillMethod.None;
}
