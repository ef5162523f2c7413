/*
 * Keeps one set of text-format values (alignment, vertical writing, spacing, text-box sizing) in
 * step with whatever text and date-time objects are selected. Each setter ignores null or
 * unchanged input. Otherwise it applies the value to every selected text object through
 * EditTextObject, re-reads all values from the selection, and only then stores the new value.
 * Selection changes on the object handler's two collections and caret changes in the editing-text
 * handler also trigger that re-read. UpdateProperties merges the values of many objects into one,
 * and empty selected cells fall back to preference defaults. SubscribeSelectedObjectChanged must
 * run first, since edits and refreshes do nothing without the handler, and Dispose detaches every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using LbxViewBase.Wpf.Util;
using Prism.Mvvm;
using LbxViewBase.Wpf.Models;
using static PrinoRa.Wpf.Models.DefaultSettings;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// The optional service is only used for empty-cell defaults; without it IsEmptyCellSelected is
/// always false, so those defaults are never loaded.
/// </summary>
public class PtTextObjectProperty
(
    IApplicationInfoService? applicationInfoService = null
) : BindableBase, IDisposable
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Justify,
        Equal
    }
    private HorizontalAlignment? _hAlignment = null;
    public HorizontalAlignment? HAlignment
    {
        get => _hAlignment;
        set
        {
            // Null, which the refresh methods can store when the selection has no single value, is
            // never written back to the objects.
            if (Equals(_hAlignment, value)) return;
            if (value == null) return;
            // The change and the refresh run before SetProperty. If the refresh already stored the
            // same value, SetProperty sees no change and raises nothing more, because the refresh
            // has already notified every property.
            ChangeHorizontalAlignment(value.Value);
            SetProperty(ref _hAlignment, value);
        }
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
    private VerticalAlignment? _vAlignment = null;
    public VerticalAlignment? VAlignment
    {
        get => _vAlignment;
        set
        {
            if (Equals(_vAlignment, value)) return;
            if (value == null) return;
            ChangeVerticalAlignment(value.Value);
            SetProperty(ref _vAlignment, value);
        }
    }
    private bool? _isVertical = null;
    public bool? IsVertical
    {
        get => _isVertical;
        set
        {
            if (Equals(_isVertical, value)) return;
            if (value == null) return;
            ChangeVertical(value.Value);
            SetProperty(ref _isVertical, value);
        }
    }
    private bool _isKumimoji = false;
    public bool IsKumimoji
    {
        get => _isKumimoji;
        set
        {
            if (Equals(_isKumimoji, value)) return;
            // The new value is not passed on; SetTextKumimoji receives the object handler and
            // decides the result itself.
            ChangeKumimoji();
            SetProperty(ref _isKumimoji, value);
        }
    }
    private bool _isKumimojiEnabled = false;
    /// <summary>
    /// Read-only and set only by the refresh methods, which announce it through
    /// RaisePropertyChanged(null).
    /// </summary>
    public bool IsKumimojiEnabled
        => _isKumimojiEnabled;

    private int? _characterSpace = null;
    public int? CharacterSpace
    {
        get => _characterSpace;
        set
        {
            if (Equals(_characterSpace, value)) return;
            if (value == null) return;
            ChangeCharacterSpace(value.Value);
            SetProperty(ref _characterSpace, value);
        }
    }

    private int? _lineSpace = null;
    public int? LineSpace
    {
        get => _lineSpace;
        set
        {
            if (Equals(_lineSpace, value)) return;
            if (value == null) return;
            ChangeLineSpace(value.Value);
            SetProperty(ref _lineSpace, value);
        }
    }
    private bool _isLineSpacingEnabled = false;
    /// <summary>
    /// Like IsKumimojiEnabled, this changes only during a refresh.
    /// </summary>
    public bool IsLineSpacingEnabled
        => _isLineSpacingEnabled;

    // Control  
    public enum TextBoxStyle
    {
        FreeSize,
        LongText,
        AutoLen,
        FixedFrame,
        FixedFrameWrapText
    }
    private TextBoxStyle? _textBox = null;
    public TextBoxStyle? TextBox
    {
        get => _textBox;
        set
        {
            if (Equals(_textBox, value)) return;
            if (value == null) return;
            ChangeTextBoxStyle(value.Value);
            SetProperty(ref _textBox, value);
        }
    }

    private bool? _isTextBoxFixedWidth = null;
    public bool? IsTextBoxFixedWidth
    {
        get => _isTextBoxFixedWidth;
        set
        {
            if (Equals(_isTextBoxFixedWidth, value)) return;
            if (value == null) return;
            ChangeTextBoxFixedWidth(value.Value);
            SetProperty(ref _isTextBoxFixedWidth, value);
        }
    }

    private bool? _isTextBoxFixedHeight = null;
    public bool? IsTextBoxFixedHeight
    {
        get => _isTextBoxFixedHeight;
        set
        {
            if (Equals(_isTextBoxFixedHeight, value)) return;
            if (value == null) return;
            ChangeTextBoxFixedHeight(value.Value);
            SetProperty(ref _isTextBoxFixedHeight, value);
        }
    }

    private bool? _isTextBoxWrapText = null;
    public bool? IsTextBoxWrapText
    {
        get => _isTextBoxWrapText;
        set
        {
            if (Equals(_isTextBoxWrapText, value)) return;
            if (value == null) return;
            ChangeTextBoxWrapText(value.Value);
            SetProperty(ref _isTextBoxWrapText, value);
        }
    }

    private bool? _isFixedFrame = null;
    public bool? IsFixedFrame
    {
        get => _isFixedFrame;
        set
        {
            if (Equals(_isFixedFrame, value)) return;
            if (value == null) return;
            ChangeFixedFrame(value.Value);
            SetProperty(ref _isFixedFrame, value);
        }
    }

    private bool? _isKeepAspectRatio = null;
    public bool? IsKeepAspectRatio
    {
        get => _isKeepAspectRatio;
        set
        {
            if (Equals(_isKeepAspectRatio, value)) return;
            if (value == null) return;
            ChangeKeepAspectRatio(value.Value);
            SetProperty(ref _isKeepAspectRatio, value);
        }
    }

    /// <summary>
    /// Holds the collection-changed unsubscription and the caret subscription, so that Dispose
    /// releases both.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        // Both selection collections share one handler, so a change in either re-evaluates the
        // whole selection.
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
        }));
    }

    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    private ILbxObjectHandler? _lbxObjectHandler = null;
    private IUndoManager? _undoManager = null;
    private readonly IApplicationInfoService?  _applicationInfoService = applicationInfoService;

    /// <summary>
    /// Shared edit path for every setter: it registers an undo point, runs the process on each
    /// selected text wrapper, then updates the handler's state.
    /// </summary>
    private void EditTextObject(Action<TextPropertyObjectWrapper> process)
    {
        if (_lbxObjectHandler == null) return;
        // The undo point is registered even when the selection later yields no text objects.
        _undoManager?.RegisterUndoPoint();

        // Both helpers are disposable scopes around the edit, and the selection is read inside
        // them. Leaving the block disposes them even on the early return.
        using (_lbxObjectHandler.CreateTextObjectsInSelectedEmptyCells())
        using (new CableWrapObjectsResizeHelper(_lbxObjectHandler.GetSelectedPtObjs().OfType<LibLbx.ICableObj>()))
        {
            var texts = ExtractPtTextObject(_lbxObjectHandler.GetSelectedPtObjs());
            // Returning here skips SetModified and the rerender request below.
            if (texts.Count == 0) return;

            texts.ForEach(text => process(text));
        }

        _lbxObjectHandler.SetModified(false);
        // Setting IsRerenderRequired after the using blocks means it comes only after both scopes
        // are disposed.
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    private void ChangeHorizontalAlignment(HorizontalAlignment hAlign)
    {
        EditTextObject(text => text.SetTextHAlign(TextEffectEnumUtil.ToPtTextHAlign(hAlign)));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeVerticalAlignment(VerticalAlignment vAlign)
    {
        EditTextObject(text => text.SetTextVAlign(TextEffectEnumUtil.ToPtTextVAlign(vAlign)));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeVertical(bool isVertical)
    {
        EditTextObject(text => text.SetTextVertical(isVertical));
        // Cell object sizes are recomputed only when cells are selected and a date-time object is
        // among the selection; otherwise SetModified is called instead.
        if (_lbxObjectHandler!.SelectedCells.Count > 0 && 
            _lbxObjectHandler.GetSelectedPtObjs().OfType<LibLbx.IDateTimeObj>().Any())
        {
            _lbxObjectHandler.UpdateCellObjsSize();
        }
        else
        {
            _lbxObjectHandler!.SetModified(false);
        }

        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeKumimoji()
    {
        EditTextObject(text => text.SetTextKumimoji(_lbxObjectHandler!));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeCharacterSpace(int charSpace)
    {
        EditTextObject(text => text.SetTextCharSpace(charSpace));
        if (_lbxObjectHandler!.SelectedCells.Count > 0)
        {
            _lbxObjectHandler.UpdateCellObjsSize();
        }

        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeLineSpace(int lineSpace)
    {
        EditTextObject(text => text.SetTextLineSpace(lineSpace));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeTextBoxStyle(TextBoxStyle style)
    {
        EditTextObject(text => text.SetTextBoxStyle(TextEffectEnumUtil.ToPtTextControl(style)));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeTextBoxFixedWidth(bool isFixedWidth)
    {
        // Each object's current Control is turned into a TextBoxStyle, only its width flag is
        // replaced, and the result is converted back, so each object keeps its own height and wrap
        // settings.
        EditTextObject(text => text.SetTextBoxStyle(
            TextEffectEnumUtil.ToPtTextControl(
                TextBoxControlHelper.SetFixedWidth(
                    TextEffectEnumUtil.ToTextBoxStyle(text.GetTextProperty().Control), isFixedWidth))));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeTextBoxFixedHeight(bool isFixedHeight)
    {
        EditTextObject(text => text.SetTextBoxStyle(
            TextEffectEnumUtil.ToPtTextControl(
                TextBoxControlHelper.SetFixedHeight(
                    TextEffectEnumUtil.ToTextBoxStyle(text.GetTextProperty().Control), isFixedHeight))));
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeTextBoxWrapText(bool isWrapText)
    {
        // Same round trip as fixed width, but it changes only the wrap flag.
        EditTextObject(text =>
        {
            text.SetTextBoxStyle(
                TextEffectEnumUtil.ToPtTextControl(
                    TextBoxControlHelper.SetWrapText(
                        TextEffectEnumUtil.ToTextBoxStyle(text.GetTextProperty().Control), isWrapText)));
        });
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeFixedFrame(bool isFixedFrame)
    {
        // True maps to FixedFrame and false to AutoLen. Each object keeps its current aspect-ratio
        // setting, because that is read from the object inside the lambda.
        var control = (isFixedFrame) ? LibLbx.TextControl.FixedFrame : LibLbx.TextControl.AutoLen;
        EditTextObject(text =>
        {
            text.SetDateTimeTextControl(control, text.GetTextProperty().IsKeepingAspectRatio);
        });
        // Fixed frame and aspect ratio can change an object's size, so objects inside selected
        // cells are resized.
        if (_lbxObjectHandler!.SelectedCells.Count > 0)
        {
            _lbxObjectHandler.UpdateCellObjsSize();
        }
        UpdatePropertiesFromSelectedTextObject();
    }

    private void ChangeKeepAspectRatio(bool isKeepAspectRatio)
    {
        EditTextObject(text => text.SetDateTimeKeepAspectRatio(isKeepAspectRatio));
        if (_lbxObjectHandler!.SelectedCells.Count > 0)
        {
            _lbxObjectHandler.UpdateCellObjsSize();
        }
        UpdatePropertiesFromSelectedTextObject();
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    /// <summary>
    /// Called after every edit and caret change. If nothing text-like is selected but only empty
    /// cells are, it loads defaults instead of merging object values.
    /// </summary>
    void UpdatePropertiesFromSelectedTextObject()
    {
        if (_lbxObjectHandler == null) return;
        var texts = ExtractPtTextObject(_lbxObjectHandler.GetSelectedPtObjs());

        if (texts.Count == 0 && IsEmptyCellSelected())
        {
            UpdatePropertiesFromCellTextDefaults();
            return;
        }

        UpdateProperties(texts);
    }

    /// <summary>
    /// カセットの空のセルが選択されているかどうかを判定する
    /// </summary>
    private bool IsEmptyCellSelected()
    {
        if (_applicationInfoService == null)
            return false;

        // With no selected cells there is nothing to fall back to, so the answer is false.
        if (_lbxObjectHandler?.SelectedCells.Count <= 0)
            return false;

        // A single filled cell in the selection makes this false.
        return _lbxObjectHandler!.SelectedCells.All(cell => cell.GetObject() is null);
    }

    /// <summary>
    /// 空のセルに対応するテキスト設定の初期値をプロパティに設定する
    /// </summary>
    private void UpdatePropertiesFromCellTextDefaults()
    {
        // Defaults are matched by both entry type and key; a missing or differently typed entry
        // leaves that property null.
        var textDefault = _applicationInfoService!.GetPreference().DefaultSettings.TextObject.Items.ToArray();

        _hAlignment = textDefault.OfType<EnumOption<HorizontalAlignment>>()
            .FirstOrDefault(item => item.Key == "HorizontalAlignment")?.EnumValue;
        _vAlignment = textDefault.OfType<EnumOption<VerticalAlignment>>()
            .FirstOrDefault(item => item.Key == "VerticalAlignment")?.EnumValue;

        _characterSpace = textDefault.OfType<NumberInput>()
            .FirstOrDefault(item => item.Key == "CharacterSpacing")?.Value;
        _lineSpace = textDefault.OfType<NumberInput>()
            .FirstOrDefault(item => item.Key == "LineSpacing")?.Value;

        // Vertical writing, kumimoji and its enabled flag get fixed values here rather than
        // preference values.
        _isVertical = false;

        // `??` binds tighter than `?:`. With no selected table, or an auto-size table, the default
        // is FreeSize; a table that is not auto-size gives FixedFrameWrapText.
        _textBox = _lbxObjectHandler!.SelectedTableObj?.GetTableProperty().IsAutoSize ?? true
            ? TextBoxStyle.FreeSize
            : TextBoxStyle.FixedFrameWrapText;
        // The three checkbox flags are derived from the chosen style so that they match it.
        _isTextBoxFixedWidth = TextBoxControlHelper.GetFixedWidth(_textBox.Value);
        _isTextBoxFixedHeight = TextBoxControlHelper.GetFixedHeight(_textBox.Value);
        _isTextBoxWrapText = TextBoxControlHelper.GetWrapText(_textBox.Value);

        _isKumimoji = false;
        _isKumimojiEnabled = false;

        _isLineSpacingEnabled = true;

        // Fixed frame and aspect ratio are not touched here and keep their earlier values. Passing
        // null notifies every bound property at once.
        RaisePropertyChanged(null);
    }

    /// <summary>
    /// Merges each property over all wrappers with ListUtil.GetDistinctValueOrNull, then raises one
    /// change notice for all of them.
    /// </summary>
    void UpdateProperties(List<TextPropertyObjectWrapper> texts)
    {
        _hAlignment = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => TextEffectEnumUtil.ToHorizontalAlignment(x.GetTextProperty().HAlign)));
        _vAlignment = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => TextEffectEnumUtil.ToVerticalAlignment(x.GetTextProperty().VAlign)));
        _isVertical = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => x.GetTextProperty().IsVertical));

        // Kumimoji is shown, and enabled, only when exactly one text object is selected; two or
        // more, or none, give false for both.
        _isKumimoji = texts.Count == 1 && texts[0].IsKumimoji;
        _isKumimojiEnabled = texts.Count == 1 && texts[0].IsKumimojiEnable;

        _characterSpace = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => x.GetTextProperty().CharSpaceInt));
        _lineSpace = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => x.GetTextProperty().LineSpaceInt));

        _textBox = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => TextEffectEnumUtil.ToTextBoxStyle(x.GetTextProperty().Control)));
        // The three flags are merged separately from the style, so the flags can each have a value
        // even when the styles differ.
        _isTextBoxFixedWidth = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => TextBoxControlHelper.GetFixedWidth(
                TextEffectEnumUtil.ToTextBoxStyle(x.GetTextProperty().Control))));
        _isTextBoxFixedHeight = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => TextBoxControlHelper.GetFixedHeight(
                TextEffectEnumUtil.ToTextBoxStyle(x.GetTextProperty().Control))));
        _isTextBoxWrapText = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => TextBoxControlHelper.GetWrapText(
                TextEffectEnumUtil.ToTextBoxStyle(x.GetTextProperty().Control))));
        _isFixedFrame = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => x.GetTextProperty().Control == LibLbx.TextControl.FixedFrame));
        _isKeepAspectRatio = ListUtil.GetDistinctValueOrNull(
            texts.Select(x => x.GetTextProperty().IsKeepingAspectRatio));

        // Line spacing is enabled according to the first wrapper only, and it is false for an
        // empty list.
        _isLineSpacingEnabled = texts.FirstOrDefault()?.IsTextObj ?? false;

        RaisePropertyChanged(null);
    }

    /// <summary>
    /// Properties refresh only when every selected object is text-like or the first selected object
    /// is a cable. For example, two texts plus one other object give 2 against 3, so nothing
    /// updates unless empty cells qualify, and the previous values stay.
    /// </summary>
    void SelectedObjectChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var texts = ExtractPtTextObject(_lbxObjectHandler!.GetSelectedPtObjs());

        // Cable cell texts are added to the list by ExtractPtTextObject, so the count check alone
        // would not match; cables are therefore accepted separately.
        if ((texts.Count > 0 && texts.Count == _lbxObjectHandler.GetSelectedPtObjs().Count) ||
            _lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault() is LibLbx.ICableObj)
        {
            UpdateProperties(texts);
            return;
        }

        if (texts.Count == 0 && IsEmptyCellSelected())
        {
            UpdatePropertiesFromCellTextDefaults();
        }
    }

    void EditingTextSelectionChangedHandler()
    {
        UpdatePropertiesFromSelectedTextObject();
    }

    public void SubscribeEditingTextChanged(IEditTextObjectHandler handler)
    {
        // Every reported caret selection change re-reads the properties from the selection, and
        // the subscription is released through _disposables.
        handler.ObserveProperty(x => x.CaretSelectionInfo)
            .ToReactiveProperty(null, ReactivePropertyMode.None, new CaretSelectionInfoComparer())
            .Subscribe(_ => EditingTextSelectionChangedHandler())
            .AddTo(_disposables);
    }

    /// <summary>
    /// Keeps text and date-time objects in their selection order. The first cable object in the
    /// collection also adds its table cells that are text objects, though not date-time ones, and a
    /// null cell array counts as empty.
    /// </summary>
    private List<TextPropertyObjectWrapper> ExtractPtTextObject(IList<LibLbx.IPtObj> collection)
    {
        var objsList = collection
            .Where(obj => obj is LibLbx.ITextObj or LibLbx.IDateTimeObj)
            .ToList();
        if (collection.FirstOrDefault(obj => obj is LibLbx.ICableObj) is LibLbx.ICableObj cableObj)
        {
            LibLbx.IPtObj[] cellObjects = cableObj.AsTableObj().GetAllCellObjects() ?? [];
            objsList.AddRange(cellObjects.Where(obj => obj is LibLbx.ITextObj));
        }
        
        return objsList
            .Select(obj => new TextPropertyObjectWrapper(obj))
            .ToList();
    }
}
