/*
 * Backs the properties panel for a selected text or date-time object by binding panel controls to
 * shared model objects that arrive as navigation parameters (font, text, colour, merge field,
 * input method, numbering, and the file operator). The constructor only sets up state that needs
 * no model: effect flags, the printer-change subscription, enum lists and the tax price command.
 * OnNavigatedTo must run before the model-backed properties exist; it builds two-way synchronized
 * reactive properties, adds them to _disposables, and hooks selection changes.
 * GetDifferenceFromDefault compares the panel's current values with the stored defaults.
 * SetAsDefault first gives a date-time partner panel a chance to handle the request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using LibLbx;
using Microsoft.Win32;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using LbxViewBase.Wpf.Models;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Services.Dialogs;
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Utils;
using Unit = System.Reactive.Unit;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// Most public properties stay null until OnNavigatedTo, so XAML bindings only see real values
    /// after the closing RaisePropertyChanged(null) there.
    /// </summary>
    public class TextPropertyViewModel : ObjectPropertyViewModel
    {
        public override string Header => Resource.ELblObjPnlTxtTxt;
        public override PtObjectType ObjectType => PtObjectType.Text;

        /// <summary>
        /// Set from the printer model both on navigation and whenever the printer-change event
        /// applies to this panel's handler.
        /// </summary>
        public ReactiveProperty<bool> IsCustomCommandSupported { get; }
        /// <summary>
        /// Replaced on navigation by the input method model's own collection, so changes made there
        /// show here directly.
        /// </summary>
        public ObservableCollectionExtended<ObjectInputMethodInfo> InputDataMethodList { get; set; }
        public ReactiveProperty<ObjectInputMethodInfo> SelectedInputMethod { get; set; }
        public ReactiveProperty<bool> IsInputMethodEnabled { get; set; }
        public ReactiveProperty<bool> IsTaxPriceVisible { get; set; }

        public DelegateCommand TaxPriceSettingCommand { get; }

        /// <summary>
        /// The six model fields below are null until OnNavigatedTo assigns them; the printer event
        /// handler uses null-conditional calls because it can fire before that.
        /// </summary>
        private PtFontObjectProperty _fontProperty;
        private PtTextObjectProperty _textProperty;
        private MergeFieldProperty _mergeFieldProperty;
        private InputMethodProperty _inputMethodProperty;
        private PtObjectColorProperty _colorProperty;
        private NumberingProperty _numberingProperty;

        /// <summary>
        /// Read by TaxPriceSettingCommand to pass the current file path, so the command needs
        /// navigation to have happened.
        /// </summary>
        private LbxFileOperator _lbxFileOperator;
        /// <summary>
        /// Taken from the "DefaultJobName" navigation parameter and passed on to the tax price
        /// dialog.
        /// </summary>
        private string _jobName;
        /// <summary>
        /// Source of the default settings that GetDifferenceFromDefault compares against.
        /// </summary>
        private readonly OptionModel _optionModel;

        public ObservableCollectionExtended<string> DatabaseFieldList { get; set; }
        public ReactiveProperty<int> SelectedDatabaseFieldIndex { get; set; }
        public ReactiveProperty<bool> IsDatabaseFieldVisible { get; set; }

        /// <summary>
        /// Null before navigation; GetDifferenceFromDefault uses that null to return an empty
        /// result.
        /// </summary>
        public ObservableCollection<string> FontNameList { get; set; }
        public ObservableCollection<int> FontSizeList { get; set; }
        public ObservableCollection<string> FontStyleList { get; set; }

        /// <summary>
        /// When this turns false, the constructor's subscription also clears IsPrinterFontChecked.
        /// </summary>
        public ReactiveProperty<bool> IsPrinterFontVisible { get; }
        public ReactiveProperty<bool> IsPrinterFontChecked { get; set; }

        public ReactiveProperty<bool> IsObjectColorVisible { get; private set; }

        // Char style group
        public ReadOnlyReactiveProperty<bool> IsChangeFontStyleEnabled { get; set; }

        // Text editing group
        // Merge field
        public ReactiveProperty<bool> IsMergeFieldVisible { get; set; }
        /// <summary>
        /// This and IsMergeFieldEnabled are the merge field model's own objects, not copies.
        /// </summary>
        public ObservableCollection<string> MergeFieldList { get; set; }
        public ReactiveProperty<bool> IsMergeFieldEnabled { get; set; }
        public ReactiveProperty<int> SelectedMergeFieldIndex { get; set; }

        // Font name
        public ReactiveProperty<int> SelectedFontNameIndex { get; set; }
        
        // Font size
        public PropertyWrapper<string> SelectedFontSize { get; set; }

        // Font style
        public ReactiveProperty<int> SelectedFontStyleIndex { get; set; }
        /// <summary>
        /// Both size commands can execute only while IsChangeFontStyleEnabled is true, and they
        /// call the font model's LargerFontSize and SmallerFontSize.
        /// </summary>
        public ReactiveCommand FontLargerCommand { get; set; }
        public ReactiveCommand FontSmallerCommand { get; set; }
        /// <summary>
        /// A null value is treated as having no single value, and GetDifferenceFromDefault skips
        /// it.
        /// </summary>
        public ReactiveProperty<bool?> IsBoldButtonChecked { get; set; }
        public ReactiveProperty<bool?> IsItalicButtonChecked { get; set; }
        public ReactiveProperty<bool?> IsUnderLineButtonChecked { get; set; }
        /// <summary>
        /// This list and the strike-through list are built once in the constructor; the matching
        /// Selected properties look up their items here.
        /// </summary>
        public ObservableCollection<LocalizedEnum<PtFontObjectProperty.UnderLineStyle>> UnderLineStyleList { get; }
        public ObservableCollection<LocalizedEnum<PtFontObjectProperty.StrikeThroughLineStyle>> StrikeThroughLineStyleList { get; }
        public ObservableCollection<FontEffectListItem> FontEffectList { get; }

        public ObservableCollectionExtended<ObjectColor> ObjectColorList { get; private set; }
        /// <summary>
        /// The getter maps the model value to its list item, or passes null when no font model is
        /// set. The setter writes the model directly, so it needs OnNavigatedTo to have run. Change
        /// notification comes from the font model subscription in OnNavigatedTo.
        /// </summary>
        public LocalizedEnum<PtFontObjectProperty.UnderLineStyle> SelectedUnderLineStyle
        {
            get => LocalizedEnum.From(UnderLineStyleList, _fontProperty?.UnderLine);
            set => _fontProperty.UnderLine = value?.ModelValue;
        }
        public LocalizedEnum<PtFontObjectProperty.StrikeThroughLineStyle> SelectedStrikeThroughLineStyle
        {
            get => LocalizedEnum.From(StrikeThroughLineStyleList, _fontProperty?.StrikeThroughLine);
            set => _fontProperty.StrikeThroughLine = value?.ModelValue;
        }
        /// <summary>
        /// Works like SelectedUnderLineStyle, but maps the model's Effect to an item of
        /// FontEffectList.
        /// </summary>
        public FontEffectListItem SelectedFontEffect
        {
            get => LocalizedEnum.From(FontEffectList, _fontProperty?.Effect);
            set => _fontProperty.Effect = value?.ModelValue;
        }
        /// <summary>
        /// The three colour selections are synchronized two-way with the colour model on
        /// navigation.
        /// </summary>
        public ReactiveProperty<ObjectColor> SelectedObjectFontColor { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectBrushColor { get; private set; }
        public ReactiveProperty<ObjectColor> SelectedObjectBackgroundColor { get; private set; }
        /// <summary>
        /// Reset to false whenever an effect is picked through FontEffectListSelectedCommand.
        /// </summary>
        public ReactiveProperty<bool> IsEffectButtonChecked { get; set; }
        public ReactiveProperty<bool> IsEffectButtonKeepSelected { get; set; }
        public ReactiveProperty<bool> IsBrushColorEnabled { get; private set; }
        public ReactiveProperty<bool> IsBackgroundColorEnabled { get; private set; }
        public ReactiveProperty<bool?> IsBackgroundFillChecked { get; private set; }
        public ReactiveProperty<bool> IsBackgroundFillEnabled { get; private set; }

        public DelegateCommand FontEffectListSelectedCommand { get; }

        // Paragraph
        // Align
        public ReactiveProperty<bool> IsLeftAlignButtonChecked { get; set; }
        /// <summary>
        /// Each alignment button property is true while the text model holds its alignment; see
        /// SyncAlignment.
        /// </summary>
        public ReactiveProperty<bool> IsHorizontalCenterAlignButtonChecked { get; set; }
        public ReactiveProperty<bool> IsRightAlignButtonChecked { get; set; }
        public ReactiveProperty<bool> IsEqualAlignButtonChecked { get; set; }
        public ReactiveProperty<bool> IsTopAlignButtonChecked { get; set; }
        public ReactiveProperty<bool> IsVerticalCenterAlignButtonChecked { get; set; }
        public ReactiveProperty<bool> IsBottomAlignButtonChecked { get; set; }
        /// <summary>
        /// This and IsTextDirectionVertical both map the model's nullable IsVertical, so a null
        /// value leaves both false.
        /// </summary>
        public ReactiveProperty<bool> IsTextDirectionHorizon { get; set; }
        public ReactiveProperty<bool> IsTextDirectionVertical { get; set; }
        public ReactiveProperty<bool> IsKumimoji { get; set; }
        /// <summary>
        /// One-way from the text model; the panel cannot write it.
        /// </summary>
        public ReactiveProperty<bool> IsKumimojiEnabled { get; set; }
        // Object space
        public ReactiveProperty<int?> SelectedCharacterSpacing { get; set; }
        /// <summary>
        /// A null spacing is treated as having no single value and is skipped when comparing with
        /// defaults.
        /// </summary>
        public ReactiveProperty<int?> SelectedLineSpacing { get; set; }
        public ReactiveProperty<bool> IsLineSpacingEnabled { get; set; }
        // Text box
        public ObservableCollection<TextBoxListItem> TextBoxList { get; set; }
        /// <summary>
        /// Maps between the model's TextBox style and the matching item of TextBoxList.
        /// </summary>
        public ReactiveProperty<TextBoxListItem> SelectedTextBoxStyle { get; set; }
        public ReactiveProperty<bool?> IsTextBoxFixedWidthChecked { get; set; }
        public ReactiveProperty<bool?> IsTextBoxFixedHeightChecked { get; set; }
        public ReactiveProperty<bool?> IsTextBoxWrapTextChecked { get; set; }
        /// <summary>
        /// One instance is shared by every fixed-size TextBoxListItem. It is recomputed on
        /// selection changes from the selected table's auto-size flag.
        /// </summary>
        public ReactiveProperty<bool> IsTextBoxFixedSizeEnabled { get; set; }
        /// <summary>
        /// True whenever the text model's TextBox style is non-null.
        /// </summary>
        public ReactiveProperty<bool> IsTextBoxWrapTextEnabled { get; set; }
        // Fixed frame
        public ReactiveProperty<bool?> IsFixedFrameChecked { get; set; }
        // Keep aspect ratio
        public ReactiveProperty<bool?> IsKeepAspectRatioChecked { get; set; }

        /// <summary>
        /// True while any selected object is a date-time object; updated on every selection change.
        /// </summary>
        public ReactiveProperty<bool> IsDateTimeShift { get; }

        /// <summary>
        /// The four numbering properties are the numbering model's own objects, assigned on
        /// navigation.
        /// </summary>
        public ReactiveProperty<bool> IsNumberingChecked { get; private set; }
        public ReactiveProperty<int> NumberingCount { get; private set; }
        public ReactiveProperty<int> MaxCopies { get; private set; }
        public ReactiveProperty<bool> NumberingCheckEnable { get; private set; }

        /// <summary>
        /// Returns the DateTimePropertyViewModel in the same region, but only when the first
        /// selected object is a date-time object. Otherwise it returns null.
        /// </summary>
        protected override ObjectPropertyViewModel GetSetAsDefaultPartner()
        {
            // A missing handler or an empty selection gives null here, and `is not` is true for
            // null, so both return no partner.
            if (_lbxObjectHandler?.GetSelectedPtObjs().FirstOrDefault() is not IDateTimeObj)
            {
                return null;
            }

            return FindPartnerInSameRegion<DateTimePropertyViewModel>();
        }

        /// <summary>
        /// When a partner exists and its ReconcileFontForCurrentFormatIfNeeded returns true, the
        /// base behaviour is skipped. If there is no partner, or it returns false,
        /// base.SetAsDefault runs as usual.
        /// </summary>
        protected override void SetAsDefault()
        {
            if (GetSetAsDefaultPartner() is DateTimePropertyViewModel partner && partner.ReconcileFontForCurrentFormatIfNeeded())
            {
                return;
            }
            base.SetAsDefault();
        }

        /// <summary>
        /// Builds one setting per supported item whose current panel value differs from the stored
        /// default. Items with no single current value are left out. The result is empty before
        /// navigation, without defaults, or when the first selected object is neither text nor
        /// date-time.
        /// </summary>
        protected override DefaultSettingItem[] GetDifferenceFromDefault()
        {
            List<DefaultSettingItem> changedSettings = new();
            if (FontNameList == null)
            {
                return changedSettings.ToArray();
            }

            var defaults = _optionModel.OptionData?.DefaultSettings;
            if (defaults == null)
            {
                return changedSettings.ToArray();
            }

            // Only the first selected object decides which default set is used.
            var obj = _lbxObjectHandler?.GetSelectedPtObjs().FirstOrDefault();
            DefaultSettingItem[] defaultItem;
            ItemType[] defaultItemTypes;
            DisplayNameFamily family;
            switch (obj)
            {
                // ITextObj is tested first, so an object that implements both interfaces uses the
                // text defaults.
                case ITextObj:
                    defaultItem = defaults.TextObject.Items.ToArray();
                    defaultItemTypes = defaults.TextObject.ItemTypes.ToArray();
                    family = defaults.TextObject.Family;
                    break;
                case IDateTimeObj:
                    defaultItem = defaults.DateTimeTextObject.Items.ToArray();
                    defaultItemTypes = defaults.DateTimeTextObject.ItemTypes.ToArray();
                    family = defaults.DateTimeTextObject.Family;
                    break;
                default:
                    return changedSettings.ToArray();
            }
            // Items and ItemTypes are read at the same index, so ItemTypes must be at least as
            // long as Items.
            for (var index = 0; index < defaultItem.Length; index++)
            {
                var item = defaultItem[index];
                var type = defaultItemTypes[index];
                // Null for non-enum items. For enum items, the default's option list is carried
                // into the new EnumOption.
                var itemOption = (item as EnumOptionBase)?.Options?.ToArray();
                DefaultSettingItem setting;
                switch (type)
                {
                    case ItemType.FontName:
                        // IndexOf gives -1 when the model's font name is not in the list; that
                        // case is skipped rather than indexed.
                        if (SelectedFontNameIndex.Value < 0)
                        {
                            continue;
                        }
                        setting = new StringOption(type, FontNameList[SelectedFontNameIndex.Value]);
                        break;
                    case ItemType.FontSize:
                        // An empty size box has no value to compare, so it is skipped.
                        if (string.IsNullOrEmpty(SelectedFontSize?.Value))
                        {
                            continue;
                        }
                        // The setting is built from the box's text, which SelectedFontSize
                        // produces from the model's float.
                        setting = new FontSizeOption(type, SelectedFontSize!.Value);
                        break;
                    case ItemType.Bold:
                        // The null check on the property itself covers a call made before
                        // navigation created it.
                        if (IsBoldButtonChecked == null || IsBoldButtonChecked.Value == null)
                        {
                            continue;
                        }
                        setting = new BoolOption(type, IsBoldButtonChecked.Value ?? default);
                        break;
                    case ItemType.Italic:
                        if (IsItalicButtonChecked == null || IsItalicButtonChecked.Value == null)
                        {
                            continue;
                        }
                        setting = new BoolOption(type, IsItalicButtonChecked.Value ?? default);
                        break;
                    case ItemType.Underline:
                        // The getter returns null when the model value has no matching list item,
                        // and that case is skipped.
                        if (SelectedUnderLineStyle == null)
                        {
                            continue;
                        }
                        setting = new EnumOption<PtFontObjectProperty.UnderLineStyle>(type, SelectedUnderLineStyle.ModelValue, itemOption);
                        break;
                    case ItemType.Strikethrough:
                        if (SelectedStrikeThroughLineStyle == null)
                        {
                            continue;
                        }
                        setting = new EnumOption<PtFontObjectProperty.StrikeThroughLineStyle>(type, SelectedStrikeThroughLineStyle.ModelValue, itemOption);
                        break;
                    case ItemType.TextDecoration:
                        if (SelectedFontEffect == null)
                        {
                            continue;
                        }
                        setting = new EnumOption<PtFontObjectProperty.EffectStyle>(type, SelectedFontEffect.ModelValue, itemOption);
                        break;
                    case ItemType.HorizontalAlignment:
                        // The first checked button wins, in the order Left, Center, Right, Equal.
                        // For example, a model holding Right leaves only IsRightAlignButtonChecked
                        // true, which gives Right. With no button checked the result is null and
                        // the item is skipped.
                        PtTextObjectProperty.HorizontalAlignment? horizontal = IsLeftAlignButtonChecked.Value ? PtTextObjectProperty.HorizontalAlignment.Left :
                            IsHorizontalCenterAlignButtonChecked.Value ? PtTextObjectProperty.HorizontalAlignment.Center :
                            IsRightAlignButtonChecked.Value ? PtTextObjectProperty.HorizontalAlignment.Right :
                            IsEqualAlignButtonChecked.Value ? PtTextObjectProperty.HorizontalAlignment.Equal : null;
                        if (horizontal == null)
                        {
                            continue;
                        }
                        setting = new EnumOption<PtTextObjectProperty.HorizontalAlignment>(type, horizontal.Value, itemOption);
                        break;
                    case ItemType.VerticalAlignment:
                        // Same selection for vertical alignment: Top, then Center, then Bottom,
                        // with null when none is checked.
                        PtTextObjectProperty.VerticalAlignment? vertical = IsTopAlignButtonChecked.Value ? PtTextObjectProperty.VerticalAlignment.Top :
                            IsVerticalCenterAlignButtonChecked.Value ? PtTextObjectProperty.VerticalAlignment.Center :
                            IsBottomAlignButtonChecked.Value ? PtTextObjectProperty.VerticalAlignment.Bottom : null;
                        if (vertical == null)
                        {
                            continue;
                        }
                        setting = new EnumOption<PtTextObjectProperty.VerticalAlignment>(type, vertical.Value, itemOption);
                        break;
                    case ItemType.CharacterSpacing:
                        if (!SelectedCharacterSpacing.Value.HasValue)
                        {
                            continue;
                        }
                        setting = new NumberInput(type, SelectedCharacterSpacing.Value ?? default);
                        break;
                    case ItemType.LineSpacing:
                        if (!SelectedLineSpacing.Value.HasValue)
                        {
                            continue;
                        }
                        setting = new NumberInput(type, SelectedLineSpacing.Value ?? default);
                        break;
                    case ItemType.TextBoxType:
                        // The null-conditional guards against a call made before navigation
                        // created the property.
                        if (SelectedTextBoxStyle?.Value == null)
                        {
                            continue;
                        }
                        setting = new EnumOption<PtTextObjectProperty.TextBoxStyle>(type, SelectedTextBoxStyle.Value.ModelValue, itemOption);
                        break;
                    case ItemType.FixedFrame:
                        if (IsFixedFrameChecked == null || IsFixedFrameChecked.Value == null)
                        {
                            continue;
                        }
                        setting = new BoolOption(type, IsFixedFrameChecked.Value ?? default);
                        break;
                    case ItemType.KeepAspectRatio:
                        if (IsKeepAspectRatioChecked == null || IsKeepAspectRatioChecked.Value == null)
                        {
                            continue;
                        }
                        setting = new BoolOption(type, IsKeepAspectRatioChecked.Value ?? default);
                        break;
                    // Item types not listed here are never compared, so they never appear in the
                    // result.
                    default:
                        continue;
                }
                // Values are compared with object Equals. For example, a default Bold of false
                // against a checked Bold button gives BoolOption(true), which differs and is
                // added. The setting is tagged with the family of the default set chosen above.
                if (!setting.Value.Equals(defaultItem[index].Value))
                {
                    setting.DisplayNameFamily = family;
                    changedSettings.Add(setting);
                }
            }

            return changedSettings.ToArray();
        }

        /// <summary>
        /// Creates only what exists before any model is known. Every model-backed property is
        /// created later, in OnNavigatedTo.
        /// </summary>
        public TextPropertyViewModel(IDialogService dialogService, IEventAggregator eventAggregator, OptionModel optionModel) : base(false)
        {
            _optionModel = optionModel;

            // With this mode, a subscriber gets the current value at once and after that only real
            // changes.
            IsEffectButtonChecked = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(_disposables);
            IsEffectButtonKeepSelected = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(_disposables);

            // The printer-change event is ignored when it names a different handler; a null
            // handler applies to every panel. It resets the printer font check, reloads font names
            // for non-printer fonts, and recomputes printer-dependent flags and input method
            // state.
            eventAggregator.GetEvent<PubSubEvent<(LibLbx.PrinterInfo Printer, ILbxObjectHandler Handler)>>()
                .Subscribe(args =>
                {
                    (LibLbx.PrinterInfo printer, ILbxObjectHandler handler) = args;
                    if (null != handler && !handler.Equals(_lbxObjectHandler))
                    {
                        return;
                    }
                    // Cleared before LoadFontNameList so the list is reloaded with false. After
                    // navigation, this also pushes false into the font model through the
                    // subscription set up there.
                    IsPrinterFontChecked.Value = false;
                    _fontProperty?.LoadFontNameList(IsPrinterFontChecked.Value);
                    // Uses the model from the event payload, not the handler's current model name.
                    IsPrinterFontVisible.Value = PrinterUtil.IsSolutionModePrinter(printer.Model);
                    IsCustomCommandSupported.Value = PrinterUtil.IsCustomCommandSupportedPrinter(printer.Model);
                    _inputMethodProperty?.UpdateProperties();
                })
                .AddTo(_disposables);

            UnderLineStyleList = new ObservableCollection<LocalizedEnum<PtFontObjectProperty.UnderLineStyle>>(LocalizedEnum.CreateList<PtFontObjectProperty.UnderLineStyle>());
            StrikeThroughLineStyleList = new ObservableCollection<LocalizedEnum<PtFontObjectProperty.StrikeThroughLineStyle>>(LocalizedEnum.CreateList<PtFontObjectProperty.StrikeThroughLineStyle>());
            // One item per EffectStyle value, in the order EnumUtil returns them.
            FontEffectList = new ObservableCollection<FontEffectListItem>(EnumUtil.GetValues<PtFontObjectProperty.EffectStyle>().Select(
                effect => new FontEffectListItem(effect)));
            FontEffectListSelectedCommand = new DelegateCommand(() =>
            {
                IsEffectButtonChecked.Value = false;
            });

            IsDateTimeShift = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(_disposables);
            // Must exist before OnNavigatedTo builds TextBoxList, which hands this same property
            // to each fixed-size style item.
            IsTextBoxFixedSizeEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(_disposables);

            // Created before the next subscription because that subscription fires at once with
            // false (the default mode raises on subscribe) and writes this property.
            IsPrinterFontChecked = new ReactiveProperty<bool>().AddTo(_disposables);
            IsPrinterFontVisible = new ReactiveProperty<bool>().AddTo(_disposables);
            IsPrinterFontVisible.Subscribe(value =>
            {
                if (!value)
                {
                    IsPrinterFontChecked.Value = false;
                }
            }).AddTo(_disposables);
            IsCustomCommandSupported = new ReactiveProperty<bool>().AddTo(_disposables);

            // Opens the "TaxPriceView" dialog with the handler, current file path and job name,
            // without a result callback. Its availability comes from IsCustomCommandEnabled and is
            // re-queried on each selection change.
            TaxPriceSettingCommand = new DelegateCommand(() =>
            {
                DialogParameters dialogParam = new DialogParameters
                {
                    { "lbxObjectHandler", _lbxObjectHandler },
                    { "currentLbxfilePath", _lbxFileOperator.CurrentLbxfilePath },
                    { "jobName", _jobName }
                };
                dialogService.ShowDialog("TaxPriceView", dialogParam, null);
            }, IsCustomCommandEnabled);
        }

        /// <summary>
        /// True only when exactly one text object is among the selected objects (other objects are
        /// ignored). In that case it must also have no custom command in the transfer script, or
        /// have tax settings that can be restored from it. For example, two selected text objects
        /// give false, and one with an empty script gives true.
        /// </summary>
        private bool IsCustomCommandEnabled()
        {
            var objs = _lbxObjectHandler?.GetSelectedPtObjs()?.OfType<ITextObj>();
            if (objs != null && objs.Count() > 1)
            {
                return false;
            }

            // Zero text objects leave obj null, which also gives false.
            var obj = objs?.FirstOrDefault();
            if (obj == null)
            {
                return false;
            }

            var script = _lbxObjectHandler?.Lbx.GetSummaryInformation().TransferScript;
            // A missing or empty script, or a script without a custom command for this object's
            // name, counts as the plain tax method.
            bool isTaxMethod = string.IsNullOrEmpty(script) || !FeatherScriptUtil.IsCustomCommandSet(obj.ObjectName, script);

            // Short-circuiting means restoration from the script is only attempted when a custom
            // command is set for this object.
            return isTaxMethod || FeatherScriptUtil.RestoreTaxSettingsFromFeatherScript(_lbxObjectHandler, obj, script) != null;
        }

        /// <summary>
        /// Each model parameter must be present. The `as` casts give null for a missing one, and
        /// the lines below dereference them without checks. Calling this again replaces every bound
        /// property, and RaisePropertyChanged(null) at the end makes the view read them again.
        /// </summary>
        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _fontProperty = navigationContext.Parameters["FontProperty"] as PtFontObjectProperty;
            _textProperty = navigationContext.Parameters["TextProperty"] as PtTextObjectProperty;
            _colorProperty = navigationContext.Parameters["ColorProperty"] as PtObjectColorProperty;
            _mergeFieldProperty = navigationContext.Parameters["MergeFieldProperty"] as MergeFieldProperty;
            _inputMethodProperty = navigationContext.Parameters["InputMethodProperty"] as InputMethodProperty;
            _numberingProperty = navigationContext.Parameters["NumberingProperty"] as NumberingProperty;
            _lbxFileOperator = navigationContext.Parameters["LbxFileOperator"] as LbxFileOperator;
            _jobName = navigationContext.Parameters["DefaultJobName"] as string;

            // Font: every control is joined to the shared font model, which writes the selection.
            FontNameList = _fontProperty.FontNameList;
            FontSizeList = _fontProperty.FontSizeList;
            FontStyleList = _fontProperty.FontStyleList;
            // Maps the model's font name to its list index and back. With a list of ["A","B"], the
            // model name "B" shows as 1, and choosing index 0 writes "A". A name not in the list
            // shows -1, and a negative index writes null.
            SelectedFontNameIndex = _fontProperty.ToReactivePropertyAsSynchronized(x => x.FontName,
                name => FontNameList.IndexOf(name), index => index < 0 ? null : FontNameList[index]).AddTo(_disposables);
            SelectedFontStyleIndex = _fontProperty.ToReactivePropertyAsSynchronized(x => x.FontStyle,
                style => FontStyleList.IndexOf(style), index => index < 0 ? null : FontStyleList[index]).AddTo(_disposables);
            // Shown and read back as a float, as the menu's size items show sizes: 10.3 reads "10.3",
            // and a box left as it was writes back the value it holds.
            SelectedFontSize = _fontProperty.ToPropertyWrapper(x => x.FontSize,
                size => ((float?)size)?.ToString(), text => float.TryParse(text, out var size) ? size : null).AddTo(_disposables);
            // Read-only, because enabling font style changes is decided by the font model.
            IsChangeFontStyleEnabled = _fontProperty.ObserveProperty(x => x.IsChangeFontStyleEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
            // A command created from a bool observable can execute only while the latest value is
            // true.
            FontLargerCommand = IsChangeFontStyleEnabled.ToReactiveCommand().WithSubscribe(_fontProperty.LargerFontSize).AddTo(_disposables);
            FontSmallerCommand = IsChangeFontStyleEnabled.ToReactiveCommand().WithSubscribe(_fontProperty.SmallerFontSize).AddTo(_disposables);
            IsBoldButtonChecked = _fontProperty.ToReactivePropertyAsSynchronized(x => x.IsBold).AddTo(_disposables);
            IsItalicButtonChecked = _fontProperty.ToReactivePropertyAsSynchronized(x => x.IsItalic).AddTo(_disposables);
            IsUnderLineButtonChecked = _fontProperty.ToReactivePropertyAsSynchronized(x => x.IsUnderLine).AddTo(_disposables);
            IsBackgroundFillChecked = _fontProperty.ToReactivePropertyAsSynchronized(x => x.IsBackgroundFillChecked).AddTo(_disposables);
            // The three editability flags are one-way: the model decides them and the panel only
            // shows them.
            IsBackgroundFillEnabled = _fontProperty.ObserveProperty(x => x.IsBackgroundFillEditable).ToReactiveProperty().AddTo(_disposables);
            IsBrushColorEnabled = _fontProperty.ObserveProperty(x => x.IsBrushColorEditable).ToReactiveProperty().AddTo(_disposables);
            IsBackgroundColorEnabled = _fontProperty.ObserveProperty(x => x.IsBackgroundColorEditable).ToReactiveProperty().AddTo(_disposables);
            // The three list selections read the model directly, so they are re-read on its changes.
            _fontProperty.PropertyChangedAsObservable().Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(SelectedUnderLineStyle));
                RaisePropertyChanged(nameof(SelectedStrikeThroughLineStyle));
                RaisePropertyChanged(nameof(SelectedFontEffect));
            }).AddTo(_disposables);
            // The subscription fires at once with the current check state, so the new font model
            // receives it on navigation.
            IsPrinterFontChecked.Subscribe(x => _fontProperty.IsPrinterFontChecked = x).AddTo(_disposables);

            // Colours
            ObjectColorList = _colorProperty.ObjectSupportColors;
            IsObjectColorVisible = _colorProperty.ObserveProperty(x => x.IsObjectColorVisible).ToReactiveProperty().AddTo(_disposables);
            SelectedObjectFontColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.FontColor).AddTo(_disposables);
            SelectedObjectBrushColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectBrushColor).AddTo(_disposables);
            SelectedObjectBackgroundColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectBackgroundColor).AddTo(_disposables);

            // Paragraph: each button is checked while the model holds its value; unchecking keeps the value.
            IsLeftAlignButtonChecked = SyncAlignment(PtTextObjectProperty.HorizontalAlignment.Left);
            IsHorizontalCenterAlignButtonChecked = SyncAlignment(PtTextObjectProperty.HorizontalAlignment.Center);
            IsRightAlignButtonChecked = SyncAlignment(PtTextObjectProperty.HorizontalAlignment.Right);
            IsEqualAlignButtonChecked = SyncAlignment(PtTextObjectProperty.HorizontalAlignment.Equal);
            IsTopAlignButtonChecked = SyncAlignment(PtTextObjectProperty.VerticalAlignment.Top);
            IsVerticalCenterAlignButtonChecked = SyncAlignment(PtTextObjectProperty.VerticalAlignment.Center);
            IsBottomAlignButtonChecked = SyncAlignment(PtTextObjectProperty.VerticalAlignment.Bottom);
            // Writing true stores false (horizontal). Writing false writes back the model's
            // current value, so unchecking one direction button alone never changes the model;
            // only checking the other does.
            IsTextDirectionHorizon = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsVertical,
                v => v == false, b => b ? false : _textProperty.IsVertical).AddTo(_disposables);
            IsTextDirectionVertical = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsVertical,
                v => v == true, b => b ? true : _textProperty.IsVertical).AddTo(_disposables);
            IsKumimoji = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsKumimoji).AddTo(_disposables);
            IsKumimojiEnabled = _textProperty.ObserveProperty(x => x.IsKumimojiEnabled).ToReactiveProperty().AddTo(_disposables);
            SelectedCharacterSpacing = _textProperty.ToReactivePropertyAsSynchronized(x => x.CharacterSpace).AddTo(_disposables);
            SelectedLineSpacing = _textProperty.ToReactivePropertyAsSynchronized(x => x.LineSpace).AddTo(_disposables);
            IsLineSpacingEnabled = _textProperty.ObserveProperty(x => x.IsLineSpacingEnabled).ToReactiveProperty().AddTo(_disposables);
            // Free size is always offered; the fixed styles follow IsTextBoxFixedSizeEnabled.
            TextBoxList = new ObservableCollection<TextBoxListItem>(EnumUtil.GetValues<PtTextObjectProperty.TextBoxStyle>().Select(style =>
                new TextBoxListItem(style, style == PtTextObjectProperty.TextBoxStyle.FreeSize ? new ReactiveProperty<bool>(true) : IsTextBoxFixedSizeEnabled)));
            // The model style is shown as its TextBoxList item, and a null item writes a null
            // style.
            SelectedTextBoxStyle = _textProperty.ToReactivePropertyAsSynchronized(x => x.TextBox,
                style => LocalizedEnum.From(TextBoxList, style), item => item?.ModelValue).AddTo(_disposables);
            IsTextBoxFixedWidthChecked = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsTextBoxFixedWidth).AddTo(_disposables);
            IsTextBoxFixedHeightChecked = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsTextBoxFixedHeight).AddTo(_disposables);
            IsTextBoxWrapTextChecked = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsTextBoxWrapText).AddTo(_disposables);
            // Wrapping fixes the width itself, so it is offered whenever the text box style is known.
            IsTextBoxWrapTextEnabled = _textProperty.ObserveProperty(x => x.TextBox).Select(x => x != null).ToReactiveProperty().AddTo(_disposables);
            IsFixedFrameChecked = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsFixedFrame).AddTo(_disposables);
            IsKeepAspectRatioChecked = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsKeepAspectRatio).AddTo(_disposables);

            // Merge field, input method and numbering are the shared models' own properties.
            IsMergeFieldVisible = _mergeFieldProperty.IsMergeFieldVisible;
            MergeFieldList = _mergeFieldProperty.MergeFieldList;
            IsMergeFieldEnabled = _mergeFieldProperty.IsMergeFieldEnabled;
            SelectedMergeFieldIndex = _mergeFieldProperty.ToReactivePropertyAsSynchronized(x => x.SelectedMergeFieldIndex).AddTo(_disposables);
            InputDataMethodList = _inputMethodProperty.InputDataMethodList;
            // The selected method is synchronized two-way; the remaining input method properties
            // are the model's own objects.
            SelectedInputMethod = _inputMethodProperty.ToReactivePropertyAsSynchronized(x => x.SelectedInputMethod).AddTo(_disposables);
            IsInputMethodEnabled = _inputMethodProperty.IsInputMethodEnabled;
            DatabaseFieldList = _inputMethodProperty.DatabaseFieldList;
            SelectedDatabaseFieldIndex = _inputMethodProperty.ToReactivePropertyAsSynchronized(x => x.SelectedDatabaseFieldIndex).AddTo(_disposables);
            IsDatabaseFieldVisible = _inputMethodProperty.IsDatabaseFieldVisible;
            IsTaxPriceVisible = _inputMethodProperty.IsTaxPriceVisible;
            IsNumberingChecked = _numberingProperty.IsNumberingChecked;
            NumberingCount = _numberingProperty.NumberingCount;
            MaxCopies = _numberingProperty.MaxCopies;
            NumberingCheckEnable = _numberingProperty.NumberingCheckEnable;

            // The printer event only reports later changes, so the initial flags are computed here
            // from the handler's current model name.
            IsPrinterFontVisible.Value = PrinterUtil.IsSolutionModePrinter(_lbxObjectHandler.Lbx.CurrentModelName);
            IsCustomCommandSupported.Value = PrinterUtil.IsCustomCommandSupportedPrinter(_lbxObjectHandler.Lbx.CurrentModelName);
            _lbxObjectHandler.SelectedObjects.CollectionChanged += OnSelectedObjectsChanged;
            // Disposing _disposables removes the selection handler again, so an old handler does
            // not keep calling into this panel.
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() => _lbxObjectHandler.SelectedObjects.CollectionChanged -= OnSelectedObjectsChanged));
            // The properties are replaced, so every binding is read again.
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// True while the model's HAlignment equals this alignment. Writing true stores it, and
        /// writing false writes back the current value unchanged. For example, checking Left while
        /// the model holds Center stores Left, and the model notification then turns the Center
        /// button false.
        /// </summary>
        private ReactiveProperty<bool> SyncAlignment(PtTextObjectProperty.HorizontalAlignment alignment) =>
            _textProperty.ToReactivePropertyAsSynchronized(x => x.HAlignment, a => a == alignment, b => b ? alignment : _textProperty.HAlignment).AddTo(_disposables);

        /// <summary>
        /// Vertical counterpart of the overload above, bound to VAlignment.
        /// </summary>
        private ReactiveProperty<bool> SyncAlignment(PtTextObjectProperty.VerticalAlignment alignment) =>
            _textProperty.ToReactivePropertyAsSynchronized(x => x.VAlignment, a => a == alignment, b => b ? alignment : _textProperty.VAlignment).AddTo(_disposables);

        /// <summary>
        /// Recomputes selection-dependent state whenever the handler's selected objects change, and
        /// ignores events from senders of any other type.
        /// </summary>
        public void OnSelectedObjectsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!(sender is ObservableCollection<IPtObj>))
            {
                return;
            }

            // With no table selected the result is true. A selected table whose IsAutoSize is
            // false disables the fixed-size text box styles.
            IsTextBoxFixedSizeEnabled.Value = (_lbxObjectHandler.SelectedTableObj?.GetTableProperty().IsAutoSize) ?? true;
            IsDateTimeShift.Value = _lbxObjectHandler.GetSelectedPtObjs().OfType<IDateTimeObj>().Any();
            // Both command availabilities depend on the selection, so they are re-queried here.
            TaxPriceSettingCommand.RaiseCanExecuteChanged();
            RaiseSetAsDefaultCanExecuteChanged();
        }   

    }
}
