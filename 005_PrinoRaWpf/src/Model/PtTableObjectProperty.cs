/*
 * View-model behind a table object's property panel: it exposes the first selected cell's width
 * and height in the current display unit, the table's keep-size and auto-size flags, and commands
 * that insert, delete, merge, split and equalize rows or columns. SubscribeSelectedObjectChanged
 * must run before most members, because they dereference _lbxObjectHandler without a check, and
 * SetUndoManager must run before the cell commands, which call RegisterUndoPoint directly.
 * Selection changes come in through the two handlers, which re-read _cellSize or the table flags
 * and raise PropertyChanged for every property. Each command registers an undo point, edits
 * SelectedTableObj and then sets IsRerenderRequired.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

public class PtTableObjectProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Chooses whether an operation works on rows (Y coordinates, heights, spans) or on columns (X
    /// coordinates, widths, spans).
    /// </summary>
    public enum TableDataType
    {
        Row,
        Column,
    }

    /// <summary>
    /// Bounds that GetMinCellSizeForLbxLib clamps the pen width to, so that any pen width above 24
    /// gives the same minimum as 24.
    /// </summary>
    private const int PenWidthMin = 1;
    private const int PenWidthMax = 24;
    private const int LbxUnitPerPoint = 10;
    private const int DragSpacingForLbxLib = 30;
    /// <summary>
    /// Upper cell length in library units; MaxCellLength converts it to the display unit.
    /// </summary>
    private const int MaxCellSizeForLbxLib = 7200;
    private readonly CompositeDisposable _disposables = new();
    private ILbxObjectHandler _lbxObjectHandler;
    private IUndoManager _undoManager;
    private DisplayUnit _unit;
    private bool _canKeepSize;
    private bool _isAutoSize;
    /// <summary>
    /// Size in library units of the first selected cell, or null when no table or no cell is
    /// selected; CellWidth and CellHeight read it.
    /// </summary>
    private Size? _cellSize;

    public event Action<ObservableCollection<ITableCell>, NotifyCollectionChangedEventArgs>? SelectedCellsChanged;

    public DisplayUnit Unit
    {
        get => _unit;
        set
        {
            if (_unit == value) return;

            // The four derived properties are raised again because their displayed values depend
            // on which unit they are converted to.
            SetProperty(ref _unit, value);
            RaisePropertyChanged(nameof(CellWidth));
            RaisePropertyChanged(nameof(CellHeight));
            RaisePropertyChanged(nameof(MinCellLength));
            RaisePropertyChanged(nameof(MaxCellLength));
        }
    }

    public bool CanKeepSize
    {
        get => _canKeepSize;
        set
        {
            if (Equals(_canKeepSize, value)) return;

            // The new value is pushed into every selected table before the field is stored;
            // UpdateProperties writes the field directly, so refreshing the panel on a selection
            // change does not edit tables or create undo points.
            ChangeCanKeepSize(value);
            SetProperty(ref _canKeepSize, value);
        }
    }

    public bool IsAutoSize
    {
        get => _isAutoSize;
        set
        {
            if (Equals(_isAutoSize, value)) return;

            ChangeIsAutoSize(value);
            SetProperty(ref _isAutoSize, value);
        }
    }

    /// <summary>
    /// Converts a library-unit value into a rounded display value in the current unit, and lets
    /// null pass through.
    /// </summary>
    private double? GetRoundValueForDisplay(double? value)
        => value == null
            ? null
            : _unit == DisplayUnit.Mm
                ? UnitConverter.GetRoundMmValueForDisplay(value.Value)
                : UnitConverter.GetRoundInchValueForDisplay(value.Value);

    /// <summary>
    /// Inverse of GetRoundValueForDisplay: converts a display value in the current unit back into
    /// library units, and also lets null pass through.
    /// </summary>
    private int? GetValueForLbxLib(double? value)
        => value == null
            ? null
            : _unit == DisplayUnit.Mm
                ? UnitConverter.MmValueForLbxLibFromDisplayValue(value.Value)
                : UnitConverter.InchValueForLbxLibFromDisplayValue(value.Value);

    public double? CellWidth
    {
        get => GetRoundValueForDisplay(_cellSize?.Width);
        set
        {
            // The comparison uses the rounded display value, so entering the value already shown
            // causes no edit. The setter never stores the value itself: ChangeCellSize re-reads
            // _cellSize from the table, so the getter shows what the table actually holds.
            if (Equals(CellWidth, value)) return;
            ChangeCellSize(GetValueForLbxLib(value), TableDataType.Column);
            RaisePropertyChanged();
        }
    }

    public double? CellHeight
    {
        get => GetRoundValueForDisplay(_cellSize?.Height);
        set
        {
            if (Equals(CellHeight, value)) return;
            ChangeCellSize(GetValueForLbxLib(value), TableDataType.Row);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Depends on the pen width of the selected table, which is taken as 1 when there is no table.
    /// </summary>
    public double MinCellLength => GetRoundValueForDisplay(GetMinCellSizeForLbxLib(GetPenWidth()))!.Value;

    public double MaxCellLength => GetRoundValueForDisplay(MaxCellSizeForLbxLib)!.Value;

    /// <summary>
    /// All steps use integer division. For penWidth 1: 1*10+2=12, 12/4=3, +1=4, 4/2=2, 2+30+1=33,
    /// 33*2=66. For 24 or more: 242/4=60, +1=61, 61/2=30, 30+31=61, which gives 122.
    /// </summary>
    public static int GetMinCellSizeForLbxLib(int penWidth)
        => ((((Math.Clamp(penWidth, PenWidthMin, PenWidthMax) * LbxUnitPerPoint + 2) / 4 + 1) /
                2 + DragSpacingForLbxLib + 1) * 2);

    private int GetPenWidth() => _lbxObjectHandler?.SelectedTableObj?.GetDrawProperty()?.PenWidth ?? 1;

    public void Dispose()
    {
        _disposables.Dispose();
    }

    public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
    {
        _lbxObjectHandler = handler;
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
        _lbxObjectHandler.SelectedCells.CollectionChanged += SelectedCellsChangedHandler;
        // Dispose runs this removal, so both collection handlers are detached when the property
        // object is disposed.
        _disposables.Add(Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectedCellsChangedHandler;
        }));
    }

    public void SetUndoManager(IUndoManager undoManager)
    {
        _undoManager = undoManager;
    }

    /// <summary>
    /// Works on one line of selected cells. Each cell inserts as many rows or columns as its span,
    /// and the selection is rebuilt from cells next to each insertion. controlValue holds the sum
    /// of the spans handled so far and is subtracted from the coordinate of each later cell.
    /// Example for rows: the first cell at Y=3 with height span 2 inserts at Y=3 with height 2,
    /// then selects rows 2 and 1 in every column, and controlValue becomes 2.
    /// </summary>
    public void InsertCells(TableDataType type)
    {
        _undoManager.RegisterUndoPoint();

        var list = GetSingleSortCellList(type);

        _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SelectedObjects;
        using (_lbxObjectHandler.SelectedCells.StopUpdating())
        {
            _lbxObjectHandler.SelectedCells.Clear();

            // 挿入後のセル情報をListに入れなおす
            var controlValue = 0;
            foreach (var ptTableCell in list)
            {
                var index = _lbxObjectHandler.SelectedTableObj.AdrToHandle(ptTableCell.Address);
                if (type == TableDataType.Row)
                {
                    _lbxObjectHandler.SelectedTableObj.InsertRow(index,
                        new Rectangle(1, ptTableCell.Address.Y - controlValue, 1, ptTableCell.Span.Height));
                    for (var i = 1; i <= _lbxObjectHandler.SelectedTableObj.Size.Width; i++)
                    {
                        for (var j = 1; j <= ptTableCell.Span.Height; j++)
                        {
                            _lbxObjectHandler.SelectedCells.Add(
                                _lbxObjectHandler.SelectedTableObj.GetCell(new Point(i,
                                    ptTableCell.Address.Y - controlValue - j)));
                        }
                    }
                }
                else
                {
                    _lbxObjectHandler.SelectedTableObj.InsertClm(index,
                        new Rectangle(ptTableCell.Address.X - controlValue, 1, ptTableCell.Span.Width, 1));
                    for (var i = 1; i <= _lbxObjectHandler.SelectedTableObj.Size.Height; i++)
                    {
                        for (var j = 1; j <= ptTableCell.Span.Width; j++)
                        {
                            _lbxObjectHandler.SelectedCells.Add(
                                _lbxObjectHandler.SelectedTableObj.GetCell(new Point(
                                    ptTableCell.Address.X - controlValue - j, i)));
                        }
                    }
                }

                // Accumulated after the cell has been handled, so the first cell always uses its
                // own unshifted coordinate.
                controlValue += type == TableDataType.Row ? ptTableCell.Span.Height : ptTableCell.Span.Width;
            }
        }
        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// Deletes, for each cell in the line, as many rows or columns as its span, using the addresses
    /// as read before any deletion. Because the cells are gone, the selection then falls back to
    /// the whole table object.
    /// </summary>
    public void DeleteCells(TableDataType type)
    {
        _undoManager.RegisterUndoPoint();

        var list = GetSingleSortCellList(type);

        _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.SelectedObjects;
        _lbxObjectHandler.SelectedCells.Clear();
        foreach (var ptTableCell in list)
        {
            if (type == TableDataType.Row)
                _lbxObjectHandler.SelectedTableObj.DeleteRow(new Rectangle(1, ptTableCell.Address.Y, 1,
                    ptTableCell.Span.Height));
            else
                _lbxObjectHandler.SelectedTableObj.DeleteClm(new Rectangle(ptTableCell.Address.X, 1,
                    ptTableCell.Span.Width, 1));
        }

        _lbxObjectHandler.SelectedObjects.ClearAndAdd(_lbxObjectHandler.SelectedTableObj);
        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// The bounding box uses exclusive ends (address plus span). Selecting single cells at (2,3)
    /// and (3,4) gives minX 2, minY 3, maxX 4, maxY 5, so the rectangle is (2,3,2,2). An empty
    /// selection makes Min throw InvalidOperationException. Afterwards only the top-left cell is
    /// selected.
    /// </summary>
    public void MergeOrUnMergeCells(bool isMerge)
    {
        _undoManager.RegisterUndoPoint();

        var selectedCells = _lbxObjectHandler.SelectedCells.ToList();
        var minX = selectedCells.Min(cell => cell.Address.X);
        var minY = selectedCells.Min(cell => cell.Address.Y);
        var maxX = selectedCells.Max(cell => cell.Address.X + cell.Span.Width);
        var maxY = selectedCells.Max(cell => cell.Address.Y + cell.Span.Height);
        _lbxObjectHandler.CurrentState =ILbxObjectHandler.State.SelectedObjects;
        _lbxObjectHandler.SelectedCells.Clear();
        var rect = new Rectangle(minX, minY, maxX - minX, maxY - minY);
        if (isMerge)
        {
            _lbxObjectHandler.SelectedTableObj.CmbOn(rect);
        }
        else
        {
            _lbxObjectHandler.SelectedTableObj.CmbOff(rect);
        }

        _lbxObjectHandler.SelectedCells.Add(_lbxObjectHandler.SelectedTableObj.GetCell(new Point(minX, minY)));
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    public void ChangeCellSize(int? value, TableDataType type)
    {
        // Returns quietly when there is no handler, no value or no selected cell, and no undo
        // point is registered in those cases.
        if (_lbxObjectHandler is null || value == null) return;
        // Cells are sorted by X+Y, and the first and last are treated as opposite corners. Because
        // OrderBy is stable, ties keep their selection order.
        var list = _lbxObjectHandler.SelectedCells.OrderBy(c => c.Address.X + c.Address.Y).ToList();
        if (list.Count == 0) return;
        _undoManager.RegisterUndoPoint();
        var startCell = list[0];
        var endCell = list[list.Count - 1];

        // The rectangle uses inclusive ends: a start at (2,2) and an end at (4,3) give (2,2,3,2).
        var rect = new Rectangle(
            startCell.Address.X,
            startCell.Address.Y,
            endCell.Address.X - startCell.Address.X + 1,
            endCell.Address.Y - startCell.Address.Y + 1);

        if (type == TableDataType.Row)
        {
            _lbxObjectHandler.SelectedTableObj.SetCellHeight(rect, value.Value);
        }
        else
        {
            _lbxObjectHandler.SelectedTableObj.SetCellWidth(rect, value.Value);
        }

        // Reads SelectedCells[0] rather than the sorted list, which matches how
        // UpdateCellProperties picks its cell.
        _cellSize = _lbxObjectHandler.SelectedTableObj.GetCellSize(_lbxObjectHandler.SelectedCells[0]);
        _lbxObjectHandler.SetModified(false);
        _lbxObjectHandler.UpdateObjsInTableCollection();
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// セル範囲が矩形かどうか
    /// </summary>
    public bool SelectedCellRangeIsRect()
    {
        // Collects every distinct cell whose area meets the selection's bounding box (inclusive
        // ends, hence -1). A merged cell covers several positions but has one address, so it is
        // counted once. If only single cells (1,1) and (2,2) are selected, the box holds 4 cells
        // against 2 selected, which gives false. An empty selection makes Min throw.
        var minX = _lbxObjectHandler.SelectedCells.Select(c => c.Address.X).Min();
        var minY = _lbxObjectHandler.SelectedCells.Select(c => c.Address.Y).Min();
        var maxX = _lbxObjectHandler.SelectedCells.Select(c => c.Address.X + c.Span.Width - 1).Max();
        var maxY = _lbxObjectHandler.SelectedCells.Select(c => c.Address.Y + c.Span.Height - 1).Max();
        var deepCopy = new List<ITableCell>();

        for (var x = minX; x <= maxX; x++)
        for (var y = minY; y <= maxY; y++)
        {
            var cell = _lbxObjectHandler.SelectedTableObj.GetCell(new Point(x, y));
            if (cell == null) continue;
            if (deepCopy.Any(rc => rc.Address == cell.Address)) continue;
            deepCopy.Add(cell);
        }

        return deepCopy.Count == _lbxObjectHandler.SelectedCells.Count;
    }

    public void EqualizeCellSize(TableDataType type)
    {
        // The rectangle runs from the first cell of the selected line to its last cell, with
        // inclusive ends as in ChangeCellSize.
        var list = GetSingleSortCellList(type);
        if (list.Count == 0) return;

        _undoManager.RegisterUndoPoint();

        var rect = new Rectangle(
            list[0].Address.X,
            list[0].Address.Y,
            list[list.Count - 1].Address.X - list[0].Address.X + 1,
            list[list.Count - 1].Address.Y - list[0].Address.Y + 1);

        if (type == TableDataType.Row)
        {
            _lbxObjectHandler.SelectedTableObj.EquRow(rect);
        }
        else
        {
            _lbxObjectHandler.SelectedTableObj.EquClm(rect);
        }

        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    /// <summary>
    /// Sorts by X+Y and keeps the cells that share the first cell's Y for columns, or its X for
    /// rows. For the selection (1,1),(2,1),(1,2),(2,2), Column gives (1,1),(2,1) and Row gives
    /// (1,1),(1,2). An empty selection gives an empty list, and every caller accepts that.
    /// </summary>
    public List<ITableCell> GetSingleSortCellList(TableDataType type)
    {
        // Addressをステキな並び順にしておく
        var list = _lbxObjectHandler.SelectedCells.OrderBy(x => x.Address.X + x.Address.Y).ToList();
        if (list.Count == 0) return [];
        var firstCell = list.First();
        if (type == TableDataType.Column)
            return list.Where(x => x.Address.Y == firstCell.Address.Y).ToList();

        return list.Where(x => x.Address.X == firstCell.Address.X).ToList();
    }

    private void SelectedObjectChangedHandler(object? sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var objs = ExtractPtTableObject(sender as ObservableCollection<IPtObj>);
        // The table flags are refreshed only when exactly one table is among the selected objects;
        // otherwise the previous values stay.
        if (objs.Count == 1)
        {
            var pt = objs[0];
            UpdateProperties(pt);
        }
    }

    private void SelectedCellsChangedHandler(object? sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Subscribers are notified before _cellSize is recomputed, so during the callback
        // CellWidth and CellHeight still show the old selection.
        SelectedCellsChanged?.Invoke(sender as ObservableCollection<ITableCell>, e);
        UpdateCellProperties();
    }

    private void UpdateCellProperties()
    {
        if (_lbxObjectHandler.SelectedTableObj is null || _lbxObjectHandler.SelectedCells.Count == 0)
        {
            _cellSize = null;
        }
        else
        {
            _cellSize = _lbxObjectHandler.SelectedTableObj.GetCellSize(_lbxObjectHandler.SelectedCells[0]);
        }

        // A null property name tells WPF bindings that every property has changed.
        RaisePropertyChanged(null);
    }

    private void UpdateProperties(ITableObj tableObj)
    {
        var prop = tableObj.GetTableProperty();
        // Writes to the fields rather than the setters, so showing a table's values does not write
        // them back to the tables.
        _canKeepSize = prop.CanKeepSize;
        _isAutoSize = prop.IsAutoSize;
        RaisePropertyChanged(null);
    }

    private List<ITableObj> ExtractPtTableObject(Collection<IPtObj> collection)
    {
        return collection.OfType<ITableObj>().ToList();
    }

    /// <summary>
    /// Does nothing without a handler. The undo call here is null-conditional, unlike the cell
    /// commands, and the action runs on every table among the selected objects.
    /// </summary>
    private void EditTableObject(Action<ITableObj> process)
    {
        if (_lbxObjectHandler is null)
        {
            return;
        }

        _undoManager?.RegisterUndoPoint();
        ExtractPtTableObject(_lbxObjectHandler.SelectedObjects).ForEach(table => { process.Invoke(table); });
        _lbxObjectHandler.IsRerenderRequired.Value = true;
    }

    private void EditTableProperty(Action<TableProperty> process)
    {
        EditTableObject(table =>
        {
            // TableProperty is read, changed and written back with SetTableProperty, because a
            // change only reaches the table through that call.
            var prop = table.GetTableProperty();
            process.Invoke(prop);
            table.SetTableProperty(prop);
        });
    }

    private void ChangeCanKeepSize(bool canKeepSize)
    {
        EditTableProperty(p => { p.CanKeepSize = canKeepSize; });
    }

    private void ChangeIsAutoSize(bool isAutoSize)
    {
        EditTableProperty(p => { p.IsAutoSize = isAutoSize; });
    }
}
