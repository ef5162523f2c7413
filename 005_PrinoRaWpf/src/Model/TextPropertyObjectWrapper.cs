/*
 * Wraps a placed object and applies text layout settings to it, acting only on ITextObj and
 * IDateTimeObj. Text objects mostly use their own dedicated setters. Date-time objects are changed
 * by reading their TextProperty, editing one field and writing it back with SetTextProperty. Any
 * other object type is ignored by the setters, and GetTextProperty returns null for it. The
 * kumimoji flags are computed once in the constructor, and the date-time control methods keep the
 * font size from changing as a side effect.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// オブジェクトのTextPropertyを操作するクラス
/// </summary>
public class TextPropertyObjectWrapper
{
    private readonly IPtObj _obj;

    public bool IsTextObj { get; }
    public bool IsKumimoji { get; }
    public bool IsKumimojiEnable { get; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="ptObj"></param>
    public TextPropertyObjectWrapper(IPtObj ptObj)
    {
        _obj = ptObj;
        // These flags are captured once and are not refreshed if the object changes afterwards.
        IsTextObj = ptObj is ITextObj;
        if (ptObj is ITextObj textObj)
        {
            // For a text object, Set makes both flags true and Unset makes both false. For any
            // other object both stay false.
            IsKumimoji = textObj.CanKumimoji == KumiPossibility.Set;
            IsKumimojiEnable = textObj.CanKumimoji != KumiPossibility.Unset;
        }
    }

    /// <summary>
    /// TextPropertyを取得する
    /// </summary>
    /// <returns></returns>
    public TextProperty GetTextProperty()
    {
        // Returns null for objects that are neither text nor date-time.
        return _obj switch
        {
            ITextObj textObj => textObj.GetTextProperty(),
            IDateTimeObj dateTimeObj => dateTimeObj.GetTextProperty(),
            _ => null,
        };
    }

    /// <summary>
    /// 文字の水平位置を設定
    /// </summary>
    /// <param name="hAlign"></param>
    public void SetTextHAlign(TextHAlign hAlign)
    {
        switch (_obj)
        {
            case ITextObj textObj:
                textObj.SetTextHAlign(hAlign);
                break;
            case IDateTimeObj dateTimeObj:
                // A date-time object has no dedicated align setter, so the whole TextProperty is
                // read, changed and stored again.
                TextProperty tmpProp = dateTimeObj.GetTextProperty();
                tmpProp.HAlign = hAlign;
                dateTimeObj.SetTextProperty(tmpProp);
                break;
        }
    }

    /// <summary>
    /// 文字の垂直位置を設定
    /// </summary>
    /// <param name="vAlign"></param>
    public void SetTextVAlign(TextVAlign vAlign)
    {
        switch (_obj)
        {
            case ITextObj textObj:
                textObj.SetTextVAlign(vAlign);
                break;
            case IDateTimeObj dateTimeObj:
                TextProperty tmpProp = dateTimeObj.GetTextProperty();
                tmpProp.VAlign = vAlign;
                dateTimeObj.SetTextProperty(tmpProp);
                break;
        }
    }

    /// <summary>
    /// 均等割り付けを設定
    /// </summary>
    /// <param name="_lbxObjectHandler"></param>
    public void SetTextKumimoji(LbxViewBase.Wpf.Models.ILbxObjectHandler _lbxObjectHandler)
    {
        // Only text objects support this. The handler applies the setting, and date-time objects
        // are left unchanged.
        if (_obj is ITextObj textObj)
        {
            _lbxObjectHandler.SetKumimoji(textObj);
        }
    }

    /// <summary>
    /// 縦書き設定
    /// </summary>
    /// <param name="isVertical"></param>
    public void SetTextVertical(bool isVertical)
    {
        switch (_obj)
        {
            case ITextObj textObj:
                textObj.IsVertical = isVertical;
                break;
            case IDateTimeObj dateTimeObj:
                TextProperty tmpProp = dateTimeObj.GetTextProperty();
                tmpProp.IsVertical = isVertical;
                dateTimeObj.SetTextProperty(tmpProp);
                break;
        }
    }

    /// <summary>
    /// 文字間設定
    /// </summary>
    /// <param name="charSpace"></param>
    public void SetTextCharSpace(int charSpace)
    {
        switch (_obj)
        {
            case ITextObj textObj:
                textObj.SetTextCharSpace(charSpace);
                break;
            case IDateTimeObj dateTimeObj:
                TextProperty tmpProp = dateTimeObj.GetTextProperty();
                tmpProp.CharSpaceInt = charSpace;
                dateTimeObj.SetTextProperty(tmpProp);
                break;
        }
    }

    /// <summary>
    /// 行間設定
    /// </summary>
    /// <param name="lineSpace"></param>
    public void SetTextLineSpace(int lineSpace)
    {
        switch (_obj)
        {
            case ITextObj textObj:
                textObj.SetTextLineSpace(lineSpace);
                break;
            case IDateTimeObj dateTimeObj:
                TextProperty tmpProp = dateTimeObj.GetTextProperty();
                tmpProp.LineSpaceInt = lineSpace;
                dateTimeObj.SetTextProperty(tmpProp);
                break;
        }
    }

    /// <summary>
    /// テキスト枠設定
    /// </summary>
    /// <param name="textControl"></param>
    public void SetTextBoxStyle(TextControl textControl)
    {
        if (_obj is ITextObj textObj)
        {
            // The control is stored first and the property read afterwards, so the five flags are
            // derived from the control just set.
            textObj.SetTextControl(textControl);
            TextProperty tmpProp = textObj.GetTextProperty();
            (tmpProp.IsShrink, tmpProp.IsAutoLF, tmpProp.IsKeepingAspectRatio, tmpProp.IsClipFrame, tmpProp.IsAvoidingImage) =
                TextBoxControlHelper.TextProperties(tmpProp.Control);
            textObj.SetTextProperty(tmpProp);
        }
    }

    /// <summary>
    /// DateTimeObj用でKeepAspectRatio変更時にもフォントサイズを変更しない実装
    /// </summary>
    /// <param name="textControl"></param>
    /// <param name="keepAspectRatio"></param>
    public void SetDateTimeTextControl(TextControl textControl, bool keepAspectRatio)
    {
        if (_obj is IDateTimeObj dateTimeObj)
        {
            // Null when there is no font property, in which case no font size is restored
            // afterwards.
            var beforeFont = dateTimeObj.GetFontProperty()?.FontSize;
            TextProperty tmpProp = dateTimeObj.GetTextProperty();
            tmpProp.Control = textControl;
            (tmpProp.IsShrink, tmpProp.IsAutoLF, tmpProp.IsKeepingAspectRatio, tmpProp.IsClipFrame, tmpProp.IsAvoidingImage) =
                TextBoxControlHelper.TextProperties(tmpProp.Control);
            // Overrides the aspect-ratio flag derived from the control with the caller's value.
            // For example, a helper result of false with keepAspectRatio true stores true.
            tmpProp.IsKeepingAspectRatio = keepAspectRatio;
            dateTimeObj.SetTextProperty(tmpProp);
            // Writing the property can change the font size, so the size from before the change is
            // put back when it differs.
            if (beforeFont.HasValue && dateTimeObj.GetFontProperty()?.FontSize != beforeFont)
            {
                dateTimeObj.SetFontSize(beforeFont.Value);
            }
        }
    }

    /// <summary>
    /// DateTimeObj用でKeepAspectRatio変更時にもフォントサイズを変更しない実装
    /// </summary>
    /// <param name="keepAspectRatio"></param>
    public void SetDateTimeKeepAspectRatio(bool keepAspectRatio)
    {
        if (_obj is IDateTimeObj dateTimeObj)
        {
            // Same safeguard as SetDateTimeTextControl: the font size is saved before the
            // aspect-ratio change and restored if the write altered it.
            var beforeFont = dateTimeObj.GetFontProperty()?.FontSize;
            TextProperty tmpProp = dateTimeObj.GetTextProperty();
            tmpProp.IsKeepingAspectRatio = keepAspectRatio;
            dateTimeObj.SetTextProperty(tmpProp);
            if (beforeFont.HasValue && dateTimeObj.GetFontProperty()?.FontSize != beforeFont)
            {
                dateTimeObj.SetFontSize(beforeFont.Value);
            }
        }
    }
}
