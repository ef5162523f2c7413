using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Collections.ObjectModel;

namespace PrinoRa.Wpf.ViewModels;

internal partial class MenuBarViewModel
{
    #region INavigationAware
    /// <summary>
    /// Takes the shared handler, undo manager and property objects that MainViewModel passes to
    /// every region view, and listens to the property objects that Destroy detaches from.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        var parameters = navigationContext.Parameters;
        _loadFile = parameters["LoadFileModel"] as LoadFileModel;
        _lbxObjectHandler = parameters["LbxObjectHandler"] as ILbxObjectHandler;
        _tableSourceLoader = parameters["TableSourceLoader"] as ITableSourceLoader;
        _operationDelegate = parameters["OperationDelegate"] as IOperationDelegate;
        _lbxViewRenderer = parameters["LbxViewRenderer"] as ILbxViewRenderer;
        _undoManager = parameters["UndoManager"] as IUndoManager;
        _lbxFileOperator = parameters["LbxFileOperator"] as LbxFileOperator;
        _saveLbxsFileAgent = parameters["SaveLbxsFileAgent"] as SaveLbxsFileAgent;
        _cellProperty = parameters["CellProperty"] as PtCellObjectProperty;
        _ptObjectLayoutProperty = parameters["PtObjectLayoutProperty"] as PtObjectLayoutProperty;
        _fontProperty = parameters["FontProperty"] as PtFontObjectProperty;
        _textProperty = parameters["TextProperty"] as PtTextObjectProperty;
        _imageProperty = parameters["ImageProperty"] as PtImageObjectProperty;
        _tableProperty = parameters["TableProperty"] as PtTableObjectProperty;
        _dateTimeProperty = parameters["DateTimeProperty"] as PtDateTimeObjectProperty;
        _drawingProperty = parameters["DrawingProperty"] as DrawingProperty;
        _numberingProperty = parameters["NumberingProperty"] as NumberingProperty;
        _mergeFieldProperty = parameters["MergeFieldProperty"] as MergeFieldProperty;
        _defaultJobName = parameters["DefaultJobName"] as string;
        _selectedTextInsertMethod = parameters["SelectedTextInsertMethod"] as ReactiveProperty<PopupObjectInfo.ObjectId>;
        _selectedShapeInsertMethod = parameters["SelectedShapeInsertMethod"] as ReactiveProperty<PopupObjectInfo.ObjectId>;

        _fontProperty.PropertyChanged += FontPropertyChanged;
        _textProperty.PropertyChanged += TextPropertyChanged;
        _imageProperty.PropertyChanged += ImagePropertyChanged;
        _dateTimeProperty.PropertyChanged += DateTimePropertyChanged;
        _drawingProperty.PropertyChanged += DrawingPropertyChanged;
        _mergeFieldProperty.JoinedFieldList.CollectionChanged += JoinedFieldsChangeHandler;
        UpdateJoinedFieldMenuCollection(_mergeFieldProperty.JoinedFieldList);

        // The Format menu has one item per entry of the property objects' lists and per name of
        // the item enums; the font items are (re)built from FontNameList by FontNameListChanged,
        // which also sets every item's enabled state for the current selection.
        SizeList.AddRange(_fontProperty.FontSizeList.Select((_, i) => new TextSize(_fontProperty, i)));
        StyleList.AddRange(EnumUtil.GetValues<TextStyleName>().Select(x => new TextStyle(x, _fontProperty)));
        AlignmentList.AddRange(EnumUtil.GetValues<TextAlignmentName>().Select(x => new TextAlignment(x, _textProperty)));
        OrientationList.AddRange(EnumUtil.GetValues<OrientationName>().Select(x => new TextOrientation(x, _textProperty)));
        CharSpacingList.AddRange(EnumUtil.GetValues<NumericUpDownName>().Select(x => new TextCharSpacing(x, _textProperty)));
        LineSpacingList.AddRange(EnumUtil.GetValues<NumericUpDownName>().Select(x => new TextLineSpacing(x, _textProperty)));
        TextBoxList.AddRange(EnumUtil.GetValues<TextBoxName>().Select(x => new TextBoxNameItem(x, _textProperty)));
        FillPatternList.AddRange(_drawingProperty.FillPatternList.Select(x => new FillPattern(_drawingProperty, x)));
        SetImageMenuItem(EnumUtil.GetValues<ImageCtrlName>());
        SetDateTimeMenuItem();
        _fontProperty.FontNameList.CollectionChanged += FontNameListChanged;
        FontNameListChanged(null, null);

        // The menu's check marks follow the same property objects as the text, numbering and
        // layout panels.
        IsKumimoji = _textProperty.ToReactivePropertyAsSynchronized(x => x.IsKumimoji).AddTo(_disposables);
        IsKumimojiEnabled = _textProperty.ObserveProperty(x => x.IsKumimojiEnabled).ToReactiveProperty().AddTo(_disposables);
        IsChangeFontStyleEnabled = _fontProperty.ObserveProperty(x => x.IsChangeFontStyleEnabled).ToReadOnlyReactiveProperty().AddTo(_disposables);
        IsNumberingChecked = _numberingProperty.IsNumberingChecked;
        NumberingEnable = _numberingProperty.NumberingCheckEnable;
        IsFitToPrintAreaChecked = _ptObjectLayoutProperty.IsFitToPrintableAreaEnabled;
        // Align and Justify read the tick, so they are asked again when it changes.
        IsFitToPrintAreaChecked.Subscribe(_ => UpdateOptionsEnable()).AddTo(_disposables);
        RaisePropertyChanged(nameof(IsKumimoji));
        RaisePropertyChanged(nameof(IsKumimojiEnabled));
        RaisePropertyChanged(nameof(IsChangeFontStyleEnabled));
        RaisePropertyChanged(nameof(IsNumberingChecked));
        RaisePropertyChanged(nameof(NumberingEnable));
        RaisePropertyChanged(nameof(IsFitToPrintAreaChecked));

        // The View menu shows and sets the editor's own ruler, grid and panel states.
        IsRulerVisible = _operationDelegate.IsRulerVisible;
        IsGridVisible = _operationDelegate.IsGridVisible;
        IsLeftPanelExpanded = _operationDelegate.IsLeftPanelExpanded;
        IsRightPanelExpanded = _operationDelegate.IsRightPanelExpanded;
        IsObjectListPanelExpanded = _operationDelegate.IsObjectListPanelExpanded;
        RaisePropertyChanged(nameof(IsRulerVisible));
        RaisePropertyChanged(nameof(IsGridVisible));
        RaisePropertyChanged(nameof(IsLeftPanelExpanded));
        RaisePropertyChanged(nameof(IsRightPanelExpanded));
        RaisePropertyChanged(nameof(IsObjectListPanelExpanded));

        // Selection and z-order changes refresh the edit, layout and table commands.
        _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectsChangedHandler;
        _lbxObjectHandler.SelectedCells.CollectionChanged += SelectedCellsChangedHandler;
        _lbxObjectHandler.ObjectsZOrderChanged += ObjectsZOrderChanged;
        _disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
        {
            _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectsChangedHandler;
            _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectedCellsChangedHandler;
            _lbxObjectHandler.ObjectsZOrderChanged -= ObjectsZOrderChanged;
        }));

        // A save can change whether Export is enabled; the operator lives as long as the window.
        _lbxFileOperator.Saved += LbxFileSaved;
        ExportCommand.RaiseCanExecuteChanged();
    }
    #endregion
}
