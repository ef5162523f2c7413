using LbxViewBase.Wpf.Models;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Models;
using PrinoRa.Wpf.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using static PrinoRa.Wpf.Models.DefaultSettings;

namespace PrinoRa.Wpf.Utils;

/// <summary>
/// 新規オブジェクトの挿入と、既定値の設定(環境設定)の適用を行うクラス
/// </summary>
public static class InitPtObjUtil
{
    /// <summary>
    /// Starts inserting an object of the given kind through the handler. Horizontal and vertical
    /// text wait for a click or drag on the canvas, as do lines and shapes; fixed text and the
    /// other kinds are added at once. With an application info service, new text, date/time and
    /// shape objects take the user's default settings.
    /// </summary>
    public static void AddNewObj(ObjectType objectType, ILbxObjectHandler handler,
        ILbxObjectHandler.ShapeObjectType shapeObjectType, PopupObjectInfo.ObjectId textObjectId,
        IApplicationInfoService applicationInfoService = null)
    {
        if (handler == null)
        {
            return;
        }

        switch (objectType)
        {
            case ObjectType.Text:
                if (applicationInfoService != null)
                {
                    // Every new text takes the settings common to all text; text placed by a click
                    // (free position) also takes size, alignment and text box type.
                    handler.SetActionOnTextCreated(
                        obj => ApplyItems(obj, handler.Lbx, GetTextSetting(applicationInfoService)?.OnlyCommonItems),
                        obj => ApplyItems(obj, handler.Lbx, GetTextSetting(applicationInfoService)?.OnlyForFreePositionItems));
                }
                switch (textObjectId)
                {
                    case PopupObjectInfo.ObjectId.Horizontal_Text:
                        handler.CurrentState = ILbxObjectHandler.State.SelectedToInsertHorizontalText;
                        break;
                    case PopupObjectInfo.ObjectId.Vertical_Text:
                        handler.CurrentState = ILbxObjectHandler.State.SelectedToInsertVerticalText;
                        break;
                    default:
                        // Text that fits the paper is added at its initial position and edited
                        // right away.
                        handler.AddNewObject(ObjectType.Text);
                        handler.CurrentState = ILbxObjectHandler.State.EditingText;
                        handler.IsRerenderRequired.Value = true;
                        break;
                }
                break;
            case ObjectType.Line:
            case ObjectType.Shape:
                handler.AddNewShapeObject(objectType, shapeObjectType, obj =>
                {
                    if (applicationInfoService != null)
                    {
                        ApplyShapeDefaultSettings(obj, applicationInfoService);
                    }
                });
                break;
            case ObjectType.Image:
                FileUtil.SelectImageFile(filePath => handler.AddNewImageObject(filePath));
                break;
            case ObjectType.DateTime:
                var dateTimeObj = handler.AddNewObject(ObjectType.DateTime);
                if (applicationInfoService != null)
                {
                    ApplyDateTimeDefaultSettings(dateTimeObj, handler.Lbx, applicationInfoService);
                    handler.IsRerenderRequired.Value = true;
                }
                break;
            default:
                handler.AddNewObject(objectType);
                break;
        }
    }

    /// <summary>
    /// Gives a new text object every text default (a database text dropped on the canvas).
    /// </summary>
    public static void ApplyTextDefaultSettings(IPtObj obj, ILbx lbx, IApplicationInfoService applicationInfoService)
    {
        ApplyItems(obj, lbx, GetTextSetting(applicationInfoService)?.Items.ToArray());
    }

    /// <summary>
    /// Gives a new cell text the text defaults except the text box type, which the table decides.
    /// </summary>
    public static void ApplyCellTextDefaultSettings(IPtObj obj, ILbx lbx, IApplicationInfoService applicationInfoService)
    {
        ApplyItems(obj, lbx, GetTextSetting(applicationInfoService)?.Items
            .Where(item => item.Key != nameof(ItemType.TextBoxType)).ToArray());
    }

    /// <summary>
    /// Adds a text linked to the selected object and gives it the common text defaults.
    /// </summary>
    public static IPtObj CreateLinkTextObject(ILbxObjectHandler handler, IApplicationInfoService applicationInfoService)
    {
        var obj = handler.CreateLinkTextObject();
        if (obj == null)
        {
            return null;
        }
        ApplyItems(obj, handler.Lbx, GetTextSetting(applicationInfoService)?.OnlyCommonItems);
        handler.IsRerenderRequired.Value = true;
        return obj;
    }

