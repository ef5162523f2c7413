/*
 * Exposes the colors of the selected label objects and table cells as bindable ObjectColor
 * properties and writes a chosen color back to the selection. A PubSubEvent carrying a
 * LabelColorCombination and a handler sets visibility, re-syncs text brushes across the document,
 * rebuilds the palette in ObjectSupportColors and refreshes the cached colors. Collection-changed
 * handlers and caret observation refresh the same backing fields. Each setter registers an undo
 * point, applies the color, stores it, calls SetModified(false) and requests a rerender.
 * SubscribeSelectedObjectChanged and SetUndoManager supply the handler and undo manager the rest
 * of the code dereferences, so they must run before selection changes or setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using Prism.Events;
using Prism.Mvvm;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

public class PtObjectColorProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Source of the selection, the document's objects and the rerender flag. It is assigned only
    /// in SubscribeSelectedObjectChanged, and every setter returns early while it is null.
    /// </summary>
    ILbxObjectHandler _lbxObjectHandler;
    /// <summary>
    /// Assigned only through SetUndoManager. Setters call it as soon as the handler is set, so it
    /// has to be supplied before any color is changed.
    /// </summary>
    IUndoManager _undoManager;

    // インクカラー非対応用紙を使った時に表示する可否を判定
    public bool IsObjectColorVisible { get; private set; }

    /// <summary>
    /// Raw cached color. Refresh methods assign it directly, without going through the setter, so
    /// the refresh causes no undo point and no write-back.
    /// </summary>
    ObjectColor _fontColor;

    public ObjectColor FontColor
    {
        // Re-maps the cached color onto the current palette on every read. If the palette was
        // rebuilt since caching and no entry matches, the first palette entry is returned instead.
        get => _fontColor != null ? GetObjectColorOrDefault(_fontColor.Color) : null;
        set
        {
            if (_lbxObjectHandler is null || value is null)
                return;

            // An unchanged color ends here, so no empty undo point, modified flag or rerender is
            // produced.
            if (PtemctService.IsSameColor(_fontColor?.Color, value.Color))
                return;

            // The undo point is taken before any object changes, so undo restores the colors as
            // they were before this edit.
            _undoManager.RegisterUndoPoint();

            // Font color reaches only text and date objects plus the text cells inside selected
            // cable objects. Other selected objects keep their font color.
            foreach (var obj in ExtractPtFontObject(_lbxObjectHandler.GetSelectedPtObjs()))
            {
                obj.SetFontColor(value.Color);
            }
            // SetProperty stores the new value and raises the change notification for this
            // property only.
            SetProperty(ref _fontColor, value);
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
    }

    ObjectColor _objectPenColor;

    public ObjectColor ObjectPenColor
    {
        get => _objectPenColor != null ? GetObjectColorOrDefault(_objectPenColor.Color) : null;
        set
        {
            if (_lbxObjectHandler is null || value is null)
                return;

            if (PtemctService.IsSameColor(_objectPenColor?.Color, value.Color))
                return;

            _undoManager.RegisterUndoPoint();

            // Pen color goes to every selected object, with no filtering by type.
            var selectedObjs = _lbxObjectHandler.GetSelectedPtObjs().ToList();
            foreach (var obj in selectedObjs)
            {
                obj.PenColor = value.Color;
            }
            SetProperty(ref _objectPenColor, value);
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
    }

    ObjectColor _objectBrushColor;

    public ObjectColor ObjectBrushColor
    {
        get => _objectBrushColor != null ? GetObjectColorOrDefault(_objectBrushColor.Color) : null;
        set
        {
            if (_lbxObjectHandler is null || value is null)
                return;

            if (PtemctService.IsSameColor(_objectBrushColor?.Color, value.Color))
                return;

            _undoManager.RegisterUndoPoint();

            var selectedObjs = _lbxObjectHandler.GetSelectedPtObjs().ToList();

            // CableObjectを除外
            var cableobj = selectedObjs.OfType<ICableObj>().ToList();
            // Cable objects are removed so their own brush is left untouched. The query on the
            // next line gathers their text cells instead, and those cells get the brush color.
            selectedObjs.RemoveAll(obj => cableobj.Contains<IPtObj>(obj));

            // cableの子を判定
            var child = _lbxObjectHandler.GetSelectedPtObjs().ToList().OfType<ICableObj>().SelectMany(cable => cable.AsTableObj().GetAllCellObjects() ?? System.Array.Empty<IPtObj>()).OfType<ITextObj>().ToList();
            if (child.Count > 0)
                selectedObjs.AddRange(child);

            foreach (var obj in selectedObjs)
            {
                obj.BrushColor = value.Color;
            }
            SetProperty(ref _objectBrushColor, value);
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
    }

    ObjectColor _objectBackgroundColor;

    public ObjectColor ObjectBackgroundColor
    {
        get => _objectBackgroundColor != null ? GetObjectColorOrDefault(_objectBackgroundColor.Color) : null;
        set
        {
            if (_lbxObjectHandler is null || value is null)
                return;

            if (PtemctService.IsSameColor(_objectBackgroundColor?.Color, value.Color))
                return;

            _undoManager.RegisterUndoPoint();

            // Unlike the brush setter, background color is applied to every selected object, cable
            // objects included.
            foreach (var obj in _lbxObjectHandler.GetSelectedPtObjs().ToList())
            {
                obj.BackgroundColor = value.Color;
            }
            SetProperty(ref _objectBackgroundColor, value);
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
    }

    ObjectColor _cellBrushColor;

    public ObjectColor CellBrushColor
    {
        get => _cellBrushColor != null ? GetObjectColorOrDefault(_cellBrushColor.Color) : null;
        set
        {
            if (_lbxObjectHandler is null || value is null)
                return;

            if (PtemctService.IsSameColor(_cellBrushColor?.Color, value.Color))
                return;

            _undoManager.RegisterUndoPoint();

            // The selection is copied with ToList before the loop. Each cell's color property is
            // read, its Brush is changed, and it is written back with SetColorProperty, because
            // changing the copy alone does not update the cell.
            foreach (var cell in _lbxObjectHandler.SelectedCells.ToList())
            {
                var colorProperty = cell.GetColorProperty();
                colorProperty.Brush = value.Color;
                cell.SetColorProperty(colorProperty);
            }

            SetProperty(ref _cellBrushColor, value);
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
    }

    ObjectColor _cellBackgroundColor;

    public ObjectColor CellBackgroundColor
    {
        get => _cellBackgroundColor != null ? GetObjectColorOrDefault(_cellBackgroundColor.Color) : null;
        set
        {
            if (_lbxObjectHandler is null || value is null)
                return;

            if (PtemctService.IsSameColor(_cellBackgroundColor?.Color, value.Color))
                return;

            _undoManager.RegisterUndoPoint();

            foreach (var cell in _lbxObjectHandler.SelectedCells.ToList())
            {
                var colorProperty = cell.GetColorProperty();
                colorProperty.Back = value.Color;
                cell.SetColorProperty(colorProperty);
            }

            SetProperty(ref _cellBackgroundColor, value);
            _lbxObjectHandler.SetModified(false);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }
    }

    // 使用できるカラーの選択肢
    public ObservableCollectionExtended<ObjectColor> ObjectSupportColors { get; } = new();

    /// <summary>
    /// Holds the event subscription, the collection-handler removal and the caret subscription, so
    /// a single Dispose releases all of them.
    /// </summary>
    readonly CompositeDisposable _disposable = new();

    /// <summary>
    /// The payload's handler is compared to the stored one. A null handler in the payload means the
    /// message applies to whichever handler is stored.
    /// </summary>
    public PtObjectColorProperty(IEventAggregator eventAggregator)
    {
        eventAggregator.GetEvent<PubSubEvent<(LabelColorCombination colorCombination, ILbxObjectHandler objectHandler)>>()
            .Subscribe(args =>
            {
                var (labelColorCombination, objectHandler) = args;

                // 対象EditorHandlerでない場合は処理を無視する
                if (objectHandler is not null && !objectHandler.Equals(_lbxObjectHandler)) return;

                // Color editing is shown only when the combination has a multi ink color. Without
                // one, the brush re-sync still runs, but the palette and the cached colors are
                // left as they were.
                IsObjectColorVisible = labelColorCombination.MultiInkColor != null;
                RaisePropertyChanged(nameof(IsObjectColorVisible));

                // isChangedEffect false makes the brush re-sync cover every object in the
                // document, not just the selection.
                SetTextObjBrushColor(IsObjectColorVisible, false);
                if (!IsObjectColorVisible) return;

                // The palette is rebuilt before the refresh below, so cached colors are matched
                // against the new entries.
                GetObjectSupportColors(labelColorCombination);
                var selectedObjs = _lbxObjectHandler.GetSelectedPtObjs();

                if (selectedObjs.Count == 0) return;
                // If any selected object carries font properties, the font colors drive the
                // display. Otherwise the first selected object's pen, brush and background are
                // shown.
                var cells = ExtractPtFontObject(selectedObjs);
                if (cells.Count > 0)
                {
                    UpdateFontsProperties(cells);
                }
                else
                {
                    UpdateProperties(selectedObjs.FirstOrDefault());
                }
            })
            .AddTo(_disposable);
    }

    /// <summary>
    /// Stores the handler and hooks two object-selection collections and the cell-selection
    /// collection. The matching unhook is deferred into _disposable and reads the field at dispose
    /// time.
    /// </summary>
    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedCells.CollectionChanged += SelectedCellChangedHandler;
        _disposable.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectedCellChangedHandler;
        }));
    }

    void SelectedObjectChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var selectedObjs = _lbxObjectHandler.GetSelectedPtObjs();
        // An empty selection leaves the cached colors and displayed values as they were.
        if (selectedObjs.Count == 0) return;

        var cells = ExtractPtFontObject(selectedObjs);
        if (cells.Count > 0)
        {
            UpdateFontsProperties(cells);
        }
        else
        {
            UpdateProperties(selectedObjs.FirstOrDefault());
        }
    }

    /// <summary>
    /// セル選択時のカラー情報を更新
    /// </summary>
    void SelectedCellChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // The sender is expected to be the SelectedCells collection. Only the first selected cell
        // decides the displayed cell colors.
        var cells = sender as System.Collections.ObjectModel.ObservableCollection<ITableCell>;
        if (cells.Count > 0)
        {
            UpdateCellProperties(cells.FirstOrDefault());
        }
    }

    void UpdateProperties(IPtObj selectedObject)
    {
        if (selectedObject is null) return;

        // Colors are mapped to palette entries when cached. RaisePropertyChanged(null) tells
        // bindings that every property may have changed.
        _objectPenColor = GetObjectColorOrDefault(selectedObject.PenColor);
        _objectBrushColor = GetObjectColorOrDefault(selectedObject.BrushColor);
        _objectBackgroundColor = GetObjectColorOrDefault(selectedObject.BackgroundColor);
        RaisePropertyChanged(null);
    }

    void UpdateFontsProperties(List<FontPropertyObjectWrapper> fonts)
    {
        // Each color is combined across all font objects with GetDistinctValueOrNull. When that
        // result is null, the field becomes null and the property reads as null.
        _fontColor = GetObjectColorOrDefault(fonts.Select(x => x.GetFontProperty().Color).GetDistinctValueOrNull());
        _objectBrushColor = GetObjectColorOrDefault(fonts.Select(x => x.GetFontBrushColor()).GetDistinctValueOrNull());
        _objectBackgroundColor = GetObjectColorOrDefault(fonts.Select(x => x.GetFontBackgroundColor()).GetDistinctValueOrNull());
        RaisePropertyChanged(null);
    }

    void UpdateCellProperties(ITableCell cell)
    {
        // Only the cell's brush and background colors are refreshed. Object-level fields stay as
        // they were.
        _cellBrushColor = GetObjectColorOrDefault(cell.GetColorProperty().Brush);
        _cellBackgroundColor = GetObjectColorOrDefault(cell.GetColorProperty().Back);
        RaisePropertyChanged(null);
    }

    /// <summary>
    /// 文字と日付の色をmixの有無で切り替える
    /// </summary>
    public void SetTextObjBrushColor(bool isMediaMultiColor, bool isChangedEffect)
    {
        // With isChangedEffect true only the selection is re-synced; with false every object
        // returned by Lbx.GetPtObjects is.
        var objs = isChangedEffect ? _lbxObjectHandler.GetSelectedPtObjs().ToList() : _lbxObjectHandler.Lbx.GetPtObjects().ToList();
        var cells = ExtractPtFontObject(objs);

        // cellObjectの色を反映
        var child = objs.OfType<ITableObj>().SelectMany(table => table.GetAllCellObjects() ?? System.Array.Empty<IPtObj>()).Where(obj => obj is ITextObj or IDateTimeObj).ToList();
        // Text and date objects inside tables are wrapped as well, so table contents follow the
        // same brush rule as free-standing text.
        if (child.Count > 0)
            cells.AddRange(child.Select(obj => new FontPropertyObjectWrapper(obj)).ToList());

        // Each wrapper receives whether the media is multi-color and adjusts its own brush from
        // that.
        foreach (var cell in cells) cell.SetFontBrush(isMediaMultiColor);
    }

    /// <summary>
    /// 指定のColorに一致する ObjectColor を取得
    /// </summary>
    ObjectColor GetObjectColorOrDefault(System.Drawing.Color? color)
    {
        // A missing color yields null. Otherwise the first palette entry with the same color is
        // used, then the first entry overall, and an empty palette yields null. For example, with
        // the palette ink, paper, multi and an unmatched color, the ink entry is returned.
        if (!color.HasValue)
            return null;
        return ObjectSupportColors.FirstOrDefault(x => PtemctService.IsSameColor(x.Color, color))
               ?? ObjectSupportColors.FirstOrDefault();
    }

    /// <summary>
    /// 背景色と文字の色をリストに追加
    /// </summary>
    /// <param name="labelColorCombination"></param>
    public void GetObjectSupportColors(LabelColorCombination labelColorCombination)
    {
        // Order is ink, paper, then the optional multi ink. This order makes the ink entry the
        // fallback in GetObjectColorOrDefault.
        var increased = new List<ObjectColor>
        {
            new ObjectColor(labelColorCombination.InkColor.Id, labelColorCombination.InkColor.Color),
            new ObjectColor(labelColorCombination.PaperColor.Id, labelColorCombination.PaperColor.Color)
        };

        if (labelColorCombination.MultiInkColor != null)
            increased.Add(new ObjectColor(labelColorCombination.MultiInkColor.Id, labelColorCombination.MultiInkColor.Color));

        // The palette is replaced in one step rather than merged, so colors from a previous
        // combination do not remain.
        ObjectSupportColors.ClearAndAddRange(increased);
    }

    /// <summary>
    /// IMoveCaretのCaretSelectionInfoを監視する
    /// </summary>
    /// <param name="handler"></param>
    public void SubscribeEditingTextChanged(IEditTextObjectHandler handler)
    {
        // With DistinctUntilChanged and the custom comparer, the refresh runs only when the caret
        // selection differs by that comparer. It then acts only if the first selected object is a
        // text object.
        handler
            .ObserveProperty(x => x.CaretSelectionInfo)
            .ToReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged, equalityComparer: new CaretSelectionInfoComparer())
            .Subscribe(
                (_) =>
                {
                    var selectedObjs = _lbxObjectHandler.GetSelectedPtObjs();
                    if (selectedObjs.FirstOrDefault() is ITextObj)
                    {
                        var cells = ExtractPtFontObject(selectedObjs);
                        UpdateFontsProperties(cells);
                    }
                })
            .AddTo(_disposable);
    }

    /// <summary>
    /// 選択中のオブジェクトから、フォント情報を持つオブジェクトを抽出する
    /// 文字オブジェクトのリストで返却
    /// </summary>
    private List<FontPropertyObjectWrapper> ExtractPtFontObject(IList<IPtObj> collection)
    {
        // Text and date objects are kept, and text cells of cable objects are added. Cells of
        // ordinary tables are not included here, unlike in SetTextObjBrushColor.
        var children = collection.Where(obj => obj is ITextObj or IDateTimeObj).ToList();

        // cableObjectの色を反映
        var child = collection.OfType<ICableObj>().SelectMany(cable => cable.AsTableObj().GetAllCellObjects() ?? System.Array.Empty<IPtObj>()).OfType<ITextObj>().ToList();
        if (child.Count > 0)
            children.AddRange(child);

        return children.Select(obj => new FontPropertyObjectWrapper(obj)).ToList();
    }

    /// <summary>
    /// Must be called before any setter runs with a handler present, because setters use the undo
    /// manager unconditionally.
    /// </summary>
    public void SetUndoManager(IUndoManager undoManager) => _undoManager = undoManager;

    public void Dispose()
    {
        // Removes the collection handlers and ends the event and caret subscriptions held in
        // _disposable.
        _disposable.Dispose();
    }
}
