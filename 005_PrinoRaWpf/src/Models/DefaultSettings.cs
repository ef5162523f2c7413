/*
 * Holds the default property values for new text objects, the date/time part and the text part of
 * date/time objects, and shapes, as four setting groups that each build a typed item list from
 * their ItemTypes. Refresh(handler) loads the font list and the shape option lists from the
 * handler's Lbx into shared static fields and pushes them into the existing items. Create lays the
 * values of another instance over freshly built defaults. The date/time format and font are kept
 * in step through event wiring: a change probes a temporary Lbx object, raises
 * FontAutoChangeRequested when the font would be swapped, and ApplyDateTimeFontAutoChange then
 * writes a replacement font.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using LbxViewBase.Wpf.Models;

namespace PrinoRa.Wpf.Models;

public partial class DefaultSettings
{
    /// <summary>
    /// Raised when the date/time format and font settings would make the font of a date/time object be replaced.
    /// Only raised after <see cref="SubscribeDateTimeFontConsistency"/> has been called.
    /// </summary>
    public event Action? FontAutoChangeRequested;

    /// <summary>
    /// Text object defaults. The four types in s_freePositionItemTypes are split off so the items
    /// that depend on free positioning can be handled apart from the common ones.
    /// </summary>
    public class TextObjectDefaultSetting : DefaultSettingBase
    {
        /// <summary>
        /// The item types that only take effect while "Free Position" is enabled.
        /// </summary>
        private static readonly ItemType[] s_freePositionItemTypes =
        [
            ItemType.FontSize,
            ItemType.HorizontalAlignment,
            ItemType.VerticalAlignment,
            ItemType.TextBoxType
        ];

        /// <summary>
        /// A new array is built on every read, and its order sets the order of the Items that
        /// InitializeAsDefault creates.
        /// </summary>
        internal override ItemType[] ItemTypes
        {
            get =>
            [
                ItemType.FontName,
                ItemType.FontSize,
                ItemType.Bold,
                ItemType.Italic,
                ItemType.Underline,
                ItemType.Strikethrough,
                ItemType.TextDecoration,
                ItemType.HorizontalAlignment,
                ItemType.VerticalAlignment,
                ItemType.CharacterSpacing,
                ItemType.LineSpacing,
                ItemType.TextBoxType
            ];
        }

        internal override DisplayNameFamily Family => DisplayNameFamily.Text;

        /// <summary>
        /// Enum.Parse throws for a key that is not an ItemType name, so these two properties assume
        /// Items came from InitializeAsDefault. Between them they split Items, with each item in
        /// exactly one of the two.
        /// </summary>
        internal DefaultSettingItem[] OnlyCommonItems => Items.Where(i => 
                s_freePositionItemTypes.Contains(Enum.Parse<ItemType>(i.Key)) == false).ToArray();
        internal DefaultSettingItem[] OnlyForFreePositionItems => Items.Where(i => 
                s_freePositionItemTypes.Contains(Enum.Parse<ItemType>(i.Key))).ToArray();

        /// <summary>
        /// Unlike the two properties above, this returns false for a null sequence and skips keys
        /// that do not parse as ItemType instead of throwing.
        /// </summary>
        internal static bool ContainsFreePositionItem(IEnumerable<DefaultSettingItem> items) =>
            items is not null && items.Any(item =>
                Enum.TryParse(item.Key, out ItemType type) && s_freePositionItemTypes.Contains(type));
    }

    /// <summary>
    /// Date/time content defaults: the type (date or time), the format id, half-width digits and
    /// the print-time flag. The format's Choices depend on the type, and
    /// SubscribeDateTimeTypeChanged keeps them in step.
    /// </summary>
    public class DateTimeObjectDateTimeDefaultSetting : DefaultSettingBase
    {
        internal override ItemType[] ItemTypes
        {
            get => [
                ItemType.DateTimeType,
                ItemType.DateTimeFormat,
                ItemType.HalfWidthDigits,
                ItemType.PrintDateTime,
            ];
        }

        internal override DisplayNameFamily Family => DisplayNameFamily.DateTime;

        /// <summary>
        /// The base builder always runs with byCommand true here. This override's own byCommand
        /// only decides whether the type handler is attached and the format list built at once, so
        /// instances built with false keep a null format until they are subscribed and refreshed.
        /// </summary>
        internal override void InitializeAsDefault(bool byCommand, CultureInfo? culture = null)
        {
            base.InitializeAsDefault(true, culture);
            // 印刷時に日時を変更するか: 日時としては必須の設定のため、既定値で常に有効
            if (Items.FirstOrDefault(i => i.Key == nameof(ItemType.PrintDateTime)) is BoolOption printDateTime)
            {
                printDateTime.Value = true;
            }
            if (!byCommand)
            {
                return;
            }
            SubscribeDateTimeTypeChanged();
            Refresh();
        }

        /// <summary>
        /// Assigns the current type to itself. DefaultSettingItem.Value always raises
        /// PropertyChanged, so this runs any handler from SubscribeDateTimeTypeChanged, which
        /// rebuilds the format Choices and replaces an invalid format. Without that subscription
        /// only the notification fires.
        /// </summary>
        internal override void Refresh()
        {
            if (Items.FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeType)) is not EnumOption<DateTimeType> dateTimeTypeOption)
            {
                return;
            }
            dateTimeTypeOption.EnumValue = dateTimeTypeOption.EnumValue;
        }

        /// <summary>
        /// A fresh initial instance has a null format, so it is subscribed and refreshed first to
        /// get the first valid id for its type. Otherwise an untouched user setting, whose format
        /// was filled the same way, would always compare as different.
        /// </summary>
        internal override bool IsDeferentFromInitialValue
        {
            get
            {
                var initialValue = GetInitialSetting<DateTimeObjectDateTimeDefaultSetting>();
                initialValue.SubscribeDateTimeTypeChanged();
                initialValue.Refresh();
                return IsDifferentFrom(initialValue);
            }
        }
        /// <summary>
        /// Attaches an anonymous handler to the DateTimeType item that exists now. It cannot be
        /// detached, and it stays on that item object after InitializeAsDefault replaces Items, so
        /// each rebuild needs a new call. Calling it twice on the same Items runs the logic twice
        /// per change.
        /// </summary>
        internal void SubscribeDateTimeTypeChanged()
        {
            var dateTimeTypeOption = Items.FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeType));
            if (dateTimeTypeOption is not EnumOption<DateTimeType> kindItem)
            {
                return;
            }

            kindItem.PropertyChanged += (_, e) =>
            {
                // Other notifications from the type item, such as Options, are ignored.
                if (e.PropertyName != nameof(EnumOption<>.Value))
                {
                    return;
                }

                if (Items.FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeFormat)) is not DateTimeFormatOption dateTimeFormat)
                {
                    return;
                }

                // Date selects the date display list; any other type value selects the time list.
                var choices = kindItem.EnumValue == DateTimeType.Date
                    ? OptionOperator.GetDateTypeDisplayList()
                    : OptionOperator.GetTimeTypeDisplayList();
                dateTimeFormat.Choices = choices;

                // A format id that is still valid is kept; a null id or one missing from the new
                // list becomes the first id. Example: switching from Date to Time while a date id
                // absent from the time list is selected picks the first time id. An empty list
                // yields 0, because FirstOrDefault on a List<int> returns 0.
                var validIds = choices.Select(c => c.Key).ToList();
                if (dateTimeFormat.Value is null || !validIds.Contains(dateTimeFormat.Value.Value))
                {
                    dateTimeFormat.Value = validIds.FirstOrDefault();
                }
            };
        }
    }

    /// <summary>
    /// Font and layout defaults for the text of date/time objects. It has no Underline,
    /// Strikethrough, LineSpacing or TextBoxType, and it adds FixedFrame and KeepAspectRatio.
    /// </summary>
    public class DateTimeObjectTextDefaultSetting : DefaultSettingBase
    {
        internal override ItemType[] ItemTypes
        {
            get => [
                ItemType.FontName,
                ItemType.FontSize,
                ItemType.Bold,
                ItemType.Italic,
                ItemType.TextDecoration,
                ItemType.HorizontalAlignment,
                ItemType.VerticalAlignment,
                ItemType.CharacterSpacing,
                ItemType.FixedFrame,
                ItemType.KeepAspectRatio
            ];
        }

        internal override DisplayNameFamily Family => DisplayNameFamily.DateTimeText;

        /// <summary>
        /// The base builder always runs with byCommand true. Horizontal alignment then starts at
        /// Center, and its labels are cut to left, center and right, which drops the blank and
        /// justify rows of the base list. Vertical alignment starts at Center instead of Top.
        /// </summary>
        internal override void InitializeAsDefault(bool byCommand, CultureInfo? culture = null)
        {
            base.InitializeAsDefault(true, culture);

            if (Items.FirstOrDefault(i => i.Key == nameof(ItemType.HorizontalAlignment)) is EnumOption<PtTextObjectProperty.HorizontalAlignment> hAlign)
            {
                hAlign.EnumValue = PtTextObjectProperty.HorizontalAlignment.Center;
                hAlign.Options =
                [
                    Resource.DlgOptUDTextAlignLeft,
                    Resource.DlgOptUDTextAlignCenter,
                    Resource.DlgOptUDTextAlignRight
                ];
            }
            if (Items.FirstOrDefault(i => i.Key == nameof(ItemType.VerticalAlignment)) is EnumOption<PtTextObjectProperty.VerticalAlignment> vAlign)
            {
                vAlign.EnumValue = PtTextObjectProperty.VerticalAlignment.Center;
            }

            if (!byCommand)
            {
                return;
            }
            Refresh();
        }

        internal override bool IsDeferentFromInitialValue
        {
            get
            {
                var initialValue = GetInitialSetting<DateTimeObjectTextDefaultSetting>();
                initialValue.Refresh();
                return IsDifferentFrom(initialValue);
            }
        }
    }

    /// <summary>
    /// Shape defaults. The start and end cap items are cached so the handler can find the opposite
    /// end by reference and can be detached before Items is rebuilt.
    /// </summary>
    public class ShapeObjectDefaultSetting : DefaultSettingBase
    {
        private EdgeStyleOption? _startEdgeStyleItem;
        private EdgeStyleOption? _endEdgeStyleItem;

        internal override ItemType[] ItemTypes
        {
            get =>
            [
                ItemType.LineWeight,
                ItemType.LineStyle,
                ItemType.StartEdgeStyle,
                ItemType.EndEdgeStyle,
                ItemType.FillPattern
            ];
        }

        internal override DisplayNameFamily Family => DisplayNameFamily.Shape;

        internal override void InitializeAsDefault(bool byCommand, CultureInfo? culture = null)
        {
            // InitializeAsDefault replaces Items wholesale, so unsubscribe first to avoid
            // stale handlers being registered on the discarded option objects.
            UnsubscribeEdgeStyleChanged();
            base.InitializeAsDefault(byCommand, culture);
            // Subscribes to the new cap items. The fields must point at these objects, because
            // OnEdgeStyleChanged tells start from end by reference.
            SubscribeEdgeStyleChanged();
        }

        /// <summary>
        /// A field stays null when Items lacks that key or holds another item type at it, and with
        /// a null field no syncing happens.
        /// </summary>
        private void SubscribeEdgeStyleChanged()
        {
            _startEdgeStyleItem =
                Items.FirstOrDefault(i => i.Key == nameof(ItemType.StartEdgeStyle)) as EdgeStyleOption;
            _endEdgeStyleItem =
                Items.FirstOrDefault(i => i.Key == nameof(ItemType.EndEdgeStyle)) as EdgeStyleOption;

            if (_startEdgeStyleItem is not null)
            {
                _startEdgeStyleItem.PropertyChanged += OnEdgeStyleChanged;
            }
            if (_endEdgeStyleItem is not null)
            {
                _endEdgeStyleItem.PropertyChanged += OnEdgeStyleChanged;
            }
        }

        /// <summary>
        /// Clearing the fields afterwards turns a second call into a no-op.
        /// </summary>
        private void UnsubscribeEdgeStyleChanged()
        {
            if (_startEdgeStyleItem is not null)
            {
                _startEdgeStyleItem.PropertyChanged -= OnEdgeStyleChanged;
            }
            if (_endEdgeStyleItem is not null)
            {
                _endEdgeStyleItem.PropertyChanged -= OnEdgeStyleChanged;
            }
            _startEdgeStyleItem = null;
            _endEdgeStyleItem = null;
        }

        /// <summary>
        /// Copies a cap change to the other end only while both ends are square or round. Example:
        /// both ends are Square and the start is set to Round. Both are non-arrow and they differ,
        /// so the end becomes Round. If either end has any other style, nothing is copied.
        /// </summary>
        private void OnEdgeStyleChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(EnumOption<>.Value))
            {
                return;
            }
            if (sender is not EdgeStyleOption changed)
            {
                return;
            }
            var other = changed == _startEdgeStyleItem ? _endEdgeStyleItem : _startEdgeStyleItem;
            if (other is null)
            {
                return;
            }

            if (!IsNonArrowEdgeStyle(changed.EnumValue) || !IsNonArrowEdgeStyle(other.EnumValue))
            {
                return;
            }
            // This check ends the recursion. SetSynchronizedValue raises Value on the other item,
            // so this handler runs again with the roles swapped, and now finds both ends equal.
            if (changed.EnumValue == other.EnumValue)
            {
                return;
            }

            // SetSynchronizedValue also raises SelectedIndex and SelectedItem, so a selector bound
            // to the other end follows the change.
            other.SetSynchronizedValue(changed.EnumValue);
        }

        private static bool IsNonArrowEdgeStyle(EdgeStyle edgeStyle) =>
            edgeStyle is EdgeStyle.Square or EdgeStyle.Round;
    }

    /// <summary>
    /// Font style (bold/italic) state for a font name.
    /// </summary>
    internal readonly record struct FontStyleState(
        bool IsBoldChangeable,
        bool IsBold,
        bool IsItalicChangeable,
        bool IsItalic);

    /// <summary>
    /// Each group starts with an empty Items collection until InitializeAsDefault runs on it.
    /// AllSettings lists the four groups in this order.
    /// </summary>
    public TextObjectDefaultSetting TextObject { get; set; } = new TextObjectDefaultSetting();
    public DateTimeObjectDateTimeDefaultSetting DateTimeObject { get; set; } = new DateTimeObjectDateTimeDefaultSetting();
    public DateTimeObjectTextDefaultSetting DateTimeTextObject { get; set; } = new DateTimeObjectTextDefaultSetting();
    public ShapeObjectDefaultSetting ShapeObject { get; set; } = new ShapeObjectDefaultSetting();

    /// <summary>
    /// Built on the first read of InitialValue, with each group initialised without a command and
    /// without a culture argument. Fonts therefore follow Resource.Culture and whatever AllFonts
    /// holds at that moment, and later changes to either do not reach it.
    /// </summary>
    private static readonly Lazy<DefaultSettings> s_initialValue = new(() =>
    {
        var settings = new DefaultSettings();
        settings.AllSettings.ToList().ForEach(s => s.InitializeAsDefault(false));
        return settings;
    });

    /// <summary>
    /// These are the items watched for date/time font consistency. WireDateTimeFontItems swaps them
    /// whenever either date/time group rebuilds its Items.
    /// </summary>
    private DateTimeFormatOption? _watchedDateTimeFormatItem;
    private StringOption? _watchedDateTimeFontItem;
    private BoolOption? _watchedHalfWidthDigitsItem;
    /// <summary>
    /// Set by Refresh(handler) and used only for the font-replacement probe. While it is null, no
    /// auto-change is ever detected.
    /// </summary>
    private ILbx? _lbx;
    /// <summary>The font name of the DateTimeText setting as of its last PropertyChanged notification (null = unknown/no change yet).</summary>
    private string? _lastDateTimeFontValue;
    /// <summary>
    /// The font the auto-change will put back when the date/time format becomes single-byte font compatible again.
    /// Set only by a direct change of the DateTimeText font setting (the multi-byte value being replaced);
    /// changes of the DateTime settings keep it null, so the font falls back to the multi-byte default font.
    /// </summary>
    private string? _dateTimeFontRevertTarget;
    /// <summary>
    /// True only while ApplyDateTimeFontAutoChange writes the font, so the notification that write
    /// causes does not raise FontAutoChangeRequested again.
    /// </summary>
    private bool _adjustingDateTimeFont;
    /// <summary>
    /// Makes SubscribeDateTimeFontConsistency run only once, and lets Unsubscribe return early when
    /// nothing is attached.
    /// </summary>
    private bool _dateTimeFontConsistencySubscribed;
    /// <summary>
    /// True during Refresh(handler), so the forced value re-assignments there do not raise
    /// FontAutoChangeRequested.
    /// </summary>
    private bool _suppressDateTimeFontConsistencyNotification;

    internal static DefaultSettings InitialValue => s_initialValue.Value;

    /// <summary>
    /// The format ids come from the values of OptionOperator's date and time maps, in a new array
    /// on each read.
    /// </summary>
    internal static int[] AllDateFormatIds => OptionOperator.DateTypes.Values.ToArray();

    internal static int[] AllTimeFormatIds => OptionOperator.TimeTypes.Values.ToArray();

    // Default font is chosen per display culture. Keys cover 2- and 3-character
    // language codes and the script-based Chinese codes; lookup also falls back
    // to the parent culture via OptionOperator.FindCulture, then to English.
    private static string[] AllFonts = [];

    /// <summary>
    /// GetDefaultFontName returns only the first name of each array. FontNameOption.UpdateOptions
    /// checks every name to recognise a per-language default that is not installed.
    /// </summary>
    private static readonly Dictionary<string, string[]> DefaultFontNamesByLanguage = new()
    {
        ["en-US"] = ["Helsinki"],
        ["en-GB"] = ["Helsinki"],
        ["it"] = ["Helsinki"],
        ["sv"] = ["Helsinki"],
        ["es"] = ["Helsinki"],
        ["cs"] = ["Arial"],
        ["da"] = ["Helsinki"],
        ["nl"] = ["Helsinki"],
        ["de"] = ["Helsinki"],
        ["no"] = ["Helsinki"],
        ["hu"] = ["Arial"],
        ["fi"] = ["Helsinki"],
        ["fr"] = ["Helsinki"],
        ["pl"] = ["Arial"],
        ["pt"] = ["Helsinki"],
        ["pt-BR"] = ["Helsinki"],
        ["ar"] = ["Helsinki"],
        ["th"] = ["Tahoma"],
        ["vi"] = ["Arial"],
        ["ru"] = ["Arial"],
        ["ko"] = ["굴림", "Gulim"],
        ["zh-Hans"] = ["宋体", "SimSun"],
        ["zh-Hant"] = ["新細明體", "PMingLiU"],
        ["ja"] = ["美杉ゴシックM"],
        ["tr"] = ["Arial"],
        ["he"] = ["Helsinki"],
    };

    /// <summary>
    /// The culture comes from the argument, then from Resource.Culture. An unknown name throws
    /// CultureNotFoundException, which is caught and treated as no culture. Any culture that
    /// FindCulture does not match to a registered key, and the no-culture case, ends at the first
    /// en-US name. Example: "xx-invalid" fails to construct, so the en-US entry is used.
    /// </summary>
    private static string GetDefaultFontName(CultureInfo? culture = null)
    {
        var cultureName = culture?.Name ?? Resource.Culture?.Name;
        if (!string.IsNullOrEmpty(cultureName))
        {
            CultureInfo? uiCulture;
            try
            {
                uiCulture = new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                uiCulture = null;
            }
            if (uiCulture is not null &&
                OptionOperator.FindCulture(DefaultFontNamesByLanguage.Keys, uiCulture) is { } registeredName &&
                DefaultFontNamesByLanguage.TryGetValue(registeredName, out var fontNames))
            {
                return fontNames[0];
            }
        }

        return DefaultFontNamesByLanguage["en-US"][0];
    }

    /// <summary>Returns a multi-byte font name for date/time replacement defaults (current system language preferred).</summary>
    private static string GetMultiByteDefaultFontName()
    {
        // Picks the multi-byte font used when a date/time font must be replaced, trying in turn:
        // the language default if an installed match exists and is multi-byte; the first
        // multi-byte font in AllFonts; the first installed font; and, when AllFonts is empty, the
        // default name itself.
        string preferred = GetDefaultFontName();
        string? matchedPreferred = GetAvailableDefaultFontName(preferred, AllFonts);
        if (matchedPreferred is not null && FontUtil.IsMultiByteFont(matchedPreferred))
        {
            return matchedPreferred;
        }

        return AllFonts.FirstOrDefault(FontUtil.IsMultiByteFont) ?? AllFonts.FirstOrDefault() ?? preferred;
    }

    /// <summary>
    /// These shape option lists are shared by every instance. They stay empty until
    /// Refresh(handler) fills them, and items created before that get empty Options until Refresh
    /// assigns new ones.
    /// </summary>
    private static PenWidthDisplayObject[] LineWeights = [];
    private static LineStyleDisplayObject<PenStyle>[] LineStyles = [];
    private static LineStyleDisplayObject<EdgeStyle>[] StartEdgeStyles = [];
    private static LineStyleDisplayObject<EdgeStyle>[] EndEdgeStyles = [];
    private static FillPatternDisplayObject[] FillPatterns = [];

    /// <summary>
    /// Loads the font list and the shape lists from the handler's Lbx, pushes them into this
    /// instance's items, then hooks font-style probing and refreshes each group. It returns without
    /// any change when the handler or its Lbx is null. The lists are static, so every instance
    /// reads the new data, but only this instance's items receive new Options.
    /// </summary>
    internal void Refresh(ILbxObjectHandler handler)
    {
        if (handler?.Lbx is not { } lbx)
        {
            return;
        }
        _lbx = lbx;

        AllFonts = lbx.GetFontList(false);
        using var drawingProperty = new DrawingProperty();
        drawingProperty.SubscribeSelectedObjectChanged(handler);
        LineWeights = [.. drawingProperty.WeightList];
        LineStyles = [.. drawingProperty.LineStyleList];
        StartEdgeStyles = [.. drawingProperty.StartEdgeStyleList];
        EndEdgeStyles = [.. drawingProperty.EndEdgeStyleList];
        FillPatterns = [.. drawingProperty.FillPatternList];

        // Items are matched by runtime type. Edge style items pick the start or end list by key,
        // and item types not listed here keep their current Options.
        foreach (var settingItem in AllSettingItems)
        {
            switch (settingItem)
            {
                case FontNameOption fontNameItem:
                    // For FontName item, we need to update the Options with the latest font list.
                    // UpdateOptions also sets fontNameItem.Options, so do not assign Options separately here.
                    fontNameItem.UpdateOptions(AllFonts);
                    break;
                case LineWeightOption lineWeightItem:
                    lineWeightItem.Options = [.. LineWeights];
                    break;
                case LineStyleOption lineStyleItem:
                    lineStyleItem.Options = [.. LineStyles];
                    break;
                case EdgeStyleOption edgeStyleItem:
                    if (edgeStyleItem.Key == nameof(ItemType.StartEdgeStyle))
                    {
                        edgeStyleItem.Options = [.. StartEdgeStyles];
                    }
                    else if (edgeStyleItem.Key == nameof(ItemType.EndEdgeStyle))
                    {
                        edgeStyleItem.Options = [.. EndEdgeStyles];
                    }
                    break;
                case FillPatternOption fillPatternItem:
                    fillPatternItem.Options = [.. FillPatterns];
                    break;
            }
        }

        // Suppress the date/time font consistency notification while subscribing and refreshing.
        _suppressDateTimeFontConsistencyNotification = true;
        try
        {
            // The lambda reads handler.Lbx each time it is called, not once here. Each
            // subscription assigns the font name to itself, which runs the probe at once and sets
            // the Bold and Italic IsEnabled flags.
            AllSettings.ToList().ForEach(setting => setting.SubscribeFontNameChangedForFontStyles(fontName =>
            {
                // Compute the actual font-style changeability for the selected font name.
                return GetFontStyleState(handler.Lbx, fontName);
            }));
            // Only groups that override Refresh do anything here; for the date/time group this
            // rebuilds the format choices.
            AllSettings.ToList().ForEach(s => s.Refresh());
        }
        finally
        {
            _suppressDateTimeFontConsistencyNotification = false;
        }
    }

    /// <summary>
    /// Computes the bold/italic changeable state of <paramref name="fontName"/> by probing a temporary text object.</summary>
    internal static FontStyleState GetFontStyleState(ILbx? lbx, string? fontName)
    {
        // A null Lbx or an empty name gives a permissive state: both styles changeable, neither
        // set. The probe object is added to the Lbx and removed on every path, including when
        // AddNewObject returns something that is not a text object.
        if (lbx is null || string.IsNullOrEmpty(fontName))
        {
            return new FontStyleState(true, false, true, false);
        }
        IPtObj? dummyObj = lbx.AddNewObject(ObjectType.Text, Rectangle.Empty);
        if (dummyObj is not ITextObj textObj)
        {
            if (dummyObj is not null)
            {
                lbx.Remove(dummyObj);
            }
            return new FontStyleState(true, false, true, false);
        }
        try
        {
            // Probe changeable state for the current style (regardless of Bold/Italic value):
            // toggle flip Bold against current Italic; if Bold flip is ineffective, it is not changeable.
            textObj.SetFontName(fontName);
            // Each pass flips one style, keeps the other, and checks whether the object reports
            // the new value. Example: a font that stays non-bold after SetFontStyle(true, false)
            // gives IsBoldChangeable false. The returned IsBold and IsItalic are the values read
            // after the second reset, and the font handler forces them onto disabled checkboxes.
            var origin = textObj.GetFontProperty();
            bool beforeBold = origin.Bold;
            bool beforeItalic = origin.Italic;
            textObj.SetFontStyle(!beforeBold, beforeItalic);
            bool boldChangeable = textObj.GetFontProperty().Bold != beforeBold;
            // Reset, then flip Italic against current Bold.
            textObj.SetFontName(fontName);
            origin = textObj.GetFontProperty();
            beforeBold = origin.Bold;
            beforeItalic = origin.Italic;
            textObj.SetFontStyle(beforeBold, !beforeItalic);
            bool italicChangeable = textObj.GetFontProperty().Italic != beforeItalic;
            return new FontStyleState(boldChangeable, beforeBold, italicChangeable, beforeItalic);
        }
        finally
        {
            // Always clean up the temporary text object
            lbx.Remove(dummyObj);
        }
    }

    /// <summary>
    /// Builds defaults for the culture, then lays src over them. For each group of the same runtime
    /// type, every item whose key exists here and whose value is non-null replaces the default.
    /// Keys found only in src are dropped, keys missing from src keep their defaults, and a null
    /// src gives plain defaults. Values are copied through the untyped Value, so a JsonElement
    /// carries over as is and is read by the typed getters.
    /// </summary>
    internal static DefaultSettings Create(DefaultSettings? src, CultureInfo? culture)
    {
        var dest = new DefaultSettings();

        dest.AllSettings.ToList().ForEach(s => s.InitializeAsDefault(false, culture));

        if (src is not null)
        {
            foreach (var setting in src.AllSettings)
            {
                var ds = dest.AllSettings.FirstOrDefault(s => s.GetType() == setting.GetType());
                foreach (var item in setting.Items)
                {
                    var targetDsItem = ds!.Items.FirstOrDefault(i => i.Key == item.Key);
                    if (targetDsItem != null && item.Value != null)
                    {
                        // Skips equal values, since every assignment would otherwise raise
                        // PropertyChanged and run the handlers.
                        if (!item.Value.Equals(targetDsItem?.Value))
                        {
                            targetDsItem.Value = item.Value;
                        }
                    }
                }
            }
        }
        return dest;
    }

    /// <summary>
    /// Attaches only once; a second call is ignored until Unsubscribe runs. Watching the groups'
    /// Items property lets the item handlers follow a rebuilt collection.
    /// </summary>
    internal void SubscribeDateTimeFontConsistency()
    {
        if (_dateTimeFontConsistencySubscribed)
        {
            return;
        }
        WireDateTimeFontItems();
        DateTimeObject.PropertyChanged += OnDateTimeSettingItemsChanged;
        DateTimeTextObject.PropertyChanged += OnDateTimeSettingItemsChanged;
        _dateTimeFontConsistencySubscribed = true;
    }

    /// <summary>
    /// Detaches everything that Subscribe and WireDateTimeFontItems attached, and clears the
    /// remembered fonts, so a later Subscribe starts without a revert target.
    /// </summary>
    internal void UnsubscribeDateTimeFontConsistency()
    {
        if (!_dateTimeFontConsistencySubscribed)
        {
            return;
        }
        DateTimeObject.PropertyChanged -= OnDateTimeSettingItemsChanged;
        DateTimeTextObject.PropertyChanged -= OnDateTimeSettingItemsChanged;
        if (_watchedDateTimeFormatItem is not null)
        {
            _watchedDateTimeFormatItem.PropertyChanged -= OnDateTimeFormatOrFontValueChanged;
        }
        if (_watchedDateTimeFontItem is not null)
        {
            _watchedDateTimeFontItem.PropertyChanged -= OnDateTimeFormatOrFontValueChanged;
        }
        _watchedDateTimeFormatItem = null;
        _watchedDateTimeFontItem = null;
        _watchedHalfWidthDigitsItem = null;
        _lastDateTimeFontValue = null;
        _dateTimeFontRevertTarget = null;
        _dateTimeFontConsistencySubscribed = false;
    }

    /// <summary>
    /// Only a replaced Items collection matters here. InitializeAsDefault replaces it, and after
    /// that the watched items are no longer part of the settings.
    /// </summary>
    private void OnDateTimeSettingItemsChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DefaultSettingBase.Items))
        {
            WireDateTimeFontItems();
        }
    }

    /// <summary>
    /// Detaches from the previous items before picking the current ones, so no handler stays on a
    /// dropped item and none is attached twice. The font baseline resets to the current font and
    /// the revert target is cleared. Then the half-width digits state is worked out again for the
    /// new items.
    /// </summary>
    private void WireDateTimeFontItems()
    {
        if (_watchedDateTimeFormatItem is not null)
        {
            _watchedDateTimeFormatItem.PropertyChanged -= OnDateTimeFormatOrFontValueChanged;
        }
        if (_watchedDateTimeFontItem is not null)
        {
            _watchedDateTimeFontItem.PropertyChanged -= OnDateTimeFormatOrFontValueChanged;
        }

        _watchedDateTimeFormatItem =
            DateTimeObject.Items.FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeFormat)) as DateTimeFormatOption;
        _watchedDateTimeFontItem =
            DateTimeTextObject.Items.FirstOrDefault(i => i.Key == nameof(ItemType.FontName)) as StringOption;
        _watchedHalfWidthDigitsItem =
            DateTimeObject.Items.FirstOrDefault(i => i.Key == nameof(ItemType.HalfWidthDigits)) as BoolOption;

        if (_watchedDateTimeFormatItem is not null)
        {
            _watchedDateTimeFormatItem.PropertyChanged += OnDateTimeFormatOrFontValueChanged;
        }
        if (_watchedDateTimeFontItem is not null)
        {
            _watchedDateTimeFontItem.PropertyChanged += OnDateTimeFormatOrFontValueChanged;
        }
        _lastDateTimeFontValue = _watchedDateTimeFontItem?.Value;
        _dateTimeFontRevertTarget = null;
        RefreshHalfWidthDigitsEnabled();
    }

    /// <summary>
    /// Reacts to a new value or a new choice list. When the font itself changed, the font it
    /// replaced becomes the revert target if that font was multi-byte. Example: the font goes from
    /// multi-byte M to single-byte S, so the target is M, and if S would be swapped for the current
    /// format, the auto-change restores M. A format change clears the target.
    /// </summary>
    private void OnDateTimeFormatOrFontValueChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(DefaultSettingItem.Value) && e.PropertyName != nameof(DateTimeFormatOption.Choices))
        {
            return;
        }
        if (sender == (object?)_watchedDateTimeFontItem)
        {
            _dateTimeFontRevertTarget = FontUtil.IsMultiByteFont(_lastDateTimeFontValue) ? _lastDateTimeFontValue : null;
            _lastDateTimeFontValue = _watchedDateTimeFontItem!.Value;
        }
        else
        {
            _dateTimeFontRevertTarget = null;
        }
        // During ApplyDateTimeFontAutoChange this handler still updates the baseline above, but
        // EnsureDateTimeFontConsistency returns early.
        EnsureDateTimeFontConsistency();
        RefreshHalfWidthDigitsEnabled();
    }

    /// <summary>
    /// Decides whether the half-width digits checkbox can be used and what it shows while greyed.
    /// The cases run in order. No font: disabled, showing the stored value. A single-byte font:
    /// disabled, shown checked. A known format text without any digit: disabled, shown unchecked.
    /// Otherwise: enabled.
    /// </summary>
    private void RefreshHalfWidthDigitsEnabled()
    {
        if (_watchedHalfWidthDigitsItem is null || _watchedDateTimeFormatItem is null || _watchedDateTimeFontItem is null)
        {
            return;
        }
        if (string.IsNullOrEmpty(_watchedDateTimeFontItem.Value))
        {
            _watchedHalfWidthDigitsItem.IsEnabled = false;
            _watchedHalfWidthDigitsItem.GrayOutValue = null;
            return;
        }
        if (!FontUtil.IsMultiByteFont(_watchedDateTimeFontItem.Value))
        {
            _watchedHalfWidthDigitsItem.IsEnabled = false;
            _watchedHalfWidthDigitsItem.GrayOutValue = true;
            return;
        }
        var formatId = _watchedDateTimeFormatItem.Value;
        // For an id not found in Choices the default KeyValuePair has a null Value, so the digit
        // check below is skipped and the item stays enabled.
        var formatText = _watchedDateTimeFormatItem.Choices.FirstOrDefault(c => c.Key == formatId).Value;
        if (!string.IsNullOrEmpty(formatText) && !formatText.Any(char.IsDigit))
        {
            _watchedHalfWidthDigitsItem.IsEnabled = false;
            _watchedHalfWidthDigitsItem.GrayOutValue = false;
            return;
        }
        _watchedHalfWidthDigitsItem.IsEnabled = true;
        _watchedHalfWidthDigitsItem.GrayOutValue = null;
    }

    /// <summary>
    /// Only raises the event and changes nothing itself. It returns quietly while Refresh(handler)
    /// runs, while an auto-change is being written, or before any items are wired. Only
    /// ApplyDateTimeFontAutoChange writes the font.
    /// </summary>
    internal void EnsureDateTimeFontConsistency()
    {
        if (_suppressDateTimeFontConsistencyNotification || _adjustingDateTimeFont ||
            _watchedDateTimeFormatItem is null || _watchedDateTimeFontItem is null)
        {
            return;
        }
        if (!NeedsDateTimeFontAutoChange())
        {
            return;
        }
        FontAutoChangeRequested?.Invoke();
    }

    /// <summary>
    /// Returns false when the type item is missing or no format is selected. Otherwise it converts
    /// the type to a DateTimeMode and probes with the current font; a null font then makes
    /// IsDateTimeFontReplaced return false.
    /// </summary>
    private bool NeedsDateTimeFontAutoChange()
    {
        if (DateTimeObject.Items.FirstOrDefault(i => i.Key == nameof(ItemType.DateTimeType)) is not EnumOption<DateTimeType> dateTimeTypeOption ||
            _watchedDateTimeFormatItem!.Value is not { } format)
        {
            return false;
        }
        return IsDateTimeFontReplaced(
            _lbx,
            DateTimeTypeEnumUtil.ToPtDateTimeMode(dateTimeTypeOption.EnumValue),
            format,
            _watchedDateTimeFontItem!.Value);
    }

    /// <summary>
    /// Answers whether the Lbx keeps fontName for this mode and format. A temporary date/time
    /// object takes the mode and format first, then the font. A different name read back, ignoring
    /// case, means the font was replaced. Example: setting "X" and reading "x" gives false; reading
    /// "Y" gives true. The object is removed on every path.
    /// </summary>
    internal static bool IsDateTimeFontReplaced(ILbx? lbx, DateTimeMode mode, int format, string? fontName)
    {
        if (lbx is null || string.IsNullOrEmpty(fontName))
        {
            return false;
        }
        IPtObj? dummyObj = lbx.AddNewObject(ObjectType.DateTime, Rectangle.Empty);
        if (dummyObj is not IDateTimeObj dateTimeObj)
        {
            if (dummyObj is not null)
            {
                lbx.Remove(dummyObj);
            }
            return false;
        }
        try
        {
            // Starts from the object's own property, or a new one when it returns null, so the
            // remaining fields keep that object's values.
            var dateTimeProperty = dateTimeObj.GetDateTimeProperty() ?? new LibLbx.DateTimeProperty();
            dateTimeProperty.Mode = mode;
            dateTimeProperty.Format = format;
            dateTimeObj.SetDateTimeProperty(dateTimeProperty);
            dateTimeObj.SetFontName(fontName);
            return !string.Equals(fontName, dateTimeObj.GetFontProperty()?.FontName, StringComparison.OrdinalIgnoreCase);
        }
        finally
        {
            // Always clean up the temporary date/time object
            lbx.Remove(dummyObj);
        }
    }

    /// <summary>
    /// Writes the replacement when the current combination still needs one: the revert target if
    /// there is one, else the multi-byte default. Returns false when nothing is watched, no change
    /// is needed, or the replacement is empty or equal to the current font, so the same value is
    /// never written again.
    /// </summary>
    internal bool ApplyDateTimeFontAutoChange()
    {
        if (_watchedDateTimeFormatItem is null || _watchedDateTimeFontItem is null || !NeedsDateTimeFontAutoChange())
        {
            return false;
        }
        var newFontName = _dateTimeFontRevertTarget ?? GetMultiByteDefaultFontName();
        if (string.IsNullOrEmpty(newFontName) || newFontName == _watchedDateTimeFontItem.Value)
        {
            return false;
        }
        _adjustingDateTimeFont = true;
        try
        {
            _watchedDateTimeFontItem.Value = newFontName;
        }
        finally
        {
            _adjustingDateTimeFont = false;
        }
        return true;
    }

    /// <summary>
    /// Refreshes the date/time type first, so an invalid format is swapped for a valid one before
    /// the need for a font change is checked.
    /// </summary>
    internal bool RefreshAndFixDateTimeFontInconsistency()
    {
        DateTimeObject.Refresh();
        return ApplyDateTimeFontAutoChange();
    }

    public DefaultSettings()
    {
    }

    private DefaultSettingBase[] AllSettings => [TextObject, DateTimeObject, DateTimeTextObject, ShapeObject];
    /// <summary>
    /// Flattens the Items of all groups as they are at call time, so it has to be read after
    /// InitializeAsDefault to see the current items.
    /// </summary>
    private DefaultSettingItem[] AllSettingItems => 
        AllSettings
            .SelectMany(s => s.Items)
            .ToArray();

    #region InlineClass

    /// <summary>
    /// Base of the four groups. It holds the observable Items built from ItemTypes, the culture
    /// used for font defaults, and the one font-name handler that keeps Bold and Italic in step
    /// with the chosen font.
    /// </summary>
    public abstract class DefaultSettingBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler? PropertyChanged;
        private ObservableCollection<DefaultSettingItem> _items = [];
        /// <summary>
        /// Placeholder until a caller supplies a probe: every style counts as changeable, so no
        /// value is forced.
        /// </summary>
        private Func<string, FontStyleState> _getFontStyleState = (_) => new FontStyleState(true, true, true, true);
        /// <summary>
        /// Kept so the handler can be detached when the font item or the probe function changes.
        /// </summary>
        private PropertyChangedEventHandler? _fontNameChangedHandler;
        /// <summary>
        /// Remembered so rebuilds and GetInitialSetting reuse the culture of the last call that
        /// passed one.
        /// </summary>
        private CultureInfo? _culture;
        public ObservableCollection<DefaultSettingItem> Items
        {
            get => _items;
            // Raising Items lets DefaultSettings move its date/time watchers to the new
            // collection.
            set
            {
                _items = value;
                PropertyChanged?.Invoke(this, new(nameof(Items)));
            }
        }
        internal abstract ItemType[] ItemTypes { get; }
        internal abstract DisplayNameFamily Family { get; }
        /// <summary>
        /// Rebuilds Items from scratch, one item per ItemType, after detaching the font handler.
        /// The old items and every handler on them are dropped. The font default comes from the
        /// culture and the option lists from the static fields, so the result depends on whether
        /// Refresh(handler) has run. byCommand is not read in this body.
        /// </summary>
        internal virtual void InitializeAsDefault(bool byCommand = true, CultureInfo? culture = null)
        {
            // A null culture keeps the earlier one instead of clearing it.
            _culture = culture ?? _culture;
            ClearPropertyChangedHandlers();
            var items = new ObservableCollection<DefaultSettingItem>();
            ItemTypes.ToList().ForEach(itemType =>
            {
                // CharacterSpacing spans -100 to 300 and LineSpacing -100 to 100, both starting at
                // 0. Font size starts at "24" with choices from PtFontObjectProperty. The blank
                // horizontal alignment label fills a row that SelectableOptions hides while the
                // later labels keep their positions. An ItemType without a case throws
                // ArgumentException.
                DefaultSettingItem item = itemType switch
                {
                    ItemType.FontName => new FontNameOption(itemType, GetDefaultFontName(_culture), AllFonts),
                    ItemType.FontSize => new FontSizeOption(itemType, "24", new PtFontObjectProperty(null).FontSizeList.Select(i => i.ToString()).ToArray()),
                    ItemType.Bold => new BoolOption(itemType, false),
                    ItemType.Italic => new BoolOption(itemType, false),
                    ItemType.Underline => new EnumOption<PtFontObjectProperty.UnderLineStyle>(itemType, PtFontObjectProperty.UnderLineStyle.None, [Resource.ELblObjPnlTxtNone, Resource.ELblObjPnlTxtSingle, Resource.ELblObjPnlTxtDouble]),
                    ItemType.Strikethrough => new EnumOption<PtFontObjectProperty.StrikeThroughLineStyle>(itemType, PtFontObjectProperty.StrikeThroughLineStyle.None, [Resource.ELblObjPnlTxtNone, Resource.ELblObjPnlTxtSingle, Resource.ELblObjPnlTxtDouble]),
                    ItemType.TextDecoration => new EnumOption<PtFontObjectProperty.EffectStyle>(itemType, PtFontObjectProperty.EffectStyle.NoEffect, [Resource.ELblObjPnlTxtEfctNoEfcts, Resource.ELblObjPnlTxtEfctSdwLight, Resource.ELblObjPnlTxtEfctSdw, Resource.ELblObjPnlTxtEfctHor, Resource.ELblObjPnlTxtEfctOutline, Resource.ELblObjPnlTxtEfctSurround, Resource.ELblObjPnlTxtEfctFrame, Resource.ELblObjPnlTxtEfctInvTxtColors]),
                    ItemType.HorizontalAlignment => new EnumOption<PtTextObjectProperty.HorizontalAlignment>(itemType, PtTextObjectProperty.HorizontalAlignment.Left, [Resource.DlgOptUDTextAlignLeft, Resource.DlgOptUDTextAlignCenter, Resource.DlgOptUDTextAlignRight, string.Empty, Resource.DlgOptUDTextAlignJustify]),
                    ItemType.VerticalAlignment => new EnumOption<PtTextObjectProperty.VerticalAlignment>(itemType, PtTextObjectProperty.VerticalAlignment.Top, [Resource.DlgOptUDTextAlignTop, Resource.DlgOptUDTextAlignMiddle, Resource.DlgOptUDTextAlignBottom]),
                    ItemType.CharacterSpacing => new NumberInput(itemType, 0, -100, 300),
                    ItemType.LineSpacing => new NumberInput(itemType, 0, -100, 100),
                    ItemType.TextBoxType => new EnumOption<PtTextObjectProperty.TextBoxStyle>(itemType, PtTextObjectProperty.TextBoxStyle.FreeSize, [Resource.DlgOptUDTextBoxFreeSize, Resource.DlgOptUDTextBoxLongText, Resource.DlgOptUDTextBoxAutoLen, Resource.DlgOptUDTextBoxFixedFrame, Resource.DlgOptUDTextBoxFixedFrameWrap]),
                    ItemType.DateTimeType => new EnumOption<DateTimeType>(itemType, DateTimeType.Date, [Resource.DlgOptUDDTDate, Resource.DlgOptUDDTTime]),
                    ItemType.DateTimeFormat => new DateTimeFormatOption(itemType, null),
                    ItemType.HalfWidthDigits => new BoolOption(itemType, false),
                    ItemType.PrintDateTime => new BoolOption(itemType, false),
                    ItemType.FixedFrame => new BoolOption(itemType, true),
                    ItemType.KeepAspectRatio => new BoolOption(itemType, true),
                    ItemType.LineWeight => new LineWeightOption(itemType, 2, LineWeights),
                    ItemType.LineStyle => new LineStyleOption(itemType, PenStyle.Solid, LineStyles),
                    ItemType.StartEdgeStyle => new EdgeStyleOption(itemType, EdgeStyle.Square, StartEdgeStyles),
                    ItemType.EndEdgeStyle => new EdgeStyleOption(itemType, EdgeStyle.Square, EndEdgeStyles),
                    ItemType.FillPattern => new FillPatternOption(itemType, -1, FillPatterns),
                    _ => throw new ArgumentException($"未知の ItemType: {itemType}"),
                };
                // Each item is tagged with the group's family, so DisplayName gives a
                // group-specific label for the same key.
                item.DisplayNameFamily = Family;
                items.Add(item);
            });
            Items = items;
            SubscribeFontNameChangedForFontStyles();
        }

        /// <summary>
        /// 「既定値の設定」で変更された値があるか。
        /// </summary>
        internal virtual bool IsDeferentFromInitialValue
        {
            // Builds a fresh instance of the runtime type with the same culture and compares
            // values by key. Activator needs a public parameterless constructor on each subclass.
            get => IsDifferentFrom(GetInitialSetting());
        }

        /// <summary>
        /// Returns a default instance with this group's culture and no subscriptions; callers
        /// subscribe and refresh it first when the defaults depend on that.
        /// </summary>
        protected TSetting GetInitialSetting<TSetting>() where TSetting : DefaultSettingBase, new()
        {
            var initializeValue = new TSetting();
            initializeValue.InitializeAsDefault(false, _culture);
            return initializeValue;
        }

        private DefaultSettingBase GetInitialSetting()
        {
            var initializeValue = Activator.CreateInstance(GetType()) as DefaultSettingBase;
            initializeValue!.InitializeAsDefault(false, _culture);
            return initializeValue;
        }

        /// <summary>
        /// True if any item differs from the item with the same key in initial, and a key missing
        /// there compares against null. object.Equals compares boxed ints, bools and strings by
        /// value, but a JsonElement never equals a plain value.
        /// </summary>
        protected bool IsDifferentFrom(DefaultSettingBase initial) =>
            Items.Any(item =>
                !Equals(
                    item.Value,
                    initial.Items.FirstOrDefault(i => i.Key == item.Key)?.Value));

        internal virtual void Refresh()
        {
        }

        /// <summary>
        /// Copies values by key from items of any group and skips unknown keys. Each write goes
        /// through the untyped Value, so every target raises PropertyChanged and its handlers run.
        /// </summary>
        internal void Apply(DefaultSettingItem[] settingItems)
        {
            settingItems.ToList().ForEach(item =>
            {
                var targetItem = Items.FirstOrDefault(i => i.Key == item.Key);
                if (targetItem is not null)
                {
                    targetItem.Value = item.Value;
                }
            });
        }

        /// <summary>
        /// フォント名の変更に応じて Bold / Italic の変更可否を更新するよう購読する。
        /// </summary>
        /// <param name="isBoldChangeable">Bold の変更可否を判定する関数。</param>
        /// <param name="isItalicChangeable">
        /// Italic の変更可否を判定する関数。両方 null の場合は現在の <see cref="FontStyleState"/> を計算する関数を使う。
        /// </param>
        internal void SubscribeFontNameChangedForFontStyles(
            Func<string?, bool>? isBoldChangeable = null,
            Func<string?, bool>? isItalicChangeable = null)
        {
            // With no per-style functions, the stored probe is reused. When only one function is
            // given, the missing side counts as changeable, and a disabled style is forced to
            // true.
            if (isBoldChangeable is null && isItalicChangeable is null)
            {
                SubscribeFontNameChangedForFontStyles(_getFontStyleState);
                return;
            }
            // 項目ごとの判定関数を FontStyleState の計算へ変換する。
            SubscribeFontNameChangedForFontStyles(fontName =>
                new FontStyleState(
                    isBoldChangeable?.Invoke(fontName) ?? true,
                    true,
                    isItalicChangeable?.Invoke(fontName) ?? true,
                    true));
        }

        /// <summary>
        /// Stores the probe for later rebuilds and hooks it to the font item. Groups without a font
        /// item, or without both Bold and Italic, keep the probe but attach nothing. The previous
        /// handler is removed first, so repeated calls leave a single handler.
        /// </summary>
        internal void SubscribeFontNameChangedForFontStyles(
            Func<string?, FontStyleState> getFontStyleState)
        {
            _getFontStyleState = getFontStyleState;
            var fontNameOption = Items.FirstOrDefault(i => i.Key == nameof(ItemType.FontName));
            if (fontNameOption is not FontNameOption fontNameItem)
            {
                return;
            }
            var boldItem = Items.FirstOrDefault(i => i.Key == nameof(ItemType.Bold)) as BoolOption;
            var italicItem = Items.FirstOrDefault(i => i.Key == nameof(ItemType.Italic)) as BoolOption;
            if (boldItem is null && italicItem is null)
            {
                return;
            }
            if (_fontNameChangedHandler is not null)
            {
                fontNameItem.PropertyChanged -= _fontNameChangedHandler;
            }
            // A style that cannot change is disabled and set to the value the probe read. Example:
            // the probe reports bold as not changeable with IsBold true, so the Bold checkbox is
            // disabled and checked.
            _fontNameChangedHandler = (_, e) =>
            {
                if (e.PropertyName != nameof(EnumOption<>.Value))
                {
                    return;
                }
                // Recompute the font-style state once per font-name change and update both flags.
                var state = _getFontStyleState.Invoke(fontNameItem.Value);
                if (boldItem is not null)
                {
                    boldItem.IsEnabled = state.IsBoldChangeable;
                    if (!boldItem.IsEnabled)
                    {
                        boldItem.Value = state.IsBold;
                    }
                }
                if (italicItem is not null)
                {
                    italicItem.IsEnabled = state.IsItalicChangeable;
                    if (!italicItem.IsEnabled)
                    {
                        italicItem.Value = state.IsItalic;
                    }
                }
            };
            fontNameItem.PropertyChanged += _fontNameChangedHandler;
            // Force re-evaluation so IsEnabled reflects the current font-name state.
            fontNameItem.Value = fontNameItem.Value;
        }

        /// <summary>
        /// Detaches the font handler from the current font item. If no font item is found, the
        /// field keeps its handler, and the next subscription removes it from whichever font item
        /// it finds then.
        /// </summary>
        private void ClearPropertyChangedHandlers()
        {
            if (_fontNameChangedHandler is not null)
            {
                if (Items.FirstOrDefault(i => i.Key == nameof(ItemType.FontName)) is FontNameOption fontOption)
                {
                    fontOption.PropertyChanged -= _fontNameChangedHandler;
                    _fontNameChangedHandler = null;
                }
            }
        }
    }

    /// <summary>
    /// Base of all setting values: a string key, the ItemType name, and an untyped Value.
    /// Subclasses hide Value with typed versions that also read a JsonElement, so a value that
    /// deserialisation left in that form still reads correctly.
    /// </summary>
    [JsonConverter(typeof(DefaultSettingItemConverter))]
    public abstract class DefaultSettingItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public string Key { get; set; }
        private object? _value;
        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged. Several methods
        /// assign a value to itself to trigger handlers and rely on this.
        /// </summary>
        public object? Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
        /// <summary>
        /// Worked out on each read, so the label follows the current resource culture.
        /// </summary>
        [JsonIgnore]
        public string DisplayName => ResolveDisplayName(DisplayNameFamily, Key);
        [JsonIgnore]
        public DisplayNameFamily DisplayNameFamily { get; set; }

        public DefaultSettingItem()
        {
        }

        /// <summary>
        /// Key is the enum member name, so ItemType.FontSize gives "FontSize", matching the nameof
        /// lookups used throughout the settings.
        /// </summary>
        protected DefaultSettingItem(Enum key, object? value)
        {
            Key = key.ToString();
            Value = value;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Maps each family and key pair to its label; any unknown pair falls back to the raw key.
        /// </summary>
        private static string ResolveDisplayName(DisplayNameFamily family, string key) =>
            (family, key) switch
            {
                (DisplayNameFamily.Text, nameof(ItemType.FontName)) => Resource.DlgOptUDTextFont,
                (DisplayNameFamily.Text, nameof(ItemType.FontSize)) => Resource.DlgOptUDTextFontSize,
                (DisplayNameFamily.Text, nameof(ItemType.Bold)) => Resource.DlgOptUDTextBold,
                (DisplayNameFamily.Text, nameof(ItemType.Italic)) => Resource.DlgOptUDTextItalic,
                (DisplayNameFamily.Text, nameof(ItemType.Underline)) => Resource.DlgOptUDTextUnderline,
                (DisplayNameFamily.Text, nameof(ItemType.Strikethrough)) => Resource.DlgOptUDTextStrike,
                (DisplayNameFamily.Text, nameof(ItemType.TextDecoration)) => Resource.DlgOptUDTextDecoration,
                (DisplayNameFamily.Text, nameof(ItemType.HorizontalAlignment)) => Resource.DlgOptUDTextHAlign,
                (DisplayNameFamily.Text, nameof(ItemType.VerticalAlignment)) => Resource.DlgOptUDTextVAlign,
                (DisplayNameFamily.Text, nameof(ItemType.CharacterSpacing)) => Resource.DlgOptUDTextCharSpacing,
                (DisplayNameFamily.Text, nameof(ItemType.LineSpacing)) => Resource.DlgOptUDTextLineSpacing,
                (DisplayNameFamily.Text, nameof(ItemType.TextBoxType)) => Resource.DlgOptUDTextTextBox,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.FontName)) => Resource.DlgOptUDDTTextFont,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.FontSize)) => Resource.DlgOptUDDTTextFontSize,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.Bold)) => Resource.DlgOptUDDTTextBold,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.Italic)) => Resource.DlgOptUDDTTextItalic,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.TextDecoration)) => Resource.DlgOptUDDTTextDecoration,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.HorizontalAlignment)) => Resource.DlgOptUDDTTextHAlign,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.VerticalAlignment)) => Resource.DlgOptUDDTTextVAlign,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.CharacterSpacing)) => Resource.DlgOptUDDTTextCharSpacing,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.FixedFrame)) => Resource.DlgOptUDDTTextFixFrame,
                (DisplayNameFamily.DateTimeText, nameof(ItemType.KeepAspectRatio)) => Resource.DlgOptUDDTTextKeepAspect,
                (DisplayNameFamily.DateTime, nameof(ItemType.DateTimeType)) => Resource.DlgOptUDDTCategory,
                (DisplayNameFamily.DateTime, nameof(ItemType.DateTimeFormat)) => Resource.DlgOptUDDTFormat,
                (DisplayNameFamily.DateTime, nameof(ItemType.HalfWidthDigits)) => Resource.DlgOptUDDTUseHalfWidthNum,
                (DisplayNameFamily.DateTime, nameof(ItemType.PrintDateTime)) => Resource.DlgOptUDDTWhenPrinted,
                (DisplayNameFamily.Shape, nameof(ItemType.LineWeight)) => Resource.DlgOptUDShapeLineWidth,
                (DisplayNameFamily.Shape, nameof(ItemType.LineStyle)) => Resource.DlgOptUDShapeLineType,
                (DisplayNameFamily.Shape, nameof(ItemType.StartEdgeStyle)) => Resource.DlgOptUDShapeStartCap,
                (DisplayNameFamily.Shape, nameof(ItemType.EndEdgeStyle)) => Resource.DlgOptUDShapeEndCap,
                (DisplayNameFamily.Shape, nameof(ItemType.FillPattern)) => Resource.DlgOptUDShapeFillPattern,
                _ => key
            };
    }

    /// <summary>
    /// A string value with a list of choices.
    /// </summary>
    public class StringOption : DefaultSettingItem
    {
        [JsonIgnore]
        public List<string> Options
        {
            get => _options;
            set { _options = value; RaisePropertyChanged(nameof(Options)); }
        }

        private List<string> _options = [];

        public StringOption() : base()
        {
        }

        public StringOption(Enum key, string value, string[]? options = null) : base(key, value)
        {
            Options = options?.ToList();
        }

        // To make it compatible with Json serialization, It does not have to be internal
        new public string? Value
        {
            // Returns the string, or the text of a string JsonElement; anything else, numbers
            // included, reads as null.
            get => base.Value is string s ? s : ((base.Value is JsonElement je && je.ValueKind == JsonValueKind.String) ? je.GetString() : null);
            set => base.Value = value;
        }
    }

    public class FontSizeOption : StringOption
    {
        public FontSizeOption() : base()
        {
        }

        public FontSizeOption(Enum key, string value, string[]? options = null) : base(key, value, options)
        {
        }


        /// <summary>
        /// Parses with the current culture, clamps to PtFontObjectProperty's limits and stores the
        /// value rounded to one decimal as text. Example: "12.34" becomes "12.3", and a value above
        /// the maximum becomes the maximum. Unparsable text keeps the old value. Either way Value
        /// is notified twice, once by the store and once explicitly.
        /// </summary>
        new public string? Value
        {
            get => base.Value;
            set
            {
                if (double.TryParse(value, out var fltValue))
                {
                    if (fltValue >= PtFontObjectProperty.MaxFontSize)
                    {
                        fltValue = PtFontObjectProperty.MaxFontSize;
                    }
                    else if (fltValue <= PtFontObjectProperty.MinFontSize)
                    {
                        fltValue = PtFontObjectProperty.MinFontSize;
                    }
                    base.Value = ($"{Math.Round(fltValue, 1)}");
                }
                else
                {
                    base.Value = base.Value;
                }
                RaisePropertyChanged(nameof(Value));
            }
        }
    }

    /// <summary>
    /// A font name whose Options is the installed font list.
    /// </summary>
    public class FontNameOption : StringOption
    {
        public FontNameOption() : base()
        {
        }

        /// <summary>
        /// The base gets no options, so the list arrives only through UpdateOptions, which may also
        /// adjust Value.
        /// </summary>
        public FontNameOption(Enum key, string value, string[]? options = null) : base(key, value, null)
        {
            UpdateOptions(options);
        }

        /// <summary>
        /// Replaces Options and adjusts a value that is not in it. An empty list or a listed value
        /// leaves Value alone. Otherwise an installed match of a default name is used; failing
        /// that, a per-language default name falls back to the first installed font, and any other
        /// missing name is kept.
        /// </summary>
        internal void UpdateOptions(string[]? options)
        {
            Options = options?.ToList() ?? [];
            if (!Options.Any() || Options.Contains(Value))
            {
                return;
            }

            // A "Default" font name can differ per PC, so fall back to an available
            // variant when it is missing instead of resetting immediately.
            if (GetAvailableDefaultFontName(Value!, Options) is { } matchedDefault)
            {
                Value = matchedDefault;
            }
            else if (DefaultFontNamesByLanguage.Values.Any(fontNames => fontNames.Contains(Value)))
            {
                // The value is one of the per-language default fonts and is not installed on this
                // PC; fall back to the first available font.
                Value = Options[0];
            }
        }
    }

    /// <summary>
    /// A format id chosen from Choices, a list of id and text pairs that the date/time type handler
    /// fills.
    /// </summary>
    public class DateTimeFormatOption : DefaultSettingItem
    {
        new public int? Value
        {
            // Reads a boxed int or a numeric JsonElement; anything else, null included, reads as
            // null.
            get => base.Value switch
            {
                int i => i,
                JsonElement je when je.ValueKind == JsonValueKind.Number => je.GetInt32(),
                _ => null,
            };
            set => base.Value = value;
        }

        [JsonIgnore]
        public string? DisplayValue { get; set; } = null;

        [JsonIgnore]
        public List<KeyValuePair<int, string>> Choices
        {
            get => _choices;
            // A null list is stored as empty. The notification lets the date/time font watcher
            // recheck the font and the half-width digits state.
            set
            {
                _choices = value ?? [];
                RaisePropertyChanged(nameof(Choices));
            }
        }

        private List<KeyValuePair<int, string>> _choices = [];

        public DateTimeFormatOption() : base()
        {
        }

        public DateTimeFormatOption(Enum key, int? value) : base(key, value)
        {
        }
    }

    /// <summary>
    /// Gives enum-backed items a non-generic Options and SelectedItem.
    /// </summary>
    public abstract class EnumOptionBase : DefaultSettingItem
    {
        [JsonIgnore]
        public abstract List<object> Options { get; set; }

        /// <summary>
        /// User-selectable options (empty string rows are excluded).
        /// </summary>
        [JsonIgnore]
        public virtual List<object> SelectableOptions =>
            Options?.Where(option => option is not string s || !string.IsNullOrEmpty(s)).ToList() ?? [];

        public abstract object? SelectedItem { get; set; }

        protected EnumOptionBase() : base()
        {
        }

        protected EnumOptionBase(Enum key, object? value) : base(key, value)
        {
        }
    }

    /// <summary>
    /// Stores the enum member name as a string in Value. EnumValue converts between name and
    /// member, and SelectedIndex maps the member to its position in declaration order.
    /// </summary>
    public class EnumOption<TEnum> : EnumOptionBase where TEnum : struct, Enum
    {
        [JsonIgnore]
        private List<object> _options = [];

        public override List<object> Options
        {
            get => _options;
            // Also raises SelectableOptions, because that list is derived from Options.
            set
            {
                _options = value ?? [];
                RaisePropertyChanged(nameof(Options));
                RaisePropertyChanged(nameof(SelectableOptions));
            }
        }

        new public string Value
        {
            // An unset or non-string value reads as the name of default(TEnum), so the getter
            // never returns null.
            get => base.Value is string s ? s : ((base.Value is JsonElement je && je.ValueKind == JsonValueKind.String) ? je.GetString() : default(TEnum).ToString()) ?? default(TEnum).ToString();
            set => base.Value = value;
        }

        [JsonIgnore]
        public virtual int SelectedIndex
        {
            // The index follows Enum.GetValues order, so Options has to list labels in that order.
            // A value not defined in the enum gives -1, and an out-of-range index sets
            // default(TEnum).
            get => EnumHelper.ToIndex(EnumValue);
            set => EnumValue = EnumHelper.ToEnum<TEnum>(value);
        }

        [JsonIgnore]
        public override object? SelectedItem
        {
            // SelectedIndex are assumed to be the indexes of Options
            get => Options is { } options && SelectedIndex is >= 0 && SelectedIndex < options.Count
                ? options[SelectedIndex]
                : null;
            // An object not in Options gives index -1 and so selects default(TEnum).
            set => EnumValue = EnumHelper.ToEnum<TEnum>(Options?.IndexOf(value) ?? -1);
        }

        [JsonIgnore]
        public TEnum EnumValue
        {
            // A name that does not parse as a TEnum member reads as default.
            get => Enum.TryParse(Value, out TEnum enumValue) ? enumValue : default;
            set => Value = value.ToString();
        }

        public EnumOption() : base()
        {
        }

        public EnumOption(Enum key, TEnum value, object[]? options) : base(key, value.ToString())
        {
            Options = options?.ToList();
        }
    }

    /// <summary>
    /// Line width as an int, selected from display objects matched by Width.
    /// </summary>
    public class LineWeightOption : NumberInput
    {
        [JsonIgnore]
        public List<PenWidthDisplayObject>? Options { get; set; }
        [JsonIgnore]
        public int SelectedIndex
        {
            // -1 when there is no list or no display object has the current width, as before
            // Refresh(handler) has filled the list.
            get => Options switch
            {
                null => -1,
                var list => list.FindIndex(o => o.Width == Value)
            };
            set
            {
                if (Options is not null && value >= 0 && value < Options.Count)
                {
                    Value = Options[value].Width;
                }
            }
        }

        public LineWeightOption() : base()
        {
        }

        public LineWeightOption(Enum itemKey, int value, PenWidthDisplayObject[]? options) : base(itemKey, value)
        {
            Options = options?.ToList();
        }
    }

    public partial class LineStyleOption : EnumOption<PenStyle>
    {
        /// <summary>
        /// Each read returns a new list over the typed store. The setter casts every element to
        /// LineStyleDisplayObject&lt;PenStyle&gt;, so a list holding other objects throws
        /// InvalidCastException; null is stored as empty.
        /// </summary>
        [JsonIgnore]
        public override List<object>? Options
        {
            get => _options?.Cast<object>().ToList();
            set { _options =  value?.Cast<LineStyleDisplayObject<PenStyle>>().ToList() ?? []; RaisePropertyChanged(nameof(Options)); }
        }

        [JsonIgnore]
        private List<LineStyleDisplayObject<PenStyle>> _options = [];
        [JsonIgnore]
        public override object? SelectedItem
        {
            get => Options is { } options && SelectedIndex is >= 0 && SelectedIndex < options.Count
                ? options[SelectedIndex]
                : null;
            // IndexOf searches the fresh list by element equality, and SelectedIndex then stores
            // that entry's Style.
            set => SelectedIndex = Options?.IndexOf(value) ?? -1;
        }
        [JsonIgnore]
        public override int SelectedIndex
        {
            // Matches by Style rather than by enum position, so the display list can be in any
            // order.
            get => _options switch
            {
                null => -1,
                var list => list.FindIndex(o => o.Style == EnumValue)
            };
            set
            {
                if (_options is not null && value >= 0 && value < _options.Count)
                {
                    EnumValue = _options[value].Style;
                }
            }
        }
        public LineStyleOption() : base()
        {

        }
    }

    public partial class EdgeStyleOption : EnumOption<EdgeStyle>
    {
        /// <summary>
        /// Same typed store as LineStyleOption: each read builds a new list, and the setter casts
        /// every element to the edge style display type.
        /// </summary>
        [JsonIgnore]
        public override List<object>? Options
        {
            get => _options?.Cast<object>().ToList();
            set { _options = value?.Cast<LineStyleDisplayObject<EdgeStyle>>().ToList() ?? []; RaisePropertyChanged(nameof(Options)); }
        }

        [JsonIgnore]
        private List<LineStyleDisplayObject<EdgeStyle>> _options = [];
        [JsonIgnore]
        public override object? SelectedItem
        {
            get => Options is { } options && SelectedIndex is >= 0 && SelectedIndex < options.Count
                ? options[SelectedIndex]
                : null;
            set => EnumValue = EnumHelper.ToEnum<EdgeStyle>(Options?.IndexOf(value) ?? -1);
        }
        [JsonIgnore]
        public override int SelectedIndex
        {
            // Matches by Style; returns -1 when no entry has the current cap.
            get => _options switch
            {
                null => -1,
                var list => list.FindIndex(o => o.Style == EnumValue)
            };
            set
            {
                if (_options is not null && value >= 0 && value < _options.Count)
                {
                    EnumValue = _options[value].Style;
                }
            }
        }
        public EdgeStyleOption() : base()
        {

        }

        /// <summary>
        /// Sets the value and also raises SelectedIndex and SelectedItem, which the EnumValue
        /// setter alone does not, so a bound selector shows the synced cap.
        /// </summary>
        internal void SetSynchronizedValue(EdgeStyle value)
        {
            EnumValue = value;
            RaisePropertyChanged(nameof(SelectedIndex));
            RaisePropertyChanged(nameof(SelectedItem));
        }
    }

    /// <summary>
    /// Fill pattern as an int PatternId picked from display objects.
    /// </summary>
    public class FillPatternOption : DefaultSettingItem
    {
        [JsonIgnore]
        public List<FillPatternDisplayObject>? Options
        {
            get => _options;
            set { _options = value; RaisePropertyChanged(nameof(Options)); }
        }

        [JsonIgnore]
        public FillPatternDisplayObject? SelectedItem
        {
            // Null when no entry has the current id, as with the -1 default whenever no entry uses
            // that id.
            get => Options is null || SelectedIndex < 0 || SelectedIndex >= Options.Count ? null : Options[SelectedIndex];
            set
            {
                // An object not in Options leaves Value unchanged.
                var index = Options?.IndexOf(value) ?? -1;
                if (index >= 0 && Options is { } opts && index < opts.Count)
                {
                    Value = opts[index].PatternId;
                }
            }
        }
        [JsonIgnore]
        public int SelectedIndex
        {
            get => _options switch
            {
                null => -1,
                var list => list.FindIndex(o => o.PatternId == Value)
            };
            set
            {
                if (_options is not null && value >= 0 && value < _options.Count)
                {
                    Value = _options[value].PatternId;
                }
            }
        }
        /// <summary>
        /// Values that cannot be read return 0.
        /// </summary>
        new public int Value
        {
            get => base.Value switch
            {
                int i => i,
                JsonElement je when je.ValueKind == JsonValueKind.Number => je.GetInt32(),
                _ => default,
            };
            set => base.Value = value;
        }

        private List<FillPatternDisplayObject> _options = [];

        public FillPatternOption() : base()
        {
        }

        public FillPatternOption(Enum itemKey, int value, FillPatternDisplayObject[]? options) : base(itemKey, value)
        {
            Options = options?.ToList();
        }
    }

    /// <summary>
    /// An integer with an allowed range. The Value setter stores any int; Minimum and Maximum are
    /// only carried for others to read.
    /// </summary>
    public class NumberInput : DefaultSettingItem
    {
        [JsonIgnore]
        public int Minimum { get; set; }
        [JsonIgnore]
        public int Maximum { get; set; }

        new public int Value
        {
            get => base.Value switch
            {
                int i => i,
                JsonElement je when je.ValueKind == JsonValueKind.Number => je.GetInt32(),
                _ => default,
            };
            set => base.Value = value;
        }

        public NumberInput() : base()
        {
        }

        /// <summary>
        /// Without explicit bounds, the range spans every int.
        /// </summary>
        public NumberInput(Enum key, int value, int minimum = int.MinValue, int maximum = int.MaxValue) : base(key, value)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
    }

    /// <summary>
    /// A checkbox value that can be disabled and can show a different value while disabled.
    /// </summary>
    public class BoolOption : DefaultSettingItem
    {
        new public bool Value
        {
            // A JsonElement reads true only when it is JSON true; anything else reads false.
            get => (base.Value is bool b) ? b : (base.Value is JsonElement je && je.ValueKind == JsonValueKind.True);
            set => base.Value = value;
        }
        [JsonIgnore]
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // No notification is raised when the value is unchanged.
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }
        private bool _isEnabled = true;
        /// <summary>
        /// When set, <see cref="CheckedValue"/> shows this value instead of <see cref="Value"/>. Null = use <see cref="Value"/>.
        /// </summary>
        [JsonIgnore]
        internal bool? GrayOutValue
        {
            get => _grayOutValue;
            set
            {
                if (_grayOutValue == value)
                {
                    return;
                }
                _grayOutValue = value;
                RaisePropertyChanged(nameof(CheckedValue));
            }
        }
        private bool? _grayOutValue;
        [JsonIgnore]
        public bool CheckedValue
        {
            // Shows GrayOutValue when one is set, else Value. Writing it always changes Value,
            // never the override.
            get => GrayOutValue ?? Value;
            set => Value = value;
        }
        public BoolOption() : base()
        {
            // Listens to its own Value notifications and raises CheckedValue again, so bindings to
            // CheckedValue update.
            PropertyChanged += OnValueChanged;
        }

        public BoolOption(Enum key, bool value) : base(key, value)
        {
            PropertyChanged += OnValueChanged;
        }

        private void OnValueChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Value))
            {
                RaisePropertyChanged(nameof(CheckedValue));
            }
        }
    }

    /// <summary>
    /// Maps enum values to and from their position in Enum.GetValues order.
    /// </summary>
    private static class EnumHelper
    {
        public static int ToIndex<TEnum>(TEnum value) where TEnum : struct, Enum => Array.IndexOf(Enum.GetValues<TEnum>(), value);
        public static TEnum ToEnum<TEnum>(int index) where TEnum : struct, Enum
        {
            var values = Enum.GetValues<TEnum>();
            // Any out-of-range index, -1 included, gives default(TEnum). Example: index 1 of a
            // three-member enum gives its second member.
            return index >= 0 && index < values.Length ? values[index] : default;
        }
    }

    /// <summary>
    /// The member names are the item keys. Key stores ToString() and lookups use nameof, so
    /// renaming a member changes its key, and values stored under the old name no longer match.
    /// </summary>
    public enum ItemType
    {
        // TextObjectDefaultSetting
        FontName,
        FontSize,
        Bold,
        Italic,
        Underline,
        Strikethrough,
        TextDecoration,
        HorizontalAlignment,
        VerticalAlignment,
        CharacterSpacing,
        LineSpacing,
        TextBoxType,

        // DateTimeObjectDateTimeDefaultSetting
        DateTimeType,
        DateTimeFormat,
        HalfWidthDigits,
        PrintDateTime,

        // ShapeObjectDefaultSetting
        LineWeight,
        LineStyle,
        StartEdgeStyle,
        EndEdgeStyle,
        FillPattern,

        // DateTimeObjectTextDefaultSetting
        FixedFrame,
        KeepAspectRatio
    }

    /// <summary>
    /// Family that resolves the display name from the shared Resx strings.
    /// Resolved lazily via <see cref="DefaultSettingItem.DisplayName"/> so that
    /// the string reacts to culture changes.
    /// </summary>
    public enum DisplayNameFamily
    {
        Text,
        DateTimeText,
        DateTime,
        Shape
    }
    #endregion InlineClass
}