    /// <summary>
    /// Creates the object that goes into the selected table cells; the caller assigns it. An image
    /// asks for its file first and gives null when none is chosen.
    /// </summary>
    public static IPtObj CreateCellNewObj(ObjectType objectType, ILbxObjectHandler handler, IApplicationInfoService applicationInfoService)
    {
        switch (objectType)
        {
            case ObjectType.Image:
                return FileUtil.SelectImageFile(filePath => handler.AddNewImageObject(filePath, isCell: true));
            case ObjectType.DateTime:
                var dateTimeObj = handler.AddNewObject(ObjectType.DateTime, isCell: true);
                ApplyDateTimeDefaultSettings(dateTimeObj, handler.Lbx, applicationInfoService);
                return dateTimeObj;
            default:
                return handler.AddNewObject(objectType, isCell: true);
        }
    }

    private static TextObjectDefaultSetting GetTextSetting(IApplicationInfoService applicationInfoService) =>
        applicationInfoService?.GetPreference()?.DefaultSettings?.TextObject;

    /// <summary>
    /// Date/time kind, format, half-width digits and "date/time when printing", then the date/time
    /// text settings.
    /// </summary>
    private static void ApplyDateTimeDefaultSettings(IPtObj obj, ILbx lbx, IApplicationInfoService applicationInfoService)
    {
        var settings = applicationInfoService?.GetPreference()?.DefaultSettings;
        if (obj is not IDateTimeObj dateTimeObj || settings == null)
        {
            return;
        }
        var items = settings.DateTimeObject.Items.ToArray();
        var property = dateTimeObj.GetDateTimeProperty();
        if (items.OfType<EnumOption<DateTimeType>>().FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeType)) is { } type)
        {
            property.Mode = DateTimeTypeEnumUtil.ToPtDateTimeMode(type.EnumValue);
        }
        // The stored format is the library's format id; none stored keeps the initial format.
        if (items.OfType<DateTimeFormatOption>().FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeFormat))?.Value is int format)
        {
            property.Format = format;
        }
        if (items.OfType<BoolOption>().FirstOrDefault(i => i.Key == nameof(ItemType.HalfWidthDigits)) is { } halfWidth)
        {
            property.IsHalfWidthDigits = halfWidth.Value;
        }
        if (items.OfType<BoolOption>().FirstOrDefault(i => i.Key == nameof(ItemType.PrintDateTime)) is { } print)
        {
            property.IsCurrentDateTimeWhenPrinting = print.Value;
        }
        dateTimeObj.SetDateTimeProperty(property);
        ApplyItems(obj, lbx, settings.DateTimeTextObject.Items.ToArray());
    }

    /// <summary>
    /// Line weight and style for every shape; line ends only for lines and the fill pattern only
    /// for closed shapes.
    /// </summary>
    private static void ApplyShapeDefaultSettings(IPtObj obj, IApplicationInfoService applicationInfoService)
    {
        var items = applicationInfoService.GetPreference()?.DefaultSettings?.ShapeObject?.Items.ToArray();
        if (obj == null || items == null)
        {
            return;
        }
        var isLine = obj is IPolyObj;
        var property = obj.GetDrawProperty();
        foreach (var item in items)
        {
            switch (item)
            {
                case LineWeightOption weight:
                    property.PenWidth = weight.Value;
                    break;
                case LineStyleOption style:
                    property.PenStyle = style.EnumValue;
                    break;
                case EdgeStyleOption edge when isLine && item.Key == nameof(ItemType.StartEdgeStyle):
                    property.ArrowBgn = edge.EnumValue;
                    break;
                case EdgeStyleOption edge when isLine && item.Key == nameof(ItemType.EndEdgeStyle):
                    property.ArrowEnd = edge.EnumValue;
                    break;
                case FillPatternOption fill when !isLine:
                    // -1 is the "none" entry, as in DrawingProperty.FillPatternId.
                    property.FillMethod = fill.Value != -1 ? FillMethod.Pattern : FillMethod.None;
                    property.FillId = (uint)(fill.Value != -1 ? fill.Value : 0);
                    break;
            }
        }
        obj.SetDrawProperty(property);
    }

    /// <summary>
    /// Writes text and font default items to a text or date/time object. Items the object kind
    /// does not have are skipped; bold and italic stay as the font has them when it cannot change
    /// them.
    /// </summary>
    private static void ApplyItems(IPtObj obj, ILbx lbx, IEnumerable<DefaultSettingItem> items)
    {
        if (obj == null || items == null)
        {
            return;
        }
        var font = new FontPropertyObjectWrapper(obj);
        var text = new TextPropertyObjectWrapper(obj);
        var list = items.ToList();
        var fontName = list.OfType<StringOption>().FirstOrDefault(i => i.Key == nameof(ItemType.FontName))?.Value;
        var fontStyle = DefaultSettings.GetFontStyleState(lbx, fontName);
        // The frame flag is read with the aspect-ratio flag, since both go into one text control.
        bool? fixedFrame = null;
        bool? keepAspectRatio = null;
        foreach (var item in list)
        {
            switch (item.Key)
            {
                case nameof(ItemType.FontName) when !string.IsNullOrEmpty(fontName):
                    font.SetFontName(fontName);
                    break;
                case nameof(ItemType.FontSize) when item is StringOption size && double.TryParse(size.Value, out var points):
                    // The library keeps tenths of a point.
                    font.SetFontSize((int)(points * 10 + 0.5));
                    break;
                case nameof(ItemType.Bold) when item is BoolOption bold && fontStyle.IsBoldChangeable:
                    font.SetBold(bold.Value);
                    break;
                case nameof(ItemType.Italic) when item is BoolOption italic && fontStyle.IsItalicChangeable:
                    font.SetItalic(italic.Value);
                    break;
                case nameof(ItemType.Underline) when item is EnumOption<PtFontObjectProperty.UnderLineStyle> underline:
                    font.SetTextUnderLine((int)underline.EnumValue);
                    break;
                case nameof(ItemType.Strikethrough) when item is EnumOption<PtFontObjectProperty.StrikeThroughLineStyle> strike:
                    font.SetTextStrikeout((int)strike.EnumValue);
                    break;
                case nameof(ItemType.TextDecoration) when item is EnumOption<PtFontObjectProperty.EffectStyle> effect:
                    font.SetFontEffect(FontEffectEnumUtil.ToPtFontEffect(effect.EnumValue));
                    break;
                case nameof(ItemType.HorizontalAlignment) when item is EnumOption<PtTextObjectProperty.HorizontalAlignment> hAlign:
                    text.SetTextHAlign(TextEffectEnumUtil.ToPtTextHAlign(hAlign.EnumValue));
                    break;
                case nameof(ItemType.VerticalAlignment) when item is EnumOption<PtTextObjectProperty.VerticalAlignment> vAlign:
                    text.SetTextVAlign(TextEffectEnumUtil.ToPtTextVAlign(vAlign.EnumValue));
                    break;
                case nameof(ItemType.CharacterSpacing) when item is NumberInput charSpace:
                    text.SetTextCharSpace(charSpace.Value);
                    break;
                case nameof(ItemType.LineSpacing) when item is NumberInput lineSpace:
                    text.SetTextLineSpace(lineSpace.Value);
                    break;
                case nameof(ItemType.TextBoxType) when item is EnumOption<PtTextObjectProperty.TextBoxStyle> textBox:
                    text.SetTextBoxStyle(TextEffectEnumUtil.ToPtTextControl(textBox.EnumValue));
                    break;
                case nameof(ItemType.FixedFrame) when item is BoolOption frame:
                    fixedFrame = frame.Value;
                    break;
                case nameof(ItemType.KeepAspectRatio) when item is BoolOption aspect:
                    keepAspectRatio = aspect.Value;
                    break;
            }
        }
        // As in the text panel, a date/time without a fixed frame returns to AutoLen.
        if (fixedFrame.HasValue)
        {
            text.SetDateTimeTextControl(fixedFrame.Value ? TextControl.FixedFrame : TextControl.AutoLen,
                keepAspectRatio ?? text.GetTextProperty()?.IsKeepingAspectRatio ?? false);
        }
        else if (keepAspectRatio.HasValue)
        {
            text.SetDateTimeKeepAspectRatio(keepAspectRatio.Value);
        }
    }
}
