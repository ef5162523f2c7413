/*
 * Backs a table property panel by binding reactive properties two-way to three property objects:
 * one for the table, one for the drawing and one for color. The constructor creates the enable
 * flags and listens for display-unit changes. OnNavigatedTo then reads the three objects from the
 * navigation parameters and builds the synchronized properties and commands. Until it runs, those
 * properties and commands are null. Each change in the table's selected cells recomputes which
 * row, column, size and merge actions are enabled, and each command forwards to the table property
 * with a Row or Column kind.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Prism.Commands;
using Prism.Events;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// テーブルプロパティ
/// </summary>
public class TablePropertyViewModel : ObjectPropertyViewModel
{
    #region Members
    /// <summary>
    /// Read once from the application info service and replaced on every unit event; it drives
    /// GeneralUnitText, NumericUpDownStep and Decimal.
    /// </summary>
    private DisplayUnit _displayUnit;
    
    /// <summary>
    /// Null until OnNavigatedTo assigns it, so the cell length limits fall back to 0 before
    /// navigation.
    /// </summary>
    private PtTableObjectProperty _ptTableObjectProperty;

    /// <summary>
    /// Source of the line and fill settings and of the fill, edge and cell visibility flags.
    /// </summary>
    private DrawingProperty _drawingProperty;

    /// <summary>
    /// Source of the color list and of every selected color.
    /// </summary>
    private PtObjectColorProperty _colorProperty;
    #endregion

    #region Properties

    public override string Header => Resource.ELblObjPnlTableTable;
    public override PtObjectType ObjectType => PtObjectType.Table;
    /// <summary>
    /// Same collection instance as the drawing property's list, assigned on navigation; the edge
    /// and fill lists below follow the same pattern.
    /// </summary>
    public ObservableCollection<PenWidthDisplayObject> WeightList { get; set; }
    public ObservableCollection<LineStyleDisplayObject<PenStyle>> LineStyleList { get; set; }
    public ObservableCollection<LineStyleDisplayObject<EdgeStyle>> StartEdgeStyleList { get; set; }
    public ObservableCollection<LineStyleDisplayObject<EdgeStyle>> EndEdgeStyleList { get; set; }
    public ObservableCollection<FillPatternDisplayObject> FillPatternList { get; set; }

    /// <summary>
    /// The color property's ObjectSupportColors collection, shared rather than rebuilt here.
    /// </summary>
    public ObservableCollectionExtended<Model.DisplayModel.ObjectColor> ObjectColorList { get; private set; }


    /// <summary>
    /// Synchronized with the table's CanKeepSize; CanKeepSizeIsChecked refers to this same
    /// instance.
    /// </summary>
    public ReactiveProperty<bool> FixTableSizeIsChecked { get; set; }
    /// <summary>
    /// True only while no cell is selected; the same holds for FixCellSizeIsEnabled.
    /// </summary>
    public ReactiveProperty<bool> FixTableSizeIsEnabled { get; }
    /// <summary>
    /// Inverted view of IsAutoSize, so it is checked when auto size is off, while
    /// IsAutoSizeIsChecked shows the uninverted value.
    /// </summary>
    public ReactiveProperty<bool> FixCellSizeIsChecked { get; set; }
    public ReactiveProperty<bool> FixCellSizeIsEnabled { get; }
    public ReactiveProperty<bool> InsertRowsIsEnabled { get; }
    public ReactiveProperty<bool> InsertColumnsIsEnabled { get; }
    public ReactiveProperty<bool> CanKeepSizeIsChecked { get; set; }
    public ReactiveProperty<bool> IsAutoSizeIsChecked { get; set; }
    public ReactiveProperty<PenWidthDisplayObject> SelectedWeight { get; set; }
    public ReactiveProperty<LineStyleDisplayObject<PenStyle>> SelectedLineStyle { get; set; }
    public ReactiveProperty<LineStyleDisplayObject<EdgeStyle>> SelectedStartEdgeStyle { get; set; }
    public ReactiveProperty<LineStyleDisplayObject<EdgeStyle>> SelectedEndEdgeStyle { get; set; }
    public ReactiveProperty<FillPatternDisplayObject> SelectedFillPattern { get; set; }
    public ReactiveProperty<Model.DisplayModel.ObjectColor> SelectedObjectPenColor { get; private set; }
    public ReactiveProperty<Model.DisplayModel.ObjectColor> SelectedObjectBrushColor { get; private set; }
    public ReactiveProperty<Model.DisplayModel.ObjectColor> SelectedObjectBackgroundColor { get; private set; }
    public ReactiveProperty<Model.DisplayModel.ObjectColor> SelectedCellBackgroundColor { get; private set; }
    public ReactiveProperty<Model.DisplayModel.ObjectColor> SelectedCellBrushColor { get; private set; }
    /// <summary>
    /// True only when cells are selected and the selected rows do not span the whole table height;
    /// DeleteColumnsIsEnabled applies the same rule to widths.
    /// </summary>
    public ReactiveProperty<bool> DeleteRowsIsEnabled { get; set; }
    public ReactiveProperty<bool> DeleteColumnsIsEnabled { get; set; }
    public ReactiveProperty<bool> CellHeightIsEnabled { get; }
    public ReactiveProperty<bool> CellWidthIsEnabled { get; }
    public ReactiveProperty<double?> CellHeight { get; set; }
    public ReactiveProperty<double?> CellWidth { get; set; }
    /// <summary>
    /// Needs at least two selected cells that the table property reports as forming a rectangle.
    /// </summary>
    public ReactiveProperty<bool> MergeIsEnabled { get; }
    /// <summary>
    /// True when any selected cell's width span plus height span exceeds 2; a 2×1 cell gives 3,
    /// while a plain 1×1 cell gives 2.
    /// </summary>
    public ReactiveProperty<bool> UnMergeIsEnabled { get; }
    public ReactiveProperty<bool> IsCellEnabled { get; private set; }
    public ReactiveProperty<bool> EqualizeRowsIsEnabled { get; }
    public ReactiveProperty<bool> EqualizeColumnsIsEnabled { get; }
    public ReactiveProperty<bool> IsObjectColorVisible { get; private set; }
    public ReactiveProperty<bool> EdgeIsVisible { get; private set; }
    public ReactiveProperty<bool> FillIsVisible { get; private set; }
    /// <summary>
    /// Derived one-way from FillPatternId; true for any id other than null or -1.
    /// </summary>
    public ReadOnlyReactiveProperty<bool> IsPatternFilled { get; private set; }
    public DelegateCommand InsertRowsCommand { get; set; }
    public DelegateCommand InsertColumnsCommand { get; set; }
    public DelegateCommand EqualizeRowsCommand { get; set; }
    public DelegateCommand EqualizeColumnsCommand { get; set; }
    public DelegateCommand MergeCommand { get; set; }
    public DelegateCommand UnMergeCommand { get; set; }
    public DelegateCommand DeleteRowsCommand { get; set; }
    public DelegateCommand DeleteColumnsCommand { get; set; }


    /// <summary>
    /// Enum name of the current unit, refreshed by the unit event handler.
    /// </summary>
    public string GeneralUnitText => _displayUnit.ToString();

    /// <summary>
    /// NumericUpDownのステップ値
    /// 単位がmmとの場合は1,それ以外は0.1
    /// </summary>
    public double NumericUpDownStep => _displayUnit == DisplayUnit.Mm ? 1 : 0.1;

    /// <summary>
    /// NumericUpDownの有効桁数
    /// 単位がmmとの場合は1,それ以外は2
    /// </summary>
    public double Decimal => _displayUnit == DisplayUnit.Mm ? 1 : 2;

    /// <summary>
    /// Re-raised on every unit change because the table property converts the limit into the unit
    /// it is given.
    /// </summary>
    public double MaximumCellLength => _ptTableObjectProperty?.MaxCellLength ?? 0;

    /// <summary>
    /// Also re-raised in WeightChanged whenever the selected line weight changes.
    /// </summary>
    public double MinimumCellLength => _ptTableObjectProperty?.MinCellLength ?? 0;

    #endregion

    #region Constructor
    /// <summary>
    /// Insert, delete, size and merge flags start false and the fix-size flags start true, matching
    /// what SelectedCellsChanged sets for an empty selection. The equalize flags also start false,
    /// but that method derives them from the table instead.
    /// </summary>
    public TablePropertyViewModel(IApplicationInfoService applicationInfoService, IEventAggregator eventAggregator) : base(false)
    {
        _displayUnit = applicationInfoService.GetUnit();
        InsertRowsIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        InsertColumnsIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        FixTableSizeIsEnabled = new ReactiveProperty<bool>(true, ReactivePropertyMode.Default).AddTo(_disposables);
        FixCellSizeIsEnabled = new ReactiveProperty<bool>(true, ReactivePropertyMode.Default).AddTo(_disposables);
        EqualizeRowsIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        EqualizeColumnsIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        DeleteRowsIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        DeleteColumnsIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        CellWidthIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        CellHeightIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        MergeIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
        UnMergeIsEnabled = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);

        // When the display unit changes, the unit is pushed into the table property before the
        // notifications, so the cell length limits are read in the new unit. This handler skips
        // _ptTableObjectProperty while none is assigned.
        eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>().Subscribe(unit =>
             {
                 _displayUnit = unit;
                 if (_ptTableObjectProperty != null)
                 {
                     _ptTableObjectProperty.Unit = unit;
                 }
                 RaisePropertyChanged(nameof(MaximumCellLength));
                 RaisePropertyChanged(nameof(MinimumCellLength));
                 RaisePropertyChanged(nameof(GeneralUnitText));
                 RaisePropertyChanged(nameof(NumericUpDownStep));
                 RaisePropertyChanged(nameof(Decimal));
             }).AddTo(_disposables);
    }

    #endregion

    /// <summary>
    /// The parameters must hold "TableProperty", "DrawingProperty" and "ColorProperty"; a missing
    /// or mistyped table entry leaves a null that fails when the unit is set just below.
    /// </summary>
    public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        _ptTableObjectProperty = navigationContext.Parameters["TableProperty"] as PtTableObjectProperty;
        _drawingProperty = navigationContext.Parameters["DrawingProperty"] as DrawingProperty;
        _colorProperty = navigationContext.Parameters["ColorProperty"] as PtObjectColorProperty;
        // The unit is set before any binding reads cell sizes, so values appear in the current
        // display unit.
        _ptTableObjectProperty.Unit = _displayUnit;
        _ptTableObjectProperty.SelectedCellsChanged += SelectedCellsChanged;
        // The matching unhook goes into _disposables, so releasing the subscriptions also detaches
        // this handler from the table property's event.
        _disposables.Add(System.Reactive.Disposables.Disposable.Create(UnsubscribeSelectedCellsChanged));

        FixTableSizeIsChecked = _ptTableObjectProperty.ToReactivePropertyAsSynchronized(x => x.CanKeepSize).AddTo(_disposables);
        // Converts both ways with negation: IsAutoSize false shows as checked, and checking it
        // writes IsAutoSize false.
        FixCellSizeIsChecked = _ptTableObjectProperty.ToReactivePropertyAsSynchronized(x => x.IsAutoSize, x => !x, x => !x).AddTo(_disposables);
        CanKeepSizeIsChecked = FixTableSizeIsChecked;
        IsAutoSizeIsChecked = _ptTableObjectProperty.ToReactivePropertyAsSynchronized(x => x.IsAutoSize).AddTo(_disposables);
        // ReactiveProperty replays its current value on subscribe, and Skip(1) drops that replay
        // so FocusView runs only on later changes.
        FixTableSizeIsChecked.Skip(1).Subscribe(FixTableSizeCheckChanged).AddTo(_disposables);
        FixCellSizeIsChecked.Skip(1).Subscribe(FixCellSizeCheckChanged).AddTo(_disposables);
        CellWidth = _ptTableObjectProperty.ToReactivePropertyAsSynchronized(x => x.CellWidth).AddTo(_disposables);
        CellHeight = _ptTableObjectProperty.ToReactivePropertyAsSynchronized(x => x.CellHeight).AddTo(_disposables);
        InsertRowsCommand = new DelegateCommand(InsertRows);
        InsertColumnsCommand = new DelegateCommand(InsertColumns);
        EqualizeRowsCommand = new DelegateCommand(Rows);
        EqualizeColumnsCommand = new DelegateCommand(Columns);
        DeleteRowsCommand = new DelegateCommand(DeleteRows);
        DeleteColumnsCommand = new DelegateCommand(DeleteColumns);
        MergeCommand = new DelegateCommand(Merge);
        UnMergeCommand = new DelegateCommand(UnMerge);

        // Lines and fill of the table are the shared drawing model's.
        WeightList = _drawingProperty.WeightList;
        LineStyleList = _drawingProperty.LineStyleList;
        StartEdgeStyleList = _drawingProperty.StartEdgeStyleList;
        EndEdgeStyleList = _drawingProperty.EndEdgeStyleList;
        FillPatternList = _drawingProperty.FillPatternList;
        // The model stores a nullable width, so SetWeight looks up the display object with that
        // width, yielding null when none matches. The way back takes Width, null-safe; for
        // example, a model weight of 3 selects the first list item whose Width is 3.
        SelectedWeight = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.Weight, SetWeight, x => x?.Width).AddTo(_disposables);
        // Not skipped, so WeightChanged also runs once right away with the initial weight.
        SelectedWeight.Subscribe(WeightChanged).AddTo(_disposables);
        SelectedLineStyle = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.LineStyle, SetLineStyle, x => x?.Style).AddTo(_disposables);
        SelectedStartEdgeStyle = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.StartEdgeStyle, SetStartEdgeStyle, x => x?.Style).AddTo(_disposables);
        SelectedEndEdgeStyle = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.EndEdgeStyle, SetEndEdgeStyle, x => x?.Style).AddTo(_disposables);
        SelectedFillPattern = _drawingProperty.ToReactivePropertyAsSynchronized(x => x.FillPatternId, SetFillPattern, x => x?.PatternId).AddTo(_disposables);
        // Pattern id -1 is no fill.
        IsPatternFilled = _drawingProperty.ObserveProperty(x => x.FillPatternId).Select(x => x is not null and not -1).ToReadOnlyReactiveProperty().AddTo(_disposables);
        // One-way: these observe the drawing property, and values set on them are not written back
        // to it.
        FillIsVisible = _drawingProperty.ObserveProperty(x => x.IsFillPatternEnabled).ToReactiveProperty().AddTo(_disposables);
        EdgeIsVisible = _drawingProperty.ObserveProperty(x => x.IsEdgeEnabled).ToReactiveProperty().AddTo(_disposables);
        IsCellEnabled = _drawingProperty.ObserveProperty(x => x.IsCellEnabled).ToReactiveProperty().AddTo(_disposables);

        // List reference shared with the color property, like the drawing lists above.
        ObjectColorList = _colorProperty.ObjectSupportColors;
        IsObjectColorVisible = _colorProperty.ObserveProperty(x => x.IsObjectColorVisible).ToReactiveProperty().AddTo(_disposables);
        SelectedObjectPenColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectPenColor).AddTo(_disposables);
        SelectedObjectBrushColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectBrushColor).AddTo(_disposables);
        SelectedObjectBackgroundColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.ObjectBackgroundColor).AddTo(_disposables);
        SelectedCellBrushColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.CellBrushColor).AddTo(_disposables);
        SelectedCellBackgroundColor = _colorProperty.ToReactivePropertyAsSynchronized(x => x.CellBackgroundColor).AddTo(_disposables);
        // The properties above are plain auto-properties that raise nothing when reassigned, so a
        // null name tells bindings that every property changed and must be re-read.
        RaisePropertyChanged(null);
    }

    #region Public Method
    #endregion

    #region Private Method
    /// <summary>
    /// Receives the selected cells collection itself as sender, so every flag below is recomputed
    /// from its current count on each add, remove or reset.
    /// </summary>
    private void SelectedCellsChanged(ObservableCollection<ITableCell> sender,
                                        NotifyCollectionChangedEventArgs e)
    {
        InsertRowsIsEnabled.Value = sender.Count > 0;
        InsertColumnsIsEnabled.Value = sender.Count > 0;
        FixTableSizeIsEnabled.Value = !(sender.Count > 0);
        FixCellSizeIsEnabled.Value = !(sender.Count > 0);
        // Enabled when the table property's single-sort list for rows has more than one entry; the
        // column flag uses the column list the same way.
        EqualizeRowsIsEnabled.Value =
            _ptTableObjectProperty.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Row).Count > 1;
        EqualizeColumnsIsEnabled.Value =
            _ptTableObjectProperty.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Column).Count > 1;
        // Compares the summed height spans of the row list with the height of
        // _lbxObjectHandler.SelectedTableObj. If the table is 4 high and the spans sum to 4,
        // deletion is disabled, so the selection must leave at least part of the table's height.
        DeleteRowsIsEnabled.Value = sender.Count > 0 && !(_ptTableObjectProperty.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Row).Sum(x => x.Span.Height) == _lbxObjectHandler.SelectedTableObj.Size.Height);
        DeleteColumnsIsEnabled.Value = sender.Count > 0 && !(_ptTableObjectProperty.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Column).Sum(x => x.Span.Width) == _lbxObjectHandler.SelectedTableObj.Size.Width);
        CellWidthIsEnabled.Value = sender.Count > 0;
        CellHeightIsEnabled.Value = sender.Count > 0;
        // Merging needs more than one cell, and the table property must confirm the selection is
        // rectangular.
        MergeIsEnabled.Value = sender.Count > 1 && _ptTableObjectProperty.SelectedCellRangeIsRect();
        UnMergeIsEnabled.Value = sender.Count > 0
                                 && sender.Any(c => c.Span.Width + c.Span.Height > 2);
    }

    /// <summary>
    /// Invoked through the disposable created in OnNavigatedTo, not called directly.
    /// </summary>
    private void UnsubscribeSelectedCellsChanged()
    {
        _ptTableObjectProperty.SelectedCellsChanged -= SelectedCellsChanged;
    }

    #endregion

    #region Command Methods
    /// <summary>
    /// The checked value already reaches the table through the synchronized property, so these
    /// handlers only return focus to the view.
    /// </summary>
    private void FixTableSizeCheckChanged(bool x) => FocusView();
    private void FixCellSizeCheckChanged(bool x) => FocusView();
    /// <summary>
    /// FirstOrDefault returns null when no item matches, and the synchronized property's
    /// back-conversion handles that null with x?.Width.
    /// </summary>
    private PenWidthDisplayObject SetWeight(int? x) => WeightList.FirstOrDefault(w => w.Width == x);

    private void WeightChanged(PenWidthDisplayObject a)
    {
        RaisePropertyChanged(nameof(MinimumCellLength));
    }

    /// <summary>
    /// Same lookup pattern for line style, both edge styles and fill pattern, matching on Style or
    /// PatternId.
    /// </summary>
    private LineStyleDisplayObject<PenStyle> SetLineStyle(PenStyle? x) => LineStyleList.FirstOrDefault(f => f.Style == x);
    private LineStyleDisplayObject<EdgeStyle> SetStartEdgeStyle(EdgeStyle? x) => StartEdgeStyleList.FirstOrDefault(f => f.Style == x);
    private LineStyleDisplayObject<EdgeStyle> SetEndEdgeStyle(EdgeStyle? x) => EndEdgeStyleList.FirstOrDefault(f => f.Style == x);
    private FillPatternDisplayObject SetFillPattern(int? x) => FillPatternList.FirstOrDefault(f => f.PatternId == x);
    /// <summary>
    /// The commands have no can-execute check, so the IsEnabled flags from SelectedCellsChanged are
    /// what gate them in the view.
    /// </summary>
    private void InsertRows()
    {
        _ptTableObjectProperty.InsertCells(PtTableObjectProperty.TableDataType.Row);
    }
    private void InsertColumns()
    {
        _ptTableObjectProperty.InsertCells(PtTableObjectProperty.TableDataType.Column);
    }
    /// <summary>
    /// Equalizes the sizes of the selected rows through the table property; Columns does the same
    /// for columns.
    /// </summary>
    private void Rows()
    {
        _ptTableObjectProperty.EqualizeCellSize(PtTableObjectProperty.TableDataType.Row);
    }
    private void Columns()
    {
        _ptTableObjectProperty.EqualizeCellSize(PtTableObjectProperty.TableDataType.Column);
    }
    /// <summary>
    /// Deletes along the Row kind; the enable flag above disables this when the selection spans the
    /// table's full height.
    /// </summary>
    private void DeleteRows()
    {
        _ptTableObjectProperty.DeleteCells(PtTableObjectProperty.TableDataType.Row);
    }
    private void DeleteColumns()
    {
        _ptTableObjectProperty.DeleteCells(PtTableObjectProperty.TableDataType.Column);
    }
    /// <summary>
    /// Merge and UnMerge share one table property method, picking the operation with a true or
    /// false flag.
    /// </summary>
    private void Merge()
    {
        _ptTableObjectProperty.MergeOrUnMergeCells(true);
    }
    private void UnMerge()
    {
        _ptTableObjectProperty.MergeOrUnMergeCells(false);
    }

    #endregion

    #region Debag Methods
    #endregion
}
