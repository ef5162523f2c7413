/*
 * View models for the menu bar's checkable and command entries. Each item wraps a shared property
 * object for font, text, image, date/time or drawing, and computes IsChecked and command state
 * from that object on every read. Many items share one object, so setting one item changes what
 * its siblings report. The view only learns of this when the owner calls the item's
 * *PropertyChanged method, which raises PropertyChanged with a null name so WPF re-reads every
 * binding on the item.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Utils;

using Prism.Commands;
using Prism.Mvvm;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// One entry in the font-name menu, identified by its position in the shared font property's
    /// FontNameList.
    /// </summary>
    internal class TextFont : BindableBase
    {
        private readonly PtFontObjectProperty _fontProperty;
        private readonly int _index;

        #region フォント名

        /// <summary>
        /// Read through the index on every access, so if FontNameList is replaced, the same entry
        /// shows whatever name now sits at that position; an index past the end throws.
        /// </summary>
        public string FontName
            => _fontProperty.FontNameList[_index];

        #endregion

        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            // A disabled entry never shows a check, even when its name matches the current font.
            get => IsEnabled ? _fontProperty.FontName == FontName : false;
            // The assigned value is ignored: checking or unchecking both select this font. This
            // makes the entries behave like radio buttons, since clicking the checked one leaves
            // it selected.
            set => _fontProperty.FontName = FontName;
        }

        /// <summary>
        /// Plain auto-property with no change notification; the view sees a new value only after
        /// FontPropertyChanged.
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion

        public TextFont(PtFontObjectProperty fontProperty, int index)
        {
            _fontProperty = fontProperty;
            this._index = index;
        }

        public void FontPropertyChanged()
        {
            // A null property name tells WPF that all properties changed, so FontName, IsChecked
            // and IsEnabled are all re-read.
            RaisePropertyChanged(null);
        }
    }

    /// <summary>
    /// A font-size menu entry of one of two kinds: a size taken from FontSizeList, chosen through
    /// IsChecked, or a labelled entry that runs a command.
    /// </summary>
    internal class TextSize : BindableBase
    {
        private readonly PtFontObjectProperty _fontProperty;
        private readonly int _index;
        /// <summary>
        /// Null for size entries, which makes Header fall back to the formatted size.
        /// </summary>
        private readonly string _header;

        #region フォントサイズ

        public float FontSize
            => _fontProperty.FontSizeList[_index];

        #endregion

        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            get => IsEnabled ? _fontProperty.FontSize == FontSize : false;
            // Ignores the assigned value and always selects this size, so sizes act as a radio
            // group.
            set => _fontProperty.FontSize = FontSize;
        }

        public bool IsEnabled { get; set; }

        #endregion

        public DelegateCommand? Command { get; }

        /// <summary>
        /// For a size entry the header is the float formatted with the current culture, e.g. 10.5f
        /// shows as "10.5" or "10,5" depending on locale.
        /// </summary>
        public string Header => _header ?? FontSize.ToString();

        public TextSize(PtFontObjectProperty fontProperty, int index)
        {
            _fontProperty = fontProperty;
            _index= index;

            // Size entries have no command; selection goes through the IsChecked setter.
            Command = null;
        }

        public TextSize(PtFontObjectProperty fontProperty, string header, Action command)
        {
            _fontProperty = fontProperty;
            _header = header;

            // Command entries are built with a header and an action, and leave _index at its
            // default.
            Command = new DelegateCommand(command);
        }

        public void FontPropertyChanged()
        {
            RaisePropertyChanged(null);
        }
    }

    /// <summary>
    /// A toggle item for one text style: bold, italic, underline, strike-through, or one of the
    /// effects on the shared font property.
    /// </summary>
    internal class TextStyle : BindableBase
    {
        private readonly PtFontObjectProperty _fontProperty;

        #region Headerプロパティ

        public string Header => ResourceUtil.ToUIString(TextStyleName);

        #endregion

        #region TextStyleName

        public TextStyleName TextStyleName { get; set; }

        #endregion

        /// <summary>
        /// A null flag on the font property counts as off, so a style reads unchecked when the
        /// property holds no value.
        /// </summary>
        public bool IsBold => _fontProperty.IsBold ?? default;
        public bool IsItalic => _fontProperty.IsItalic ?? default;
        public bool IsUnderLine => _fontProperty.IsUnderLine ?? default;
        public PtFontObjectProperty.UnderLineStyle? UnderLine
            => _fontProperty.UnderLine;
        public PtFontObjectProperty.StrikeThroughLineStyle? StrikeThroughLine
            => _fontProperty.StrikeThroughLine;
        public PtFontObjectProperty.EffectStyle? Effect
            => _fontProperty.Effect;


        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            // Both the style test and IsEnabled must hold for the check mark to show.
            get => GetStyle() && IsEnabled;
            // The assigned value is ignored; SetStyle flips the style based on the current
            // IsChecked, which also folds in IsEnabled.
            set => SetStyle();
        }

        public bool IsEnabled { get; set; }

        #endregion

        public TextStyle(TextStyleName styleName, PtFontObjectProperty fontProperty)
        {
            TextStyleName = styleName;
            _fontProperty = fontProperty;
        }

        public void FontPropertyChanged()
        {
            RaisePropertyChanged(null);
        }

        #region Method for SetStyle

        /// <summary>
        /// The underline cases also require IsUnderLine. The strike-through and effect cases
        /// compare nullable values, so a null style matches nothing and reads false. Effect holds a
        /// single value, so at most one effect item can be checked at a time.
        /// </summary>
        private bool GetStyle()
        {
            switch (TextStyleName)
            {
                case TextStyleName.Bold:
                    return IsBold;

                case TextStyleName.Italic:
                    return IsItalic;

                case TextStyleName.Underline:
                    return IsUnderLine && UnderLine == PtFontObjectProperty.UnderLineStyle.Single;

                case TextStyleName.DoubleUnderline:
                    return IsUnderLine && UnderLine == PtFontObjectProperty.UnderLineStyle.Double;

                case TextStyleName.Strikethrough:
                    return StrikeThroughLine == PtFontObjectProperty.StrikeThroughLineStyle.Single;

                case TextStyleName.DoubleStrikethrough:
                    return StrikeThroughLine == PtFontObjectProperty.StrikeThroughLineStyle.Double;

                case TextStyleName.Outline:
                    return Effect == PtFontObjectProperty.EffectStyle.Outline;

                case TextStyleName.ShadowLight:
                    return Effect == PtFontObjectProperty.EffectStyle.ShadowLight;

                case TextStyleName.Shadow:
                    return Effect == PtFontObjectProperty.EffectStyle.Shadow;

                case TextStyleName.Horizontal:
                    return Effect == PtFontObjectProperty.EffectStyle.Horizontal;

                case TextStyleName.Surround:
                    return Effect == PtFontObjectProperty.EffectStyle.Surround;

                case TextStyleName.Frameout:
                    return Effect == PtFontObjectProperty.EffectStyle.FrameOut;

                case TextStyleName.InvertTextColors:
                    return Effect == PtFontObjectProperty.EffectStyle.Reversal;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Toggles by reading IsChecked before writing. Single and double underline share one
        /// UnderLine field: with Single on, clicking Double sets Double and replaces it, while
        /// clicking Single clears both to None. The same holds for the strike-through pair and for
        /// the effects, where turning one on replaces the previous effect.
        /// </summary>
        private void SetStyle()
        {
            switch (TextStyleName)
            {
                case TextStyleName.Bold:
                    // IsChecked is evaluated before the assignment, so this flips bold: true
                    // becomes false and false becomes true.
                    _fontProperty.IsBold = !IsChecked;
                    break;

                case TextStyleName.Italic:
                    _fontProperty.IsItalic = !IsChecked;
                    break;

                case TextStyleName.Underline:
                    if (IsChecked)
                    {
                        _fontProperty.IsUnderLine = false;
                        _fontProperty.UnderLine = PtFontObjectProperty.UnderLineStyle.None;
                    }
                    else
                    {
                        _fontProperty.IsUnderLine = true;
                        _fontProperty.UnderLine = PtFontObjectProperty.UnderLineStyle.Single;
                    }
                    break;

                case TextStyleName.DoubleUnderline:
                    if (IsChecked)
                    {
                        _fontProperty.IsUnderLine = false;
                        _fontProperty.UnderLine = PtFontObjectProperty.UnderLineStyle.None;
                    }
                    else
                    {
                        _fontProperty.IsUnderLine = true;
                        _fontProperty.UnderLine = PtFontObjectProperty.UnderLineStyle.Double;
                    }
                    break;

                case TextStyleName.Strikethrough:
                    _fontProperty.StrikeThroughLine = IsChecked ? PtFontObjectProperty.StrikeThroughLineStyle.None : PtFontObjectProperty.StrikeThroughLineStyle.Single;
                    break;

                case TextStyleName.DoubleStrikethrough:
                    _fontProperty.StrikeThroughLine = IsChecked ? PtFontObjectProperty.StrikeThroughLineStyle.None : PtFontObjectProperty.StrikeThroughLineStyle.Double;
                    break;

                case TextStyleName.Outline:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.Outline;
                    break;

                case TextStyleName.ShadowLight:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.ShadowLight;
                    break;

                case TextStyleName.Shadow:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.Shadow;
                    break;

                case TextStyleName.Horizontal:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.Horizontal;
                    break;

                case TextStyleName.Surround:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.Surround;
                    break;

                case TextStyleName.Frameout:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.FrameOut;
                    break;

                case TextStyleName.InvertTextColors:
                    _fontProperty.Effect = IsChecked ? PtFontObjectProperty.EffectStyle.NoEffect : PtFontObjectProperty.EffectStyle.Reversal;
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// One horizontal or vertical alignment choice on the shared text property. Left, Center, Right
    /// and Equal form one radio group over HAlignment; Top, Middle and Bottom form another over
    /// VAlignment.
    /// </summary>
    internal class TextAlignment : BindableBase
    {
        private readonly PtTextObjectProperty _textProperty;

        #region Headerプロパティ

        public string Header => ResourceUtil.ToUIString(TextAlignmentName);

        #endregion

        #region TextAlignmentName

        public TextAlignmentName TextAlignmentName { get; set; }

        #endregion

        #region HAlignmentプロパティ

        public PtTextObjectProperty.HorizontalAlignment? HAlignment
            => _textProperty.HAlignment;

        #endregion

        #region VAlignmentプロパティ

        public PtTextObjectProperty.VerticalAlignment? VAlignment
            => _textProperty.VAlignment;

        #endregion

        #region InputGestureTextプロパティ

        public string? InputGestureText { get; set; }

        #endregion

        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            // A disabled item never shows checked, even if the alignment matches.
            get => IsEnabled ? GetAlignment() : false;
            // The assigned value is ignored; setting only ever selects this alignment, so nothing
            // here clears it.
            set => SetAlignment();
        }

        public bool IsEnabled { get; set; }

        #endregion

        public TextAlignment(TextAlignmentName alignment, PtTextObjectProperty textObject)
        {
            TextAlignmentName = alignment;
            _textProperty = textObject;
        }

        public void TextPropertyChanged()
        {
            RaisePropertyChanged(null);
        }

        #region SetAlignmentメソッド

        private bool GetAlignment()
        {
            switch (TextAlignmentName)
            {
                case TextAlignmentName.Left:
                    return HAlignment == PtTextObjectProperty.HorizontalAlignment.Left;

                case TextAlignmentName.Center:
                    return HAlignment == PtTextObjectProperty.HorizontalAlignment.Center;

                case TextAlignmentName.Right:
                    return HAlignment == PtTextObjectProperty.HorizontalAlignment.Right;

                case TextAlignmentName.Equal:
                    return HAlignment == PtTextObjectProperty.HorizontalAlignment.Equal;

                case TextAlignmentName.Top:
                    return VAlignment == PtTextObjectProperty.VerticalAlignment.Top;

                case TextAlignmentName.Middle:
                    // The Middle menu name maps to VerticalAlignment.Center; SetAlignment writes
                    // the same value.
                    return VAlignment == PtTextObjectProperty.VerticalAlignment.Center;

                case TextAlignmentName.Bottom:
                    return VAlignment == PtTextObjectProperty.VerticalAlignment.Bottom;

                default:
                    return false;
            }
        }

        private void SetAlignment()
        {
            switch (TextAlignmentName)
            {
                case TextAlignmentName.Left:
                    _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Left;
                    break;

                case TextAlignmentName.Center:
                    _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Center;
                    break;

                case TextAlignmentName.Right:
                    _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Right;
                    break;

                case TextAlignmentName.Equal:
                    _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Equal;
                    break;

                case TextAlignmentName.Top:
                    _textProperty.VAlignment = PtTextObjectProperty.VerticalAlignment.Top;
                    break;

                case TextAlignmentName.Middle:
                    _textProperty.VAlignment = PtTextObjectProperty.VerticalAlignment.Center;
                    break;

                case TextAlignmentName.Bottom:
                    _textProperty.VAlignment = PtTextObjectProperty.VerticalAlignment.Bottom;
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// One of the horizontal/vertical text direction choices, both backed by the single IsVertical
    /// flag.
    /// </summary>
    internal class TextOrientation : BindableBase
    {
        private readonly PtTextObjectProperty _textProperty;

        #region OrientationNameプロパティ

        public MenuBarViewModel.OrientationName OrientationName { get; set; }
        /// <summary>
        /// A null flag counts as horizontal, so when IsVertical has no value the Horizontal item
        /// shows checked.
        /// </summary>
        public bool IsVertical => _textProperty.IsVertical ?? default;

        #endregion

        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            // Unlike most items here, the check state does not depend on IsEnabled.
            get => GetOrientation();
            set => SetOrientation();
        }

        public bool IsEnabled { get; set; }

        #endregion

        public TextOrientation(MenuBarViewModel.OrientationName ottName, PtTextObjectProperty textObject)
        {
            _textProperty = textObject;
            OrientationName = ottName;
        }

        public void TextPropertyChanged()
        {
            RaisePropertyChanged(null);
        }

        //文字の向き（横/縦）を返す
        private bool GetOrientation()
        {
            switch (OrientationName)
            {
                case MenuBarViewModel.OrientationName.Horizontal:
                    return !IsVertical;

                case MenuBarViewModel.OrientationName.Vertical:
                    return IsVertical;

                default:
                    return false;
            }
        }

        //文字の向き（横/縦）を選択する
        private void SetOrientation()
        {
            switch (OrientationName)
            {
                case MenuBarViewModel.OrientationName.Horizontal:
                    _textProperty.IsVertical = false;
                    break;

                case MenuBarViewModel.OrientationName.Vertical:
                    _textProperty.IsVertical = true;
                    break;
            }
        }
    }

    /// <summary>
    /// A command entry that resets, tightens or loosens character spacing in steps of 10.
    /// </summary>
    internal class TextCharSpacing : BindableBase
    {
        private readonly PtTextObjectProperty _textProperty;

        #region SpacingName

        public MenuBarViewModel.NumericUpDownName CharSpacingName { get; set; }

        #endregion

        #region

        public int? CharacterSpace => _textProperty.CharacterSpace;

        #endregion

        #region Commandプロパティ

        public DelegateCommand Command { get; set; }

        #endregion

        public bool IsEnabled { get; set; }

        public TextCharSpacing(MenuBarViewModel.NumericUpDownName name, PtTextObjectProperty textObject)
        {
            _textProperty = textObject;
            CharSpacingName = name;

            // The action and its can-execute test are chosen once from the name and fixed for the
            // item's lifetime.
            Command = new DelegateCommand(SetCharSpacingCommand(name), SetCanExecute(name));
        }

        public void TextPropertyChanged()
        {
            // Tighten's enablement depends on CharacterSpace, so the command must be re-queried
            // whenever the text property changes.
            Command.RaiseCanExecuteChanged();
            RaisePropertyChanged(null);
        }

        #region SetCharSpacingCommandメソッド

        /// <summary>
        /// UseDefault sets 0. Tighten subtracts 10 but never goes below 0: 25 becomes 15, then 5,
        /// then 0. A null value fails the &gt;= test and becomes 0. Loosen adds 10, but null plus
        /// 10 stays null. Other names produce no action.
        /// </summary>
        private Action SetCharSpacingCommand(MenuBarViewModel.NumericUpDownName name)
        {
            return name switch
            {
                MenuBarViewModel.NumericUpDownName.UseDefault => () => { _textProperty.CharacterSpace = 0; },
                MenuBarViewModel.NumericUpDownName.Tighten => () =>
                {
                    if (CharacterSpace >= 10)
                    {
                        _textProperty.CharacterSpace = _textProperty.CharacterSpace - 10;
                    }
                    else
                    {
                        _textProperty.CharacterSpace = 0;
                    }
                },
                MenuBarViewModel.NumericUpDownName.Loosen => () => { _textProperty.CharacterSpace = _textProperty.CharacterSpace + 10; },

                _ => null!,
            };
        }

        /// <summary>
        /// Only Tighten can be disabled, and only when spacing is exactly 0; null is not equal to
        /// 0, so a null spacing leaves Tighten enabled.
        /// </summary>
        private Func<bool> SetCanExecute(MenuBarViewModel.NumericUpDownName name)
        {
            if (name == MenuBarViewModel.NumericUpDownName.Tighten)
            {
                return () => (CharacterSpace != 0);
            }
            else
            {
                return () => true;
            }
        }

        #endregion
    }

    /// <summary>
    /// The line-spacing counterpart of TextCharSpacing, with the same steps of 10, floor of 0 and
    /// null handling, applied to LineSpace.
    /// </summary>
    internal class TextLineSpacing : BindableBase
    {
        private readonly PtTextObjectProperty _textProperty;

        #region LineSpacingName変更通知プロパティ

        public MenuBarViewModel.NumericUpDownName LineSpacingName { get; set; }

        #endregion

        public int? LineSpace => _textProperty.LineSpace;

        #region LineSpacingCommand変更通知プロパティ

        public DelegateCommand Command { get; set; }

        #endregion

        #region IsEnabledプロパティ

        public bool IsEnabled { get; set; }

        #endregion

        public TextLineSpacing(MenuBarViewModel.NumericUpDownName name, PtTextObjectProperty textObject)
        {
            _textProperty = textObject;
            LineSpacingName = name;

            Command = new DelegateCommand(SetCharSpacingCommand(name), SetCanExecute(name));
        }

        public void TextPropertyChanged()
        {
            // Refreshes Tighten's enabled state, which depends on LineSpace, before refreshing the
            // bindings.
            Command.RaiseCanExecuteChanged();
            RaisePropertyChanged(null);
        }

        #region SetCharSpacingCommandメソッド

        private Action SetCharSpacingCommand(MenuBarViewModel.NumericUpDownName name)
        {
            return name switch
            {
                MenuBarViewModel.NumericUpDownName.UseDefault => () => { _textProperty.LineSpace = 0; },
                MenuBarViewModel.NumericUpDownName.Tighten => () =>
                {
                    // Example: a LineSpace of 7 is below 10, so Tighten sets it to 0 rather than
                    // -3.
                    if (LineSpace >= 10)
                    {
                        _textProperty.LineSpace = _textProperty.LineSpace - 10;
                    }
                    else
                    {
                        _textProperty.LineSpace = 0;
                    }
                },
                MenuBarViewModel.NumericUpDownName.Loosen => () => { _textProperty.LineSpace = _textProperty.LineSpace + 10; },

                _ => null!,
            };
        }

        private Func<bool> SetCanExecute(MenuBarViewModel.NumericUpDownName name)
        {
            if (name == MenuBarViewModel.NumericUpDownName.Tighten)
            {
                // Tighten is disabled only at exactly 0; null leaves it enabled.
                return () => (LineSpace != 0);
            }
            else
            {
                return () => true;
            }
        }

        #endregion
    }

    /// <summary>
    /// An independent toggle for one text-box sizing flag: fixed width, fixed height or wrap text.
    /// </summary>
    internal class TextBoxNameItem : BindableBase
    {
        private readonly PtTextObjectProperty _textProperty;

        #region TextBoxNameプロパティ

        public MenuBarViewModel.TextBoxName TextBoxName { get; set; }

        /// <summary>
        /// A null flag on the text property reads as unchecked.
        /// </summary>
        public bool IsTextBoxFixedWidth => _textProperty.IsTextBoxFixedWidth ?? default;
        public bool IsTextBoxFixedHeight => _textProperty.IsTextBoxFixedHeight ?? default;
        public bool IsTextBoxWrapText => _textProperty.IsTextBoxWrapText ?? default;

        #endregion

        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            // The check state ignores IsEnabled.
            get => GetTextBox();
            set => SetTextBox();
        }

        public bool IsEnabled { get; set; }

        #endregion

        public TextBoxNameItem(MenuBarViewModel.TextBoxName name, PtTextObjectProperty textProperty)
        {
            _textProperty = textProperty;
            TextBoxName = name;
        }

        public void TextPropertyChanged()
        {
            RaisePropertyChanged(null);
        }

        #region SetTextBoxメソッド

        private bool GetTextBox()
        {
            return TextBoxName switch
            {
                MenuBarViewModel.TextBoxName.FixWidth => IsTextBoxFixedWidth,
                MenuBarViewModel.TextBoxName.FixHeight => IsTextBoxFixedHeight,
                MenuBarViewModel.TextBoxName.WrapText => IsTextBoxWrapText,

                _ => false,
            };
        }

        /// <summary>
        /// The assigned value is ignored; each flag is flipped from the current IsChecked, and the
        /// three flags do not affect one another.
        /// </summary>
        private void SetTextBox()
        {
            switch (TextBoxName)
            {
                case MenuBarViewModel.TextBoxName.FixWidth:
                    _textProperty.IsTextBoxFixedWidth = !IsChecked;
                    break;

                case MenuBarViewModel.TextBoxName.FixHeight:
                    _textProperty.IsTextBoxFixedHeight = !IsChecked;
                    break;

                case MenuBarViewModel.TextBoxName.WrapText:
                    _textProperty.IsTextBoxWrapText = !IsChecked;
                    break;
            }
        }

        #endregion
    }
    /// <summary>
    /// A recent-file entry holding the full path it was created with.
    /// </summary>
    internal class RecentFile
    {
        #region ファイルパス

        public string FilePath { get; }

        /// <summary>
        /// The menu shows the file name only; OpenFileCommand takes the full path.
        /// </summary>
        public string FileName => System.IO.Path.GetFileName(FilePath);

        #endregion

        public RecentFile(string filePath)
        {
            FilePath = filePath;
        }
    }

    /// <summary>
    /// An image-adjustment menu entry of one of three kinds: a plain command, a parent with
    /// Brightness or Contrast children, or a child that resets or steps the value.
    /// </summary>
    internal class ImageMenu : BindableBase
    {
        private readonly PtImageObjectProperty _imageProperty;
        /// <summary>
        /// Set only by the step/reset constructor; it is null for plain commands and parents, which
        /// keeps their IsChecked false.
        /// </summary>
        private readonly MenuBarViewModel.ImageCtrlType? _ctrlType;

        public string Header { get; }

        public DelegateCommand? Command { get; }

        /// <summary>
        /// Only the Brightness and Contrast parents have children; the other entries keep null.
        /// </summary>
        public ObservableCollection<ImageMenu>? Children { get; }

        /// <summary>
        /// A child item shows as checked when the current value is the default (0) and it is the
        /// UseDefault item.
        /// </summary>
        public bool IsChecked
            => _ctrlType is not null && Header == MenuBarViewModel.ImageCtrlName.UseDefault.ToString() && CurrentValue == 0;

        /// <summary>
        /// Any type other than Brightness reads Contrast.
        /// </summary>
        private int CurrentValue
            => _ctrlType == MenuBarViewModel.ImageCtrlType.Brightness ? _imageProperty.Brightness : _imageProperty.Contrast;

        /// <summary>
        /// A plain command entry with no children and no check state.
        /// </summary>
        public ImageMenu(PtImageObjectProperty imageProperty, string header, Action command)
        {
            _imageProperty = imageProperty;
            Header = header;
            Command = new DelegateCommand(command);
        }

        /// <summary>
        /// The header is the name of an ImageCtrlName value: UseDefault sets 0, Up and Down step the
        /// value by 10.
        /// </summary>
        public ImageMenu(PtImageObjectProperty imageProperty, string header, MenuBarViewModel.ImageCtrlType ctrlType)
        {
            _imageProperty = imageProperty;
            Header = header;
            _ctrlType = ctrlType;
            // Enum.Parse throws if the header is not a name of ImageCtrlName, so this constructor
            // only accepts those names.
            var name = Enum.Parse<MenuBarViewModel.ImageCtrlName>(header);
            // CurrentValue is read when the command runs, not when it is built. With brightness at
            // 20, Up sets 30; Down from 0 sets -10, since no range is enforced. Any name other
            // than Up or Down resets to 0.
            Command = new DelegateCommand(() => SetValue(name switch
            {
                MenuBarViewModel.ImageCtrlName.Up => CurrentValue + 10,
                MenuBarViewModel.ImageCtrlName.Down => CurrentValue - 10,
                _ => 0,
            }));
        }

        /// <summary>
        /// A parent entry with no command; only its children act.
        /// </summary>
        public ImageMenu(PtImageObjectProperty imageProperty, string header, ObservableCollection<ImageMenu> children)
        {
            _imageProperty = imageProperty;
            Header = header;
            Children = children;
        }

        /// <summary>
        /// Writes to Brightness or Contrast, following the same split as CurrentValue.
        /// </summary>
        private void SetValue(int value)
        {
            if (_ctrlType == MenuBarViewModel.ImageCtrlType.Brightness)
                _imageProperty.Brightness = value;
            else
                _imageProperty.Contrast = value;
        }

        public void ImagePropertyChanged()
        {
            RaisePropertyChanged(null);
        }
    }

    /// <summary>
    /// A date/time menu entry whose header text decides both what it does and when it shows
    /// checked.
    /// </summary>
    internal class DateTimeMenu : BindableBase
    {
        private readonly PtDateTimeObjectProperty _dateTimeProperty;
        private readonly DateTimeType? _dateOrTime;
        /// <summary>
        /// -1 marks entries that are not format children, which keeps the format test in IsChecked
        /// false for them.
        /// </summary>
        private readonly int _formatIndex = -1;

        public string Header { get; }

        public DelegateCommand? Command { get; }

        /// <summary>
        /// "Date Format" and "Time Format" hold one child per format; every other entry has none.
        /// </summary>
        public ObservableCollection<DateTimeMenu> Children { get; } = new ObservableCollection<DateTimeMenu>();

        /// <summary>
        /// The three fixed headers test their own flags. Anything else, including the format
        /// parents and separators, is checked only when it is a format child whose mode and index
        /// both match, e.g. the third date format when DateOrTime is Date and FormatIndex is 2.
        /// </summary>
        public bool IsChecked => Header switch
        {
            "Date" => _dateTimeProperty.DateOrTime == DateTimeType.Date,
            "Time" => _dateTimeProperty.DateOrTime == DateTimeType.Time,
            "Auto (Date/Time printed)" => _dateTimeProperty.IsPrintCurrentDateTime,
            _ => _formatIndex >= 0 && _dateTimeProperty.DateOrTime == _dateOrTime && _dateTimeProperty.FormatIndex == _formatIndex,
        };

        /// <summary>
        /// An empty header is a separator and gets no command.
        /// </summary>
        public DateTimeMenu(PtDateTimeObjectProperty dateTimeProperty, string header)
        {
            _dateTimeProperty = dateTimeProperty;
            Header = header;
            // Headers not listed here, such as the empty separator, get a null Command and no
            // children.
            switch (header)
            {
                case "Date":
                    Command = new DelegateCommand(() => _dateTimeProperty.DateOrTime = DateTimeType.Date);
                    break;
                case "Time":
                    Command = new DelegateCommand(() => _dateTimeProperty.DateOrTime = DateTimeType.Time);
                    break;
                case "Auto (Date/Time printed)":
                    Command = new DelegateCommand(() => _dateTimeProperty.IsPrintCurrentDateTime = !_dateTimeProperty.IsPrintCurrentDateTime);
                    break;
                case "Date Format":
                    // Each child records its position in the list as its format index, so list
                    // order must match what FormatIndex expects.
                    Children.AddRange(dateTimeProperty.DateFormatList.Select((f, i) => new DateTimeMenu(dateTimeProperty, f.Name, DateTimeType.Date, i)));
                    break;
                case "Time Format":
                    Children.AddRange(dateTimeProperty.TimeFormatList.Select((f, i) => new DateTimeMenu(dateTimeProperty, f.Name, DateTimeType.Time, i)));
                    break;
            }
        }

        /// <summary>
        /// Builds a format child, used only by the "Date Format" and "Time Format" parents.
        /// </summary>
        private DateTimeMenu(PtDateTimeObjectProperty dateTimeProperty, string header, DateTimeType dateOrTime, int formatIndex)
        {
            _dateTimeProperty = dateTimeProperty;
            Header = header;
            _dateOrTime = dateOrTime;
            _formatIndex = formatIndex;
            // The mode is switched first, because switching rebuilds the format list and resets
            // the index.
            Command = new DelegateCommand(() =>
            {
                _dateTimeProperty.DateOrTime = dateOrTime;
                _dateTimeProperty.FormatIndex = formatIndex;
            });
        }

        /// <summary>
        /// Format children are separate objects, so calling this on a parent does not refresh their
        /// check marks.
        /// </summary>
        public void DateTimePropertyChanged()
        {
            RaisePropertyChanged(null);
        }
    }

    /// <summary>
    /// One fill-pattern choice, selected by pattern id on the shared drawing property.
    /// </summary>
    internal class FillPattern : BindableBase
    {
        private readonly DrawingProperty _drawingProperty;

        public FillPatternDisplayObject Pattern { get; }

        #region IsChecked変更通知プロパティ

        public bool IsChecked
        {
            // Checked when the drawing's current pattern id equals this pattern's id, so only the
            // matching pattern shows a mark.
            get => _drawingProperty.FillPatternId == Pattern.PatternId;
            // The assigned value is ignored; any set selects this pattern, giving radio-button
            // behaviour.
            set => _drawingProperty.FillPatternId = Pattern.PatternId;
        }

        #endregion

        public FillPattern(DrawingProperty drawingProperty, FillPatternDisplayObject pattern)
        {
            _drawingProperty = drawingProperty;
            Pattern = pattern;
        }

        public void DrawingPropertyChanged()
        {
            RaisePropertyChanged(null);
        }
    }

    /// <summary>
    /// A joined-field entry: the field name as header, with edit and delete items below it.
    /// </summary>
    internal class JoinedFieldMenu : BindableBase
    {
        public string Header { get; }

        public ObservableCollection<JoinedFieldMenuItem> Children { get; }

        /// <summary>
        /// The two commands are passed in, so one pair can serve every field; the field name
        /// carried by each child tells them which field to act on.
        /// </summary>
        public JoinedFieldMenu(string fieldName, DelegateCommand<string> setCommand, DelegateCommand<string> deleteCommand)
        {
            Header = fieldName;
            // Edit comes first and delete second, which fixes their order under the field's
            // header.
            Children = new ObservableCollection<JoinedFieldMenuItem>
            {
                new JoinedFieldMenuItem(fieldName, Properties.Resx.Resource.MBarDbJointFieldsEdit, setCommand),
                new JoinedFieldMenuItem(fieldName, Properties.Resx.Resource.MBarDbJointFieldsDelete, deleteCommand),
            };
        }
    }

    /// <summary>
    /// The command is run with FieldName as its parameter.
    /// </summary>
    internal class JoinedFieldMenuItem : BindableBase
    {
        public string FieldName { get; }

        public string Header { get; }

        public DelegateCommand<string> Command { get; }

        /// <summary>
        /// The command is stored as given, not copied, so items built from one DelegateCommand
        /// share its can-execute state.
        /// </summary>
        public JoinedFieldMenuItem(string fieldName, string header, DelegateCommand<string> command)
        {
            FieldName = fieldName;
            Header = header;
            Command = command;
        }
    }
}
