/*
 * Keeps a font property panel's bindable state in step with the text, date-time and table-cell
 * objects selected on a label, and writes the user's edits back to those objects.
 * SubscribeSelectedObjectChanged and SubscribeEditingTextChanged attach handlers that read the
 * selection back into the backing fields. The handlers then raise one PropertyChanged(null) while
 * _IsUpdating is set, so setters called during that refresh do not write values back. Setters call
 * the Change* methods, most of which register an undo point, apply the edit to every extracted
 * font wrapper, request a rerender and read the selection again. Font sizes are held on objects as
 * integer tenths of a point. Nothing is edited until SubscribeSelectedObjectChanged has supplied
 * the handler, and Dispose detaches what it attached.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Threading;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

public class PtFontObjectProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Values are cast to int for SetTextUnderLine and turned back with ToEnumOrNull, so the
    /// numbers must match what the font property stores.
    /// </summary>
    public enum UnderLineStyle
    {
        None = 0,
        Single = 1,
        Double = 2
    }

    /// <summary>
    /// Cast to int for SetTextStrikeout and read back with ToEnumOrNull; the numbering must match
    /// the stored strikeout value.
    /// </summary>
    public enum StrikeThroughLineStyle
    {
        None = 0,
        Single = 1,
        Double = 2
    }

    /// <summary>
    /// Turned into the object's FontEffect with FontEffectEnumUtil.ToPtFontEffect and read back
    /// with ToEffectStyleOrNull; Reversal is the only value that enables background fill and brush
    /// colour.
    /// </summary>
    public enum EffectStyle
    {
        NoEffect = 0,
        ShadowLight = 1,
        Shadow = 2,
        Horizontal = 3,
        Outline = 4,
        Surround = 5,
        FrameOut = 6,
        Reversal = 7
    }

    /// <summary>
    /// Upper and lower limits for the stepping in GetOneSizeLargerFontSize and
    /// GetOneSizeSmallerFontSize; typed values are not clamped to them.
    /// </summary>
    public const float MaxFontSize = 999.9f;
    public const float MinFontSize = 1.0f;
    /// <summary>
    /// Step sizes used outside FontSizeList: 16 above its largest entry (144) and 1 below its
    /// smallest entry (5).
    /// </summary>
    public const float FontSizeLargeStepper = 16.0f;
    public const float FontSizeSmallStepper = 1.0f;

    /// <summary>
    /// True only while UpdateProperties or UpdatePropertiesFromCellTextDefaults raises
    /// PropertyChanged(null). Setters that bindings call in that window skip their Change* call, so
    /// reading the state does not register undo points or edit objects.
    /// </summary>
    private bool _IsUpdating;

    private string? _fontName;

    public string FontName
    {
        get => _fontName;
        set
        {
            // Null, empty and unchanged names are ignored without raising PropertyChanged.
            if (string.IsNullOrEmpty(value) || Equals(_fontName, value)) return;

            if (!_IsUpdating)
            {
                ChangeFontName(value);
                RaisePropertyChanged();
            }

            // Runs even during a refresh and reads the field, not value; after ChangeFontName the
            // field holds what the selection reports.
            UpdateFontStyleList(_fontName);
        }
    }

    public ObservableCollectionExtended<string> FontNameList { get; } = new();

    /// <summary>
    /// Installed names of the printer fonts. LoadFontList builds it, and LoadDisplayPrinterFontList
    /// adds or removes the Misugi entry.
    /// </summary>
    public HashSet<string?> DisplayPrinterFontList = new();

    private bool _isPrinterFontChecked;

    public bool IsPrinterFontChecked
    {
        get => _isPrinterFontChecked;
        set
        {
            // Returning here also avoids a needless font-list reload.
            if (Equals(_isPrinterFontChecked, value))
                return;

            SetProperty(ref _isPrinterFontChecked, value);

            LoadFontNameList(value);

            RaisePropertyChanged(nameof(IsChangeFontStyleEnabled));
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// False only when the printer-font filter is on and a text edit has a partial selection. For
    /// example, filter on, editing, 2 of 5 characters selected gives false; the same with all 5
    /// selected gives true.
    /// </summary>
    public bool IsChangeFontStyleEnabled => !IsPrinterFontChecked || !IsCurrentStateEditingText || IsSelectAllOnEditingText;

    /// <summary>
    /// Filled from Lbx.GetFontList(false) in LoadFontList and empty before that.
    /// </summary>
    string[] _allFontList = [];

    /// <summary>
    /// Each name is looked up with FontUtil.FindFontNameInList; names not found in the installed
    /// list are left out of DisplayPrinterFontList.
    /// </summary>
    private readonly string[] _printerFontList =
    [
        "Helsinki",
        "Brussels",
        "Letter Gothic",
        "Misugi Gothic-M"
    ];

    /// <summary>
    /// Points as a double; ToFontSize turns the stored tenths back into points.
    /// </summary>
    private double? _fontSize;

    public double? FontSize
    {
        get => _fontSize;
        set
        {
            // A null, negative or unchanged value is rejected, but PropertyChanged is still raised
            // so the bound control reads the stored value again instead of keeping the rejected
            // text.
            if (!value.HasValue || value.Value < 0 || Equals(_fontSize, value.Value))
            {
                RaisePropertyChanged();
                return;
            }

            if (!_IsUpdating)
            {
                ChangeFontSize(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Also the ladder for one-step resizing. The stepping methods treat [0] and [^1] as its ends,
    /// and their FirstOrDefault and LastOrDefault searches need the entries in ascending order.
    /// </summary>
    public ObservableCollection<int> FontSizeList { get; } =
    [
        5, 6, 7, 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 28, 32, 36, 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120, 128, 136, 144
    ];

    private string? _fontStyle;

    public string? FontStyle
    {
        get => _fontStyle;
        set
        {
            if (Equals(_fontStyle, value)) return;

            // An empty style is rejected and the binding is refreshed so the control shows the
            // stored style again.
            if (string.IsNullOrEmpty(value))
            {
                RaisePropertyChanged();
                return;
            }

            if (!_IsUpdating)
            {
                ChangeFontStyle(value);
                RaisePropertyChanged();
            }
        }
    }

    public ObservableCollection<string> FontStyleList { get; } = new();

    private bool? _isBold;

    public bool? IsBold
    {
        get => _isBold;
        set
        {
            // A null value (the checkbox's indeterminate state) is ignored, so a mixed selection
            // cannot be written as null.
            if (Equals(_isBold, value) || !value.HasValue) return;

            if (!_IsUpdating)
            {
                ChangeBold(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    private bool? _isItalic;

    public bool? IsItalic
    {
        get => _isItalic;
        set
        {
            if (Equals(_isItalic, value) || !value.HasValue) return;

            if (!_IsUpdating)
            {
                ChangeItalic(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    private bool? _isUnderLine;

    public bool? IsUnderLine
    {
        get => _isUnderLine;
        set
        {
            if (Equals(_isUnderLine, value) || !value.HasValue) return;

            if (!_IsUpdating)
            {
                ChangeUnderLine(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    private UnderLineStyle? _underLine;

    public UnderLineStyle? UnderLine
    {
        get => _underLine;
        set
        {
            // There is no equality check, so choosing the style already shown still runs
            // ChangeUnderLineStyle and registers an undo point.
            if (!value.HasValue) return;

            if (!_IsUpdating)
            {
                ChangeUnderLineStyle(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    private StrikeThroughLineStyle? _strikeThroughLine;

    public StrikeThroughLineStyle? StrikeThroughLine
    {
        get => _strikeThroughLine;
        set
        {
            if (!value.HasValue) return;

            if (!_IsUpdating)
            {
                ChangeStrikeThroughLineStyle(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    private EffectStyle? _effect;

    public EffectStyle? Effect
    {
        get => _effect;
        set
        {
            if (!value.HasValue) return;

            if (!_IsUpdating)
            {
                ChangeEffectStyle(value.Value);
                RaisePropertyChanged();
            }
        }
    }

    private bool? _isBackgroundFillChecked;

    public bool? IsBackgroundFillChecked
    {
        get => _isBackgroundFillChecked;
        set
        {
            if (Equals(_isBackgroundFillChecked, value)) return;

            // The value is applied only when fill is editable and not null; otherwise the field is
            // left as it was. ChangeBackgroundFill stores the field and raises the change itself.
            if (!_IsUpdating && _isBackgroundFillEditable && value.HasValue)
            {
                ChangeBackgroundFill(value.Value);
            }
        }
    }

    /// <summary>
    /// Set by UpdateBackgroundFillState and cleared by UpdatePropertiesFromCellTextDefaults; its
    /// getter is refreshed by their PropertyChanged(null).
    /// </summary>
    private bool _isBackgroundFillEditable;

    public bool IsBackgroundFillEditable => _isBackgroundFillEditable;

    /// <summary>
    /// Both flags derive from _effect. A mixed selection (null _effect) makes the brush colour not
    /// editable and the background colour editable.
    /// </summary>
    public bool IsBrushColorEditable => _effect == EffectStyle.Reversal;

    public bool IsBackgroundColorEditable => _effect != EffectStyle.Reversal
                                              && _effect != EffectStyle.Horizontal
                                              && _effect != EffectStyle.FrameOut;

    /// <summary>
    /// Raised by ChangeFontName when a multi-byte date-time object ends up with a font name
    /// different from the one requested.
    /// </summary>
    public event Action? FontAutoChangeRequested;

    /// <summary>
    /// These stay null until SubscribeSelectedObjectChanged, SubscribeEditingTextChanged and
    /// SetUndoManager are called; several members below dereference the object handler with no
    /// check.
    /// </summary>
    private LbxViewBase.Wpf.Models.ILbxObjectHandler? _lbxObjectHandler;
    private LbxViewBase.Wpf.Models.IEditTextObjectHandler? _editTextObjectHandler;
    private LbxViewBase.Wpf.Models.IUndoManager? _undoManager;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly CompositeDisposable _disposables = new();

    public PtFontObjectProperty(IApplicationInfoService applicationInfoService)
    {
        _applicationInfoService = applicationInfoService;
    }

    /// <summary>
    /// The order matters. The handler is stored before LoadFontList, because
    /// LoadDisplayPrinterFontList reads it. Event detachment is registered in _disposables so
    /// Dispose undoes all four subscriptions.
    /// </summary>
    public void SubscribeSelectedObjectChanged(LbxViewBase.Wpf.Models.ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;

        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.ObjectResizeStop += SelectedObjectResizeStopHandler;
        _lbxObjectHandler.LabelSizeMayChanged += LabelSizeMayChanged;

        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.ObjectResizeStop -= SelectedObjectResizeStopHandler;
            _lbxObjectHandler.LabelSizeMayChanged -= LabelSizeMayChanged;
        }));

        LoadFontList(handler);

        // Re-raises IsChangeFontStyleEnabled when the handler's CurrentState changes, because that
        // flag depends on the text-editing state.
        _lbxObjectHandler
            .ObserveProperty(x => x.CurrentState)
            .Subscribe(_ => RaisePropertyChanged(nameof(IsChangeFontStyleEnabled)))
            .AddTo(_disposables);
    }

    public void SubscribeEditingTextChanged(IEditTextObjectHandler handler)
    {
        _editTextObjectHandler = handler;

        // With true, ObserveProperty emits the current value at once. DistinctUntilChanged with
        // CaretSelectionInfoComparer lets only changes the comparer treats as different refresh
        // the panel.
        _editTextObjectHandler.ObserveProperty(x => x.CaretSelectionInfo, true).ToReactiveProperty(null, ReactivePropertyMode.DistinctUntilChanged, new CaretSelectionInfoComparer())
            .Subscribe(_ => EditingTextSelectionChangedHandler())
            .AddTo(_disposables);
    }

    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    /// <summary>
    /// Each selected font moves one step up on its own, so 12 and 20 become 14 and 22. The undo
    /// point is registered even if no size changes.
    /// </summary>
    public void LargerFontSize()
    {
        if (_lbxObjectHandler is null) return;

        _undoManager?.RegisterUndoPoint();

        var hasChanged = false;
        // Both scopes stay open until every font has been changed. The cable helper receives the
        // selected cable objects before any size is altered.
        using (_lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells())
        using (new CableWrapObjectsResizeHelper(_lbxObjectHandler.GetSelectedPtObjs().OfType<ICableObj>()))
        {
            foreach (var font in ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs()))
            {
                var oneSizeLargerFontSize = GetOneSizeLargerFontSize(font);

                // Compares tenths of a point; a font already at 999.9 steps to 999.9 and is not
                // counted as changed.
                if (font.GetFontProperty().FontSize != oneSizeLargerFontSize)
                {
                    font.SetFontSize(oneSizeLargerFontSize);
                    hasChanged = true;
                }
            }
        }

        // The panel, cell sizes and IME font are refreshed only when at least one object changed.
        if (hasChanged)
        {
            UpdatePropertiesFromSelectedTextObject();
            NotifyFontSizeChanged();
            _editTextObjectHandler?.SetImeFont();
        }
    }

    /// <summary>
    /// Mirrors LargerFontSize with GetOneSizeSmallerFontSize; for example 14 becomes 12 and 5
    /// becomes 4.
    /// </summary>
    public void SmallerFontSize()
    {
        if (_lbxObjectHandler is null) return;

        _undoManager?.RegisterUndoPoint();

        var hasChanged = false;
        using (_lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells())
        using (new CableWrapObjectsResizeHelper(_lbxObjectHandler.GetSelectedPtObjs().OfType<ICableObj>()))
        {
            foreach (var font in ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs()))
            {
                var oneSizeSmallerFontSize = GetOneSizeSmallerFontSize(font);

                if (font.GetFontProperty().FontSize != oneSizeSmallerFontSize)
                {
                    font.SetFontSize(oneSizeSmallerFontSize);
                    hasChanged = true;
                }
            }
        }

        if (hasChanged)
        {
            UpdatePropertiesFromSelectedTextObject();
            NotifyFontSizeChanged();
            _editTextObjectHandler?.SetImeFont();
        }
    }

    /// <summary>
    /// Points to tenths, rounding half up for positive sizes: 10.54 gives 105.4 + 0.5 = 105.9,
    /// which truncates to 105; 12 gives 120.
    /// </summary>
    private int ToPtFontSize(double fontsize)
    {
        return (int)(fontsize * 10 + 0.5);
    }

    /// <summary>
    /// Tenths back to points (105 becomes 10.5), with null passed through for a mixed selection.
    /// </summary>
    private float? ToFontSize(int? fontsize)
    {
        if (fontsize is null)
            return null;

        return fontsize.Value / 10.0f;
    }

    private float ToFontSize(int fontsize)
    {
        return fontsize / 10.0f;
    }

    /// <summary>
    /// Below 4 pt it adds 1 (2.5 becomes 3.5). From 144 pt it adds 16 up to 999.9 (144 becomes 160,
    /// 990 becomes 999.9). Otherwise it takes the next larger list entry (4.5 becomes 5, 12 becomes
    /// 14).
    /// </summary>
    int GetOneSizeLargerFontSize(FontPropertyObjectWrapper wrapper)
    {
        var currentFontSize = ToFontSize(wrapper.GetFontProperty().FontSize);

        float nextFontSize;
        if (currentFontSize < FontSizeList[0] - FontSizeSmallStepper)
        {
            // Less than minimum list size
            nextFontSize = currentFontSize + FontSizeSmallStepper;
        }
        else if (currentFontSize >= FontSizeList[^1])
        {
            // Greater than maximum list size
            nextFontSize = Math.Min(currentFontSize + FontSizeLargeStepper, MaxFontSize);
        }
        else
        {
            // The current size is below 144 here, so a larger entry always exists and the default
            // 0 is never returned.
            nextFontSize = FontSizeList.FirstOrDefault(c => c > currentFontSize);
        }

        return ToPtFontSize(nextFontSize);
    }

    /// <summary>
    /// Above 160 pt it subtracts 16 (200 becomes 184). At or below 5 pt it subtracts 1 down to 1 (5
    /// becomes 4, 1.5 becomes 1). Otherwise it takes the next smaller list entry (150 becomes 144,
    /// 5.5 becomes 5).
    /// </summary>
    int GetOneSizeSmallerFontSize(FontPropertyObjectWrapper wrapper)
    {
        var currentFontSize = ToFontSize(wrapper.GetFontProperty().FontSize);

        float nextFontSize;
        if (currentFontSize > FontSizeList[^1] + FontSizeLargeStepper)
        {
            // Greater than maximum list size
            nextFontSize = currentFontSize - FontSizeLargeStepper;
        }
        else if (currentFontSize <= FontSizeList[0])
        {
            // Less than minimum list size
            nextFontSize = Math.Max(currentFontSize - FontSizeSmallStepper, MinFontSize);
        }
        else
        {
            // The current size is above 5 here, so a smaller entry always exists.
            nextFontSize = FontSizeList.LastOrDefault(c => c < currentFontSize);
        }

        return ToPtFontSize(nextFontSize);
    }

    /// <summary>
    /// Applies process to every extracted font wrapper under one undo point. It does not refresh
    /// the panel, so each caller calls UpdatePropertiesFromSelectedTextObject afterwards.
    /// </summary>
    private void EditFontProperty(Action<FontPropertyObjectWrapper> process, bool changesFontSize = false)
    {
        if (_lbxObjectHandler is null) return;

        _undoManager?.RegisterUndoPoint();

        using (_lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells())
        using (new CableWrapObjectsResizeHelper(_lbxObjectHandler.GetSelectedPtObjs().OfType<ICableObj>()))
        {
            ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs()).ForEach(process);
        }

        // Size edits go through NotifyFontSizeChanged so table cells holding date-time objects can
        // be resized; other edits only call SetModified(false).
        if (changesFontSize)
        {
            NotifyFontSizeChanged();
        }
        else
        {
            _lbxObjectHandler.SetModified(false);
        }

        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// Only reached after a caller has checked that the handler is set. It resizes cell objects
    /// when cells are selected and the selection contains a date-time object, and otherwise calls
    /// SetModified(false).
    /// </summary>
    private void NotifyFontSizeChanged()
    {
        if (_lbxObjectHandler.SelectedCells.Count > 0 && _lbxObjectHandler.GetSelectedPtObjs().OfType<IDateTimeObj>().Any())
        {
            _lbxObjectHandler.UpdateCellObjsSize();
        }
        else
        {
            _lbxObjectHandler.SetModified(false);
        }
    }

    /// <summary>
    /// Needs the handler to be set. It records each multi-byte-format date-time object with its
    /// font, applies the new name to the whole selection, and restores a multi-byte previous font
    /// on any such object whose name now differs from the request.
    /// </summary>
    private void ChangeFontName(string? fontname)
    {
        var previousFonts = _lbxObjectHandler.GetSelectedPtObjs()
            .OfType<IDateTimeObj>()
            .Where(DateTimeFontUtil.CurrentFormatContainsMultiByteCode)
            .Select(obj => (obj, obj.GetFontProperty().FontName))
            .ToList();

        _lbxObjectHandler.SetDefaultFontName(fontname);

        EditFontProperty(p => p.SetFontName(fontname));

        // Compared without regard to case, so "Arial" and "arial" count as the same font.
        var replaceTargetId = previousFonts
            .Where(x => !string.Equals(x.obj.GetFontProperty().FontName, fontname, StringComparison.OrdinalIgnoreCase))
            .ToList();

        var isRerenderRequired = false;
        foreach (var (dateTimeObj, previousFontName) in replaceTargetId)
        {
            if (FontUtil.IsMultiByteFont(previousFontName))
            {
                dateTimeObj.SetFontName(previousFontName);
                isRerenderRequired = true;
            }
        }

        if (isRerenderRequired)
        {
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        UpdatePropertiesFromSelectedTextObject();
        _editTextObjectHandler?.SetImeFont();

        // The event is raised for every mismatch, including ones whose previous font was not
        // multi-byte and so was not restored.
        if (replaceTargetId.Count > 0)
        {
            FontAutoChangeRequested?.Invoke();
        }
    }

    private void ChangeFontSize(double fontSize)
    {
        // Passes true so NotifyFontSizeChanged runs; 10.5 pt is stored as 105.
        EditFontProperty(p => p.SetFontSize(ToPtFontSize(fontSize)), true);

        UpdatePropertiesFromSelectedTextObject();
        _editTextObjectHandler?.SetImeFont();
    }

    private void ChangeFontStyle(string fontStyle)
    {
        EditFontProperty(p => p.SetFontStyle(fontStyle));

        UpdatePropertiesFromSelectedTextObject();
        _editTextObjectHandler?.SetImeFont();
    }

    private void ChangeBold(bool isBold)
    {
        EditFontProperty(p => p.SetBold(isBold));

        UpdatePropertiesFromSelectedTextObject();
        _editTextObjectHandler?.SetImeFont();
    }

    private void ChangeItalic(bool isItalic)
    {
        EditFontProperty(p => p.SetItalic(isItalic));

        UpdatePropertiesFromSelectedTextObject();
        _editTextObjectHandler?.SetImeFont();
    }

    private void ChangeUnderLine(bool isUnderLine)
    {
        // The checkbox maps to Single (1) or None (0). Underline and strikeout edits do not call
        // SetImeFont.
        EditFontProperty(p => p.SetTextUnderLine(isUnderLine ? 1 : 0));

        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeUnderLineStyle(UnderLineStyle style)
    {
        EditFontProperty(p => p.SetTextUnderLine((int)style));

        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeStrikeThroughLineStyle(StrikeThroughLineStyle style)
    {
        EditFontProperty(p => p.SetTextStrikeout((int)style));

        UpdatePropertiesFromSelectedTextObject();
    }

    /// <summary>
    /// Does not go through EditFontProperty, because the effect may apply only to the selected
    /// characters of the text being edited and the fill must change in the same scope. It calls
    /// SetModified(false) even for size-neutral edits.
    /// </summary>
    private void ChangeEffectStyle(EffectStyle style)
    {
        if (_lbxObjectHandler is null) return;

        _undoManager?.RegisterUndoPoint();

        using (_lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells())
        using (new CableWrapObjectsResizeHelper(_lbxObjectHandler.GetSelectedPtObjs().OfType<ICableObj>()))
        {
            ApplyEffectToTarget(style);

            // Reversal gets each font's reversal fill; any other effect clears background fill.
            if (style == EffectStyle.Reversal)
            {
                ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs())
                    .ForEach(font => font.ApplyReversalFill(_lbxObjectHandler.Lbx));
            }
            else
            {
                ApplyBackgroundFill(false);
            }
        }

        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;

        UpdatePropertiesFromSelectedTextObject();
    }

    /// <summary>
    /// A nonzero media id means multicolour. With no handler the comparison is null != 0, so the
    /// result is true.
    /// </summary>
    private bool IsMulticolorMedia()
    {
        return _lbxObjectHandler?.Lbx.MulticolorMediaId != 0;
    }

    private void ApplyEffectToTarget(EffectStyle style)
    {
        // A partial selection inside the text being edited takes the effect on that text object
        // only; otherwise all extracted fonts get it.
        if (IsCurrentStateEditingText && !IsSelectAllOnEditingText)
        {
            if (_lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault() is ITextObj textObj)
            {
                ApplyEffectToEditingText(textObj, style);
                return;
            }
        }

        ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs()).ForEach(p =>
            p.SetFontEffect(FontEffectEnumUtil.ToPtFontEffect(style)));
    }

    /// <summary>
    /// Reversal always covers the whole text. For other effects, a partial reversal is first
    /// cleared across the whole text and the selection is restored. For example, with "ABCDEF",
    /// selection 2 to 4 and Outline chosen: select 0 to 6 and set NoEffect, restore 2 to 4, then
    /// set Outline.
    /// </summary>
    private void ApplyEffectToEditingText(ITextObj textObj, EffectStyle style)
    {
        var targetEffect = FontEffectEnumUtil.ToPtFontEffect(style);
        var isTargetReversal = style == EffectStyle.Reversal;
        var hasPartialEffect = textObj.GetFontProperty().Effect == FontEffect.PartiallyReversal;

        if (isTargetReversal)
        {
            SetEffectToWholeText(textObj, targetEffect);
            return;
        }

        if (hasPartialEffect)
        {
            // Clear effect to whole text while preserving selection
            var start = textObj.SelectionStart;
            var end = textObj.SelectionEnd;
            SetEffectToWholeText(textObj, FontEffect.NoEffect);
            textObj.SelectionStart = start;
            textObj.SelectionEnd = end;
        }

        textObj.SetFontEffect(targetEffect);
    }

    /// <summary>
    /// Leaves the selection covering the whole text.
    /// </summary>
    private static void SetEffectToWholeText(ITextObj textObj, FontEffect effect)
    {
        textObj.SelectionStart = 0;
        textObj.SelectionEnd = textObj.Text.Length;
        textObj.SetFontEffect(effect);
    }

    private void ChangeBackgroundFill(bool enable)
    {
        if (_lbxObjectHandler is null) return;

        _undoManager?.RegisterUndoPoint();

        ApplyBackgroundFill(enable);

        // The setter does not store the value, so it is stored here and raised explicitly.
        _isBackgroundFillChecked = enable;
        RaisePropertyChanged(nameof(IsBackgroundFillChecked));

        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    private void ApplyBackgroundFill(bool enable)
    {
        if (_lbxObjectHandler is null) return;

        // When enabling, the fill uses the layout sheet's MonoInkColor; when disabling, the colour
        // passed is null.
        var inkColor = enable ? _lbxObjectHandler.Lbx.GetLayoutSheet().MonoInkColor : (System.Drawing.Color?)null;

        ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs())
            .ForEach(font => font.SetDrawFill(enable, inkColor));
    }

    public void Dispose()
    {
        // Detaches the handler events and reactive subscriptions; the handler references stay in
        // their fields.
        _disposables.Dispose();
    }

    public void RefreshFromSelectedObjects()
    {
        UpdatePropertiesFromSelectedTextObject();
    }

    /// <summary>
    /// Replaces FontStyleList only when the new sequence differs, so unchanged styles raise no
    /// Clear or AddRange notifications.
    /// </summary>
    private void UpdateFontStyleList(string? fontname)
    {
        if (_lbxObjectHandler is null || fontname is null) return;

        var fontStyles = _lbxObjectHandler.Lbx.GetFontStyleList(fontname);

        if (!FontStyleList.SequenceEqual(fontStyles))
        {
            FontStyleList.Clear();
            FontStyleList.AddRange(fontStyles);
        }
    }

    private void UpdatePropertiesFromSelectedTextObject()
    {
        if (_lbxObjectHandler is null) return;

        var fonts = ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs());
        // Defaults from preferences are shown only when no font object is selected and every
        // selected cell is empty. Any other empty selection goes to UpdateProperties with an empty
        // list.
        if (fonts.Count == 0 && IsEmptyCellSelected())
        {
            UpdatePropertiesFromCellTextDefaults();
            return;
        }

        UpdateProperties(fonts);
    }

    private bool IsEmptyCellSelected()
    {
        // With no cells selected the result is false; otherwise every cell must have no object.
        if (_lbxObjectHandler.SelectedCells.Count > 0)
        {
            return _lbxObjectHandler.SelectedCells.All(cell => cell.GetObject() is null);
        }

        return false;
    }

    /// <summary>
    /// Shows the preference defaults for new text in an empty cell. Each value is found by key, and
    /// a missing key leaves null. The style is the first style of the default font, and a size that
    /// does not parse becomes null. Background fill is unchecked and not editable.
    /// </summary>
    private void UpdatePropertiesFromCellTextDefaults()
    {
        var preference = _applicationInfoService.GetPreference();
        var items = preference.DefaultSettings.TextObject.Items.ToArray();

        _fontName = items.OfType<StringOption>().FirstOrDefault(item => item.Key == "FontName")?.Value;
        UpdateFontStyleList(_fontName);
        _fontStyle = FontStyleList.FirstOrDefault();

        var fontSizeOption = items.OfType<FontSizeOption>().FirstOrDefault(item => item.Key == "FontSize");
        _fontSize = double.TryParse(fontSizeOption?.Value, out var size) ? size : null;

        _isBold = items.OfType<BoolOption>().FirstOrDefault(item => item.Key == "Bold")?.Value;
        _isItalic = items.OfType<BoolOption>().FirstOrDefault(item => item.Key == "Italic")?.Value;

        _underLine = items.OfType<EnumOption<UnderLineStyle>>().FirstOrDefault(item => item.Key == "Underline")?.EnumValue;
        _isUnderLine = _underLine != UnderLineStyle.None;

        _strikeThroughLine = items.OfType<EnumOption<StrikeThroughLineStyle>>().FirstOrDefault(item => item.Key == "Strikethrough")?.EnumValue;

        _effect = items.OfType<EnumOption<EffectStyle>>().FirstOrDefault(item => item.Key == "TextDecoration")?.EnumValue;

        _isBackgroundFillChecked = false;
        _isBackgroundFillEditable = false;

        _IsUpdating = true;
        RaisePropertyChanged(null);
        _IsUpdating = false;
    }

    /// <summary>
    /// Each value is reduced over all wrappers with GetDistinctValueOrNull. The size goes back from
    /// tenths to points. The raw underline value gives both the on/off flag (nonzero) and the
    /// style.
    /// </summary>
    private void UpdateProperties(List<FontPropertyObjectWrapper> fonts)
    {
        _fontName = fonts.Select(x => x.GetFontProperty().FontName).GetDistinctValueOrNull();
        UpdateFontStyleList(_fontName);
        _fontSize = ToFontSize(fonts.Select(x => x.GetFontProperty().FontSize).GetDistinctValueOrNull());
        _fontStyle = fonts.Select(x => x.GetFontProperty().FontStyle).GetDistinctValueOrNull();
        _isBold = fonts.Select(x => x.GetFontProperty().Bold).GetDistinctValueOrNull();
        _isItalic = fonts.Select(x => x.GetFontProperty().Italic).GetDistinctValueOrNull();

        var underLineValue = fonts.Select(x => x.GetFontProperty().Underline).GetDistinctValueOrNull();
        if (underLineValue.HasValue)
        {
            _isUnderLine = underLineValue.Value != 0;
        }
        else
        {
            _isUnderLine = null;
        }

        var underlineStyle = fonts.Select(x => x.GetFontProperty().Underline).GetDistinctValueOrNull();
        _underLine = underlineStyle.ToEnumOrNull<UnderLineStyle>();

        var strikeThroughLineStyle = fonts.Select(x => x.GetFontProperty().Strikeout).GetDistinctValueOrNull();
        _strikeThroughLine = strikeThroughLineStyle.ToEnumOrNull<StrikeThroughLineStyle>();

        var effectStyle = fonts.Select(x => x.GetFontProperty().Effect).GetDistinctValueOrNull();
        _effect = effectStyle.ToEffectStyleOrNull();

        // Must run after _effect is set, because editability depends on the effect.
        UpdateBackgroundFillState(fonts);

        _IsUpdating = true;
        RaisePropertyChanged(null);
        _IsUpdating = false;
    }

    /// <summary>
    /// No fonts gives null and not editable. Otherwise the fill is checked only if every font has
    /// fill, and editable only for a single Reversal effect on media that is not multicolour.
    /// </summary>
    private void UpdateBackgroundFillState(List<FontPropertyObjectWrapper> fonts)
    {
        if (fonts.Count == 0)
        {
            _isBackgroundFillChecked = null;
            _isBackgroundFillEditable = false;
            return;
        }

        _isBackgroundFillChecked = fonts.All(f => f.HasFill());
        _isBackgroundFillEditable = _effect == EffectStyle.Reversal && !IsMulticolorMedia();
    }

    private void SelectedObjectChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        var fonts = ExtractPtFontObject(_lbxObjectHandler!.GetSelectedPtObjs());

        // Refreshes when at least one object is selected and all are font objects, or when the
        // first is a cable. A cable's cell text is added to fonts, so the counts differ for it. A
        // text object selected with one non-font object matches neither branch, and the panel
        // keeps its previous values.
        if ((fonts.Count > 0 && fonts.Count == _lbxObjectHandler.GetSelectedPtObjs().Count) ||
            (_lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault() is ICableObj))
        {
            UpdateProperties(fonts);
        }
        else if (fonts.Count == 0 && IsEmptyCellSelected())
        {
            UpdatePropertiesFromCellTextDefaults();
        }

        RaisePropertyChanged(nameof(IsChangeFontStyleEnabled));
    }

    private bool IsCurrentStateEditingText => _lbxObjectHandler!.IsTextEditingState;

    private bool IsSelectAllOnEditingText => UpdateSelectAllOnEditingText();

    /// <summary>
    /// True only while editing when the first selected text object has a nonempty selection as long
    /// as its text. "ABC" with "ABC" selected gives true, while empty text gives false.
    /// </summary>
    private bool UpdateSelectAllOnEditingText()
    {
        if (!IsCurrentStateEditingText)
            return false;

        if (_lbxObjectHandler!.GetSelectedPtObjs().FirstOrDefault() is ITextObj textObj)
        {
            // SelectedText.Length is based on the selected range, not on whole text
            return textObj.SelectedText.Length > 0 && textObj.SelectedText.Length == textObj.Text.Length;
        }

        return false;
    }

    private void EditingTextSelectionChangedHandler()
    {
        // Caret changes refresh the panel only when the first selected object is a text object.
        if (_lbxObjectHandler!.GetSelectedPtObjs().FirstOrDefault() is ITextObj)
        {
            UpdatePropertiesFromSelectedTextObject();
            RaisePropertyChanged(nameof(IsChangeFontStyleEnabled));
        }
    }

    private void SelectedObjectResizeStopHandler(object? sender, ObjectResizeEventArgs e)
    {
        // プロパティ更新：リサイズ完了時に選択状態の属性物件のフォント関連プロパティを再計算する。
        UpdatePropertiesFromSelectedTextObject();
    }

    private void LabelSizeMayChanged(object? sender, EventArgs e)
    {
        // プロパティ更新：テープサイズ変更に伴い、選択状態の属性物件のフォント関連プロパティを再計算する。
        UpdatePropertiesFromSelectedTextObject();
    }

    /// <summary>
    /// Keeps the text and date-time objects in selection order, then adds the text objects from the
    /// first selected cable's cells; date-time cell objects are not added. A null cell list is
    /// treated as empty. Each object is wrapped in a new FontPropertyObjectWrapper.
    /// </summary>
    private List<FontPropertyObjectWrapper> ExtractPtFontObject(IList<IPtObj> collection)
    {
        var flattenObjs = collection
            .Where(obj => obj is ITextObj or IDateTimeObj)
            .ToList();

        if (collection.FirstOrDefault(obj => obj is ICableObj) is ICableObj cableObj)
        {
            var cellObjs = cableObj.AsTableObj().GetAllCellObjects() ?? Array.Empty<IPtObj>();

            flattenObjs.AddRange(cellObjs.Where(obj => obj is ITextObj));
        }

        return flattenObjs.Select(obj => new FontPropertyObjectWrapper(obj)).ToList();
    }

    /// <summary>
    /// The order matters: _allFontList must be filled before the printer fonts are resolved against
    /// it and before the Misugi adjustment. FontNameList is appended to here, not cleared.
    /// </summary>
    private void LoadFontList(LbxViewBase.Wpf.Models.ILbxObjectHandler handler)
    {
        _allFontList = handler.Lbx.GetFontList(false);
        DisplayPrinterFontList = _printerFontList
            .Select(font => FontUtil.FindFontNameInList(font, _allFontList))
            .Where(font => font is not null)
            .Distinct()!
            .ToHashSet();

        LoadDisplayPrinterFontList();
        FontNameList.AddRange(_allFontList);
    }

    public void LoadFontNameList(bool isPrinterFontChecked)
    {
        // The list swap is queued on the dispatcher at Loaded priority, so FontName's
        // PropertyChanged below is raised before FontNameList changes.
        if (isPrinterFontChecked)
        {
            LoadDisplayPrinterFontList();
            Application.Current.Dispatcher.BeginInvoke(() => { FontNameList.ClearAndAddRange(DisplayPrinterFontList); }, DispatcherPriority.Loaded);
        }
        else
        {
            Application.Current.Dispatcher.BeginInvoke(() => { FontNameList.ClearAndAddRange(_allFontList); }, DispatcherPriority.Loaded);
        }

        RaisePropertyChanged(nameof(FontName));
    }

    public void LoadDisplayPrinterFontList()
    {
        // The Misugi entry is removed when the UI language is zh-Hans and PrinterUtil identifies
        // the current model as QL2; otherwise it is added back. If the font is not installed, the
        // set is left unchanged.
        var isPrinterFontChinese = _applicationInfoService.GetPreference().General.UILanguage == "zh-Hans" &&
                                   PrinterUtil.IsQL2Printer(_lbxObjectHandler!.Lbx.CurrentModelName);

        var misugiGothicM = FontUtil.FindFontNameInList("Misugi Gothic-M", _allFontList);
        if (misugiGothicM is null)
            return;

        if (isPrinterFontChinese)
        {
            DisplayPrinterFontList.Remove(misugiGothicM);
        }
        else
        {
            DisplayPrinterFontList.Add(misugiGothicM);
        }
    }
}
