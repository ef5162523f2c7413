/*
 * Works out which object-setting tabs to show from the current selection. Any change to the
 * selected objects or selected table cells rebuilds TabTypes as the distinct object kinds, plus a
 * Cell entry when any cells are selected. The collection handlers are detached on Dispose.
 */
using System.Collections.Specialized;
using System.Reactive.Disposables;

using LbxViewBase.Wpf.Models;

using LibLbx;

namespace PrinoRa.Wpf.Model;

public class ObjectSettingTabSwitcher : IDisposable
{
    private readonly ILbxObjectHandler _lbxObjectHandler;

    public ObservableCollectionExtended<PtObjectType> TabTypes { get; } = new();

    private readonly CompositeDisposable _disposables = new();

    public ObjectSettingTabSwitcher(ILbxObjectHandler lbxObjectHandler)
    {
        _lbxObjectHandler = lbxObjectHandler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectionChanged;
        _lbxObjectHandler.SelectedCells.CollectionChanged += SelectionChanged;
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectionChanged;
            _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectionChanged;
        }));
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }

    private void SelectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Rebuilt from scratch each time: two text objects and a frame, with some cells selected,
        // yield Text, Frame, Cell.
        var types = _lbxObjectHandler.SelectedObjects.Select(GetPtObjectType).Distinct();
        if (_lbxObjectHandler.SelectedCells.Count != 0)
        {
            types = types.Append(PtObjectType.Cell);
        }
        TabTypes.ClearAndAddRange(types);
    }

    public static PtObjectType GetPtObjectType(IPtObj ptObj)
    {
        // The first matching pattern wins for objects that implement several interfaces. Clipart
        // and symbols share ClipArt, polygons and rectangles share Shape, and anything else maps
        // to _Unknown.
        return ptObj switch
        {
            ITextObj => PtObjectType.Text,
            IFrameObj => PtObjectType.Frame,
            IClipartObj => PtObjectType.ClipArt,
            ISymbolObj => PtObjectType.ClipArt,
            IBitmapObj => PtObjectType.Image,
            ITableObj => PtObjectType.Table,
            IBarcodeObj => PtObjectType.Barcode,
            IPolyObj => PtObjectType.Shape,
            IRectObj => PtObjectType.Shape,
            IDateTimeObj => PtObjectType.DateTime,
            IArrangeObj => PtObjectType.ArrangeText,
            ICableObj => PtObjectType.Cable,
            IGroupObj => PtObjectType.Group,
            _ => PtObjectType._Unknown
        };
    }
}
