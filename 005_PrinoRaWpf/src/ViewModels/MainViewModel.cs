/*
 * Runs one label-editing window: it holds the label document (`_lbx`) and wires it to an object
 * handler, an undo manager, a family of property models and the Prism regions that show the
 * editor. `InitializeNewLabel` or `InitializeFromLbx` has to set `_lbx` before `LoadedCommand`
 * runs, because Loaded dereferences it to build the handler, the renderer and the file operator.
 * Loaded then passes one shared `NavigationParameters` set to every region, so all views work on
 * the same handler, undo manager and property instances. The keyboard and context-menu commands
 * forward to those objects; their CanExecute state is refreshed when the context menu opens or the
 * table-cell selection changes. Zoom is a percent kept between 25 and 400 and stored in
 * preferences. Closing asks about unsaved changes, and Closed deletes the temp directory and
 * disposes every subscription.
 */
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Extension;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using LbxFile;
using System.Drawing;
using LibLbx;
using Application = System.Windows.Application;
using PrintSettings = LibLbx.PrintSettings;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// Most private fields stay null until `LoadedCommand` runs, so CanExecute lambdas that can be
    /// queried earlier read them through `?.` and compare with `== true`, which treats a missing
    /// object as "not executable".
    /// </summary>
    public class MainViewModel : BindableBase, IDisposable, IWindowViewModel
    {
        /// <summary>
        /// Assigned from outside after construction. The navigation queued in Loaded uses it
        /// without a null check, so it must be set before that dispatcher callback runs;
        /// `ShowFavoritesTabInThisWindow` and `Dispose` tolerate null.
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        public DelegateCommand LoadedCommand { get; }
        public DelegateCommand ClosedCommand { get; }
        public DelegateCommand<CancelEventArgs> ClosingCommand { get; }
        public DelegateCommand<KeyEventArgs> PreviewKeyDownCommand { get; }
        public DelegateCommand<DragEventArgs> DropCommand { get; }
        public DelegateCommand<DragEventArgs> LbxRegionDragOverCommand { get; }
        public DelegateCommand<DragEventArgs> DatabaseRegionDragOverCommand { get; }
        public DelegateCommand KeyGesture_ZoomIn { get; }
        public DelegateCommand KeyGesture_ZoomOut { get; }
        public DelegateCommand KeyGesture_ToggleRulerVisible { get; }
        public DelegateCommand KeyGesture_RotateR { get; }
        public DelegateCommand KeyGesture_RotateL { get; }
        public DelegateCommand KeyGesture_Undo { get; }
        public DelegateCommand KeyGesture_Redo { get; }
        public DelegateCommand KeyGesture_MoveForeground { get; }
        public DelegateCommand KeyGesture_MoveBackground { get; }
        public DelegateCommand KeyGesture_MoveForward { get; }
        public DelegateCommand KeyGesture_MoveBackward { get; }
        public DelegateCommand KeyGesture_LayoutLarger { get; }
        public DelegateCommand KeyGesture_LayoutSmaller { get; }
        public DelegateCommand KeyGesture_TextLargerSize { get; }
        public DelegateCommand KeyGesture_TextSmallerSize { get; }
        public DelegateCommand KeyGesture_TextAlignLeft { get; }
        public DelegateCommand KeyGesture_TextAlignCenter { get; }
        public DelegateCommand KeyGesture_TextAlignRight { get; }
        public DelegateCommand KeyGesture_TextBold { get; }
        public DelegateCommand KeyGesture_TextItalic { get; }
        public DelegateCommand KeyGesture_TextUnderline { get; }
        public DelegateCommand KeyGesture_OpenDatabase { get; }
        public DelegateCommand KeyGesture_HelpWebsite { get; }
        public DelegateCommand KeyGesture_Delete { get; }

        /// <summary>
        /// Holds the zoom as a whole percent; the Loaded subscription turns it into the renderer's
        /// scale factor, so 150 becomes 1.5.
        /// </summary>
        public ReactiveProperty<int> SelectedLbxViewScalePercent { get; }
        /// <summary>
        /// Works as a one-shot trigger: each write of true asks the view to zoom one step, from the
        /// keyboard, Ctrl+wheel or the operation delegate.
        /// </summary>
        public ReactiveProperty<bool> RaiseZoomPlusButtonPushEvent { get; }
        public ReactiveProperty<bool> RaiseZoomMinusButtonPushEvent { get; }
        public ReactiveProperty<bool> IsZoomPlusButtonEnabled { get; }
        public ReactiveProperty<bool> IsZoomMinusButtonEnabled { get; }

        public ReactiveProperty<bool> DatabaseViewIsVisible { get; }
        public ReactiveProperty<string> DatabaseViewHeight { get; }

        public ReactiveProperty<string> Title { get; }

        public ReactiveProperty<bool> IsLeftPanelExpanded { get; }
        public ReactiveProperty<bool> IsRightPanelExpanded { get; }
        public ReactiveProperty<bool> IsObjectListPanelExpanded { get; }
        
        

        /// <summary>
        /// Recomputed each time a printer-change event for this window arrives; the transfer
        /// command's CanExecute reads it.
        /// </summary>
        public ReactiveProperty<bool> IsTransferSupported { get; } = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> IsCustomCommandSupported { get; } = new ReactiveProperty<bool>();

        public DelegateCommand ContextMenu_Cut { get; }
        public DelegateCommand ContextMenu_Copy { get; }
        public DelegateCommand ContextMenu_Paste { get; }
        public DelegateCommand ContextMenu_Group { get; }
        public DelegateCommand ContextMenu_Ungroup { get; }
        public DelegateCommand ContextMenu_BringFront { get; }
        public DelegateCommand ContextMenu_SendBack { get; }
        public DelegateCommand ContextMenu_CreateLinkText { get; }
        public DelegateCommand ContextMenu_CreateLinkBarcode { get; }
        public DelegateCommand ContextMenu_Link { get; }
        public DelegateCommand ContextMenu_Unlink { get; }
        public DelegateCommand ContextMenu_AddCutline { get; }
        public DelegateCommand ContextMenu_RemoveCutline { get; }
        public DelegateCommand ContextMenu_CutlineSettings { get; }
        public DelegateCommand ContextMenu_AddToFavorite { get; }
        public ReactiveProperty<Visibility> ContextMenu_IsMergeFieldMenuVisible { get; }
        /// <summary>
        /// Null until Loaded creates `_mergeFieldProperty`, which is why Loaded raises
        /// PropertyChanged for this name once the property exists.
        /// </summary>
        public ObservableCollectionExtended<string> ContextMenu_DatabaseFieldList => _mergeFieldProperty?.MergeFieldList;
        public ReactiveProperty<string> ContextMenu_SelectedDatabaseField { get; }
        public DelegateCommand<string> ContextMenu_ChangeDatabaseField { get; }
        public DelegateCommand ContextMenu_Numbering { get; }
        public DelegateCommand ContextMenu_CombineCharacters { get; }
        public ReactiveProperty<Visibility> ContextMenu_TableCellMenuIsVisible { get; }
        public ReactiveProperty<Visibility> ContextMenu_EditingTextMenuIsVisible { get; }
        public ReactiveProperty<Visibility> ContextMenu_SelectedObjectMenuIsVisible { get; }
        public ReactiveProperty<Visibility> ContextMenu_LinkObjectMenuIsVisible { get; }
        public ReactiveProperty<Visibility> ContextMenu_AddToFavoriteMenuIsVisible { get; }
        public ReactiveProperty<Visibility> ContextMenu_TextMenuSeparatorIsVisible { get; }
        public DelegateCommand ContextMenu_InsertRow { get; }
        public DelegateCommand ContextMenu_InsertColumn { get; }
        public DelegateCommand ContextMenu_DeleteRow { get; }
        public DelegateCommand ContextMenu_DeleteColumn { get; }
        public DelegateCommand ContextMenu_EqualizeRowsHeight { get; }
        public DelegateCommand ContextMenu_EqualizeColumnsWidth { get; }
        public DelegateCommand ContextMenu_JoinCells { get; }
        public DelegateCommand ContextMenu_SeparateCells { get; }
        public DelegateCommand ContextMenu_SetCellWidth { get; }
        public DelegateCommand ContextMenu_SetCellHeight { get; }
        public DelegateCommand ContextMenuOpened { get; }

        public DelegateCommand KeyGesture_New { get; }
        public DelegateCommand KeyGesture_Close { get; }
        public DelegateCommand KeyGesture_Exit { get; }
        public DelegateCommand KeyGesture_Open { get; }
        public DelegateCommand KeyGesture_Save { get; }
        public DelegateCommand KeyGesture_SaveAs { get; }
        public DelegateCommand KeyGesture_Print { get; }
        public DelegateCommand KeyGesture_TransferTemplate { get; }
        public DelegateCommand KeyGesture_Preferences { get; }

        /// <summary>
        /// Every subscription, property model and event unhook created here is added to this
        /// collection, so one `Dispose` call releases them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ITableSourceLoader _tableSourceLoader;

        private LibLbx.ILbx _lbx;
        private LbxViewBase.Wpf.Models.ILbxObjectHandler _lbxObjectHandler;
        private LbxViewBase.Wpf.Models.IUndoManager _undoManager;
        private readonly IWindowService _launcher;
        private readonly IOperationDelegate _operationDelegate;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly IFavoriteObjectService _favoriteObjectService;
        private readonly ILbxFactoryService _lbxFactoryService;
        private readonly IClipboardService _clipboard;
        private readonly IDirectoryPathService _directoryPathService;
        private readonly IPrinterFactoryService _printerFactoryService;
        private readonly IPrinterInfoProvider _printerInfoProvider;
        private readonly ILbxsHelperService _lbxsHelperService;
        private LbxFileOperator _lbxFileOperator;
        private SaveLbxsFileAgent _saveLbxsFileAgent;
        private PtFontObjectProperty _fontProperty;
        private PtTextObjectProperty _textProperty;
        private PtObjectColorProperty _colorProperty;
        private PtTableObjectProperty _tableProperty;
        private NumberingProperty _numberingProperty;
        private MergeFieldProperty _mergeFieldProperty;
        private readonly LbxViewSettings _lbxViewSettings;
        private LatestPrinterInfo _selectedPrinterInfo;
        private PtObjectLayoutProperty _ptObjectLayoutProperty;
        /// <summary>
        /// `_currentLayoutPath` is the user-visible file path, used for the print job name and the
        /// recent-files list, and stays empty while the label still needs Save As.
        /// `_currentLbxPath` is the .lbx actually read, which for an .lbxs package is the extracted
        /// file. `_loadFilePath` keeps the path exactly as it was opened.
        /// </summary>
        private string _currentLayoutPath;
        private string _currentLbxPath;
        private string _loadFilePath;
        private LoadFileModel _loadFile;
        /// <summary>
        /// Set by `InitializeFromLbx` to the folder of an extracted .lbxs package; otherwise Loaded
        /// asks the directory service for a path and creates it. `ClosedCommand` deletes this
        /// folder recursively.
        /// </summary>
        private string _lbxsTempDirPath;
        /// <summary>
        /// Static, so the counter is shared by every window in the process: each untitled label
        /// takes the current number and increments it, giving successive windows distinct titles.
        /// </summary>
        private static int _newLayoutNumber = 1;
        private string _importDatabaseFilePath;

        /// <summary>
        /// Zoom percent range and default. Values outside 25–400 are neither stored by the zoom
        /// subscriber nor accepted when restored.
        /// </summary>
        private const int MinZoomPercent = 25;
        private const int MaxZoomPercent = 400;
        private const int DefaultZoomPercent = 200;
        /// <summary>
        /// Set true only around the restore in Loaded, so applying the saved zoom does not write
        /// the same value back to preferences.
        /// </summary>
        private bool _isRestoringZoomSettings;

        /// <summary>
        /// Cached by `OnTableSelectedCellsChanged` so the table-cell CanExecute lambdas can run
        /// cheaply without re-reading the handler.
        /// </summary>
        private int _selectedTableCellsCount;
        private bool _canSeparateTableCells;

        /// <summary>
        /// Minimal preferences object handed to the views through navigation parameters; it carries
        /// only the display unit fixed at load time.
        /// </summary>
        private class LbxViewPreferences : ILbxViewPreferences
        {
            public LbxViewUnit Unit { get; }

            public LbxViewPreferences(LbxViewUnit unit)
            {
                Unit = unit;
            }
        }
		
		/// <summary>
		/// Wires everything that does not need the document: saved grid settings, preference
		/// events, the printer event, database-loader notifications and all command objects.
		/// Document-dependent setup is deferred to `LoadedCommand`. Lambdas here may refer to
		/// properties assigned further down, such as `SelectedLbxViewScalePercent`, because those
		/// lambdas only run after the constructor returns.
		/// </summary>
		public MainViewModel(IDialogService dialogService, IWindowService launcher, IWin32Service win32Service, IEventAggregator eventAggregator, IOperationDelegate operationDelegate, ITableSourceLoader tableSourceLoader, IApplicationInfoService applicationInfoService,
	        ILbxFactoryService lbxFactoryService, IClipboardService clipboard, IDirectoryPathService directoryPathService, IHeavyProcessService heavyProcessService, IPrinterFactoryService printerFactoryService,
	        OptionModel optionModel, ILogManager logManager, IPrinterInfoProvider printerInfoProvider, ILbxsHelperService lbxsHelperService, IFavoriteObjectService favoriteObjectService)
        {
	        _launcher = launcher;
	        _tableSourceLoader = tableSourceLoader;
	        _operationDelegate = operationDelegate;
	        _applicationInfoService = applicationInfoService;
	        _favoriteObjectService = favoriteObjectService;
	        _lbxFactoryService = lbxFactoryService;
	        _clipboard = clipboard;
	        _directoryPathService = directoryPathService;
	        _printerFactoryService = printerFactoryService;
	        _printerInfoProvider = printerInfoProvider;
	        _lbxsHelperService = lbxsHelperService;
            _lbxViewSettings = new LbxViewSettings();
            Title = new ReactiveProperty<string>("").AddTo(_disposables);
            WindowBoundsSettingsUtil.RecoverWindowBounds(_applicationInfoService);
            // Seeds the shared grid state from the stored general preferences. The same three
            // values are reapplied whenever a `General` event is published.
            var generalSettings = _applicationInfoService.GetPreference().General;
            operationDelegate.IsGridVisible.Value = generalSettings.IsShowGrid;
            operationDelegate.GridIntervalMm.Value = GetGridIntervalMm(generalSettings);
            operationDelegate.IsSnapToGridEnabled.Value = generalSettings.Alignment == AlignmentMode.Grid;

            // Republished `General` preferences, such as from the options dialog, update grid
            // visibility, interval and snap mode for this window.
            eventAggregator.GetEvent<PubSubEvent<General>>()
                .Subscribe(general =>
                {
                    operationDelegate.IsGridVisible.Value = general.IsShowGrid;
                    operationDelegate.GridIntervalMm.Value = GetGridIntervalMm(general);
                    operationDelegate.IsSnapToGridEnabled.Value = general.Alignment == AlignmentMode.Grid;
                })
                .AddTo(_disposables);

            // Writes a grid-visibility toggle made in the view back into the option model and
            // persists it. The equality check skips the save when the preference already holds the
            // value, for example when the change itself came from the preference event above.
            _operationDelegate.IsGridVisible.Subscribe(v =>
            {
                var current = optionModel.OptionData.General;
                if (current.IsShowGrid == v)
                    return;
                current.IsShowGrid = v;
                _applicationInfoService.UpdatePreference(optionModel.OptionData);
            }).AddTo(_disposables);

            // The database pane starts hidden with height "0"; `UpdateDataEvent` shows it and
            // gives it "240" once a source connects.
            DatabaseViewIsVisible = new ReactiveProperty<bool>(false).AddTo(_disposables);
            DatabaseViewHeight = new ReactiveProperty<string>("0").AddTo(_disposables);
            // The loader's event is unhooked through `_disposables`, so disposing this view model
            // removes the loader's reference to its handler method.
            _tableSourceLoader.UpdateDataEvent += UpdateDataEvent;
            _disposables.Add(Disposable.Create(() =>
            {
                _tableSourceLoader.UpdateDataEvent -= UpdateDataEvent;
            }));

            // One canvas instance is shared by the object handler and the renderer created in
            // Loaded.
            var ptCanvas = PtCanvasFactory.Create("", "", "");

            // Handles a printer selection. Events carrying another window's handler are ignored,
            // while a null sender is accepted by every window. The printer is checked for
            // availability, stored as the latest printer, and transfer support is worked out from
            // the printer and its port.
            eventAggregator.GetEvent<PubSubEvent<(PrinterInfo, LbxViewBase.Wpf.Models.ILbxObjectHandler)>>().Subscribe((args) =>
            {
                (PrinterInfo printerInfo, LbxViewBase.Wpf.Models.ILbxObjectHandler senderHandler) = args;
                // 当該Lbx以外からのイベントの場合はスルー
                if (senderHandler != null && !senderHandler.Equals(_lbxObjectHandler))
                    return;

                var printer = _printerFactoryService.Get(printerInfo);

                if (!printer.IsAvailableNow())
                {
                    _launcher.ShowInvalidPrinterSelectedDialog();
                    _launcher.CloseAllWindow();
                }

                _selectedPrinterInfo = printerInfo.ExportToSerializable();
                _applicationInfoService.UpdateLatestPrinterInfo(_selectedPrinterInfo);

                // Transfer is offered only when the printer reports transfer ability and its port
                // is identified as USB or Network; any other port type, for example a local serial
                // port, leaves the command disabled.
                IsTransferSupported.Value = _printerFactoryService.Get(printerInfo).IsAvailableTransfer() && (PrinterUtil.IdentifyConnectedType(printerInfo.Port) == PrinterUtil.PortName.USB || PrinterUtil.IdentifyConnectedType(printerInfo.Port) == PrinterUtil.PortName.Network);
                IsCustomCommandSupported.Value = PrinterUtil.IsCustomCommandSupportedPrinter(printerInfo.Model);
                logManager.SendPrinterFirmwareLog();
            }).AddTo(_disposables);

            // A second `General` subscription re-applies options to the object handler and forces
            // a re-render. It returns early before Loaded, when no handler exists yet.
            eventAggregator.GetEvent<PubSubEvent<General>>().Subscribe((_) =>
            {
	            if (_lbxObjectHandler == null)
		            return;
                SetOptionToHandler(_applicationInfoService.GetPreference());
                _lbxObjectHandler.IsRerenderRequired.Value = true;
            }).AddTo(_disposables);

            // Builds the editing pipeline in dependency order: undo manager, then handler, then
            // the handler-based property models, then the renderer and file operator, then region
            // navigation. After that it restores zoom, loads any linked database and may show the
            // layout-change or import dialogs. A false result from the layout-change dialog closes
            // the window.
            LoadedCommand = new DelegateCommand(async () =>
            {
                // The undo manager must exist before the handler because the factory takes it as
                // an argument, and the property models later share the same instance.
                _undoManager = new UndoManager(_lbx);
                _lbxObjectHandler = LbxObjectHandlerFactory.Create(_lbx, ptCanvas, _undoManager, _clipboard,
	                heavyProcessService);
                _lbxObjectHandler.SetObjectPositionRestrictions(new Rectangle(-849, -849, 85888, 85888), new System.Drawing.Size(85039, 85039));

                _lbxObjectHandler.SetDefaultFontName(_applicationInfoService.GetFontName(PtObjectType.Text));
                var objectCount = _lbx.GetPtObjects().Length;
                PtObjectUtil.SetPtObjectsCount(_lbx, objectCount);
                // Both calls read through `_lbxObjectHandler`, so they must follow its creation.
                // `SetDefalutFont` needs the handler's font list, and `SetOptionToHandler` writes
                // into the handler.
                SetDefalutFont();
                SetOptionToHandler(optionModel.OptionData);
                _ptObjectLayoutProperty = new PtObjectLayoutProperty().AddTo(_disposables);
                _ptObjectLayoutProperty.Unit = _applicationInfoService.GetUnit();
                _ptObjectLayoutProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                _ptObjectLayoutProperty.SetUndoManager(_undoManager);
                var lbxViewRenderer = LbxViewRendererFactory.Create(_lbx, ptCanvas, _lbxObjectHandler);
                lbxViewRenderer.LbxViewSettings = _lbxViewSettings;
                
                // An .lbxs load has already set this to the extraction folder. For plain files or
                // new labels, a fresh temp path is requested and created if it is missing.
                if (string.IsNullOrEmpty(_lbxsTempDirPath))
                {
	                _lbxsTempDirPath = _directoryPathService.GetLbxsTempDirPath();
	                if (!Directory.Exists(_lbxsTempDirPath))
		                Directory.CreateDirectory(_lbxsTempDirPath);
                }
                
                // Passed as delegates, so preferences are read when a text is clicked or created
                // rather than captured now; later preference changes therefore take effect without
                // rewiring.
                _lbxObjectHandler.SetTextClickBehavior(() => _applicationInfoService.GetTextClickBehavior());
                _lbxObjectHandler.SetActionOnDatabaseTextCreated(obj => InitPtObjUtil.ApplyTextDefaultSettings(obj, _lbxObjectHandler.Lbx, _applicationInfoService));
                _lbxObjectHandler.SetActionOnCellTextCreated(obj => InitPtObjUtil.ApplyCellTextDefaultSettings(obj, _lbxObjectHandler.Lbx, _applicationInfoService));

                // The handler is kept in a local so the dispose action below can detach exactly
                // this delegate.
                EventHandler<CutlineDoubleClickEventArgs> onCutlineDoubleClick = (_, _) =>
                {
                    ShowCutlineSettingsView(dialogService);
                };
                _lbxObjectHandler.CutlineDoubleClicked += onCutlineDoubleClick;
                _disposables.Add(Disposable.Create(() =>
                {
                    _lbxObjectHandler.CutlineDoubleClicked -= onCutlineDoubleClick;
                }));

                 
                // Both objects receive the current path, title and temp-directory strings by
                // value. Later changes to these fields do not reach them, which is why the Saved
                // handler copies the operator's path back into `_currentLayoutPath`.
                _saveLbxsFileAgent = new SaveLbxsFileAgent(_lbxsHelperService, _lbxFactoryService, _lbxObjectHandler, _lbx, _tableSourceLoader, optionModel.OptionData.Database, _lbxsTempDirPath);
                _lbxFileOperator = new LbxFileOperator(_lbx, win32Service, optionModel, _undoManager, _applicationInfoService, _currentLayoutPath, _launcher, Title.Value, _saveLbxsFileAgent, _loadFilePath, _lbxsTempDirPath).AddTo(_disposables);
                // After a save, a move in progress is dropped back to plain selection, and the
                // title is rebuilt from the saved path. A path inside a shared temp folder still
                // produces a numbered untitled title.
                _lbxFileOperator.Saved += (_, filePath) =>
                {
                    if (_lbxObjectHandler.CurrentState == LbxViewBase.Wpf.Models.ILbxObjectHandler.State.MovingObjects)
                    {
                        _lbxObjectHandler.CurrentState = LbxViewBase.Wpf.Models.ILbxObjectHandler.State.SelectingObjects;
                    }
                    // The saved path becomes the current one, for the print job name and the
                    // recent-files entry.
                    _currentLayoutPath = _lbxFileOperator.CurrentLbxfilePath;
                    UpdateTitle(filePath);
                };

                // Only labels opened from a real file path are added to the recent-files list; new
                // and temp-folder labels are skipped.
                if (!string.IsNullOrEmpty(_currentLayoutPath))
                {
                    _applicationInfoService.AddOrChangeLatestFileAccessInfo(new LbxFileAccessInfo() { Path = _currentLayoutPath, AccessOrPrintDate = DateTime.Now });
                }

                // Any display unit other than `Mm` maps to inches.
                var displayUnit = _applicationInfoService.GetUnit() == DisplayUnit.Mm ? LbxViewUnit.Mm : LbxViewUnit.Inch;
                var lbxViewPreferences = new LbxViewPreferences(displayUnit);

                _numberingProperty = new NumberingProperty().AddTo(_disposables);
                _fontProperty = new PtFontObjectProperty(_applicationInfoService).AddTo(_disposables);
                _textProperty = new PtTextObjectProperty(_applicationInfoService).AddTo(_disposables);
                _colorProperty = new PtObjectColorProperty(eventAggregator).AddTo(_disposables);

                // プロパティ
                _numberingProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                // Each model follows both the selected objects and the text being edited in place,
                // so the property panes reflect whichever one is active.
                _fontProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                _textProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                _colorProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                // プロパティ
                _numberingProperty.SubscribeEditingTextChanged(lbxViewRenderer.GetEditTextObjectHandler());
                _fontProperty.SubscribeEditingTextChanged(lbxViewRenderer.GetEditTextObjectHandler());
                _textProperty.SubscribeEditingTextChanged(lbxViewRenderer.GetEditTextObjectHandler());
                _colorProperty.SubscribeEditingTextChanged(lbxViewRenderer.GetEditTextObjectHandler());

                _fontProperty.SetUndoManager(_undoManager);
                _textProperty.SetUndoManager(_undoManager);
                _colorProperty.SetUndoManager(_undoManager);

                // Both the font and date-time models can request an automatic font change; both
                // feed the same handler, which is detached again on dispose.
                PtDateTimeObjectProperty dateTimeProperty;
                dateTimeProperty = new PtDateTimeObjectProperty().AddTo(_disposables);
                dateTimeProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                dateTimeProperty.SetUndoManager(_undoManager);
                _fontProperty.FontAutoChangeRequested += OnFontAutoChangeRequested;
                dateTimeProperty.FontAutoChangeRequested += OnFontAutoChangeRequested;
                _disposables.Add(Disposable.Create(() =>
                {
                    _fontProperty.FontAutoChangeRequested -= OnFontAutoChangeRequested;
                    dateTimeProperty.FontAutoChangeRequested -= OnFontAutoChangeRequested;
                }));

                var cellProperty = new PtCellObjectProperty(_directoryPathService, _applicationInfoService).AddTo(_disposables);
                cellProperty.SubscribeSelectedCellChanged(_lbxObjectHandler);

                _mergeFieldProperty = new MergeFieldProperty().AddTo(_disposables);
                _mergeFieldProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                RaisePropertyChanged(nameof(ContextMenu_DatabaseFieldList));

                // Maps the selected merge-field index to its name for the context menu. With
                // fields ["Name", "Code"], index 1 gives "Code", while -1 or 2 gives null. The
                // current index is pushed at once, so the menu starts in sync.
                _mergeFieldProperty
                   .ObserveProperty(x => x.SelectedMergeFieldIndex, isPushCurrentValueAtFirst: true)
                   .Subscribe(index =>
                   {
                      ContextMenu_SelectedDatabaseField.Value =
                         index < 0 || index >= _mergeFieldProperty.MergeFieldList.Count
                            ? null
                            : _mergeFieldProperty.MergeFieldList[index];
                   })
                   .AddTo(_disposables);
                
                var cableProperty = new PtCableObjectProperty().AddTo(_disposables);
                cableProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                cableProperty.SetUndoManager(_undoManager);
                cableProperty.Unit = _applicationInfoService.GetUnit();
                
                var inputMethodProperty = new InputMethodProperty(_mergeFieldProperty, true).AddTo(_disposables);
                inputMethodProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                inputMethodProperty.SetUndoManager(_undoManager);
                
                // Local reactive values seeded from preferences and passed to the views, which
                // read and change the chosen text and shape insert modes.
                var selectedTextInsertMethod = new ReactiveProperty<PopupObjectInfo.ObjectId>(_applicationInfoService.GetTextInsertMethod()).AddTo(_disposables);
                var selectedShapeInsertMethod = new ReactiveProperty<PopupObjectInfo.ObjectId>(_applicationInfoService.GetShapeInsertMethod()).AddTo(_disposables);
                
                // The table model is also kept in a field because the table-cell context-menu
                // commands and the cell-size dialog call into it.
                _tableProperty = new PtTableObjectProperty().AddTo(_disposables);
                _tableProperty.Unit = _applicationInfoService.GetUnit();
                _tableProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                _tableProperty.SetUndoManager(_undoManager);
                var imageProperty = new PtImageObjectProperty(heavyProcessService).AddTo(_disposables);
                imageProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                imageProperty.SetUndoManager(_undoManager);
                var drawingProperty = new DrawingProperty().AddTo(_disposables);
                drawingProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
                drawingProperty.SetUndoManager(_undoManager);
                _tableProperty.SelectedCellsChanged += OnTableSelectedCellsChanged;
                _disposables.Add(Disposable.Create(() =>
                {
                    _tableProperty.SelectedCellsChanged -= OnTableSelectedCellsChanged;
                }));
                
                // The same parameter instance goes to all eight regions, so every view receives
                // identical shared objects. `DefaultJobName` is the title as it stands at this
                // moment.
                var param = new NavigationParameters
                {
                    {"TableSourceLoader", _tableSourceLoader},
                    {"LbxObjectHandler", _lbxObjectHandler},
                    {"RegionManager", RegionManager},
                    {"OperationDelegate", _operationDelegate},
                    {"LbxViewRenderer", lbxViewRenderer},
                    {"LbxViewPreferences", lbxViewPreferences},
                    {"UndoManager", _undoManager},
                    {"LbxViewSettings", _lbxViewSettings},
                    {"PtObjectLayoutProperty", _ptObjectLayoutProperty},
                    {"EventAggregator", eventAggregator},
                    {"LbxFileOperator", _lbxFileOperator},
                    {"FontProperty", _fontProperty},
                    {"TextProperty", _textProperty},
                    {"ColorProperty", _colorProperty},
                    {"ImageProperty", imageProperty},
                    {"TableProperty", _tableProperty},
                    {"MergeFieldProperty", _mergeFieldProperty},
                    {"DateTimeProperty", dateTimeProperty},
                    {"NumberingProperty", _numberingProperty},
                    {"DrawingProperty", drawingProperty},
                    {"CellProperty", cellProperty},
                    {"CableProperty", cableProperty},
                    {"DefaultJobName", Title.Value},
                    {"LoadFileModel", _loadFile},
                    {"SaveLbxsFileAgent", _saveLbxsFileAgent},
                    {"InputMethodProperty", inputMethodProperty},
                    {"SelectedTextInsertMethod", selectedTextInsertMethod},
                    {"SelectedShapeInsertMethod", selectedShapeInsertMethod}
                };

                // Queued at normal priority, so the regions are filled after this command's
                // current synchronous work finishes rather than inside it.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    RegionManager.RequestNavigate("ContentRegion_LbxView", "LbxView", param);
                    RegionManager.RequestNavigate("ContentRegion_ToolBarView", "ToolBarView", param);
                    RegionManager.RequestNavigate("ContentRegion_MenuBarView", "MenuBarView", param);
                    RegionManager.RequestNavigate("ContentRegion_ObjectSettingView", "ObjectSettingView", param);
                    RegionManager.RequestNavigate("ContentRegion_LabelSettingView", "LabelSettingView", param);
                    RegionManager.RequestNavigate("ContentRegion_DatabaseView", "DatabaseView", param);
                    RegionManager.RequestNavigate("ContentRegion_SheetSettingView", "SheetSettingView", param);
                    RegionManager.RequestNavigate("ContentRegion_ObjectListView", "ObjectListView", param);
                });

                // `Loaded` priority is lower than `Normal`, so this runs after the navigation
                // queued above. The flag stops the zoom subscriber from saving the restored value
                // back. Example: a saved 150 sets the renderer scale to 1.5 without rewriting
                // preferences.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    var initialZoomPercent = GetInitialZoomSettings();
                    _isRestoringZoomSettings = true;
                    SelectedLbxViewScalePercent.Value = initialZoomPercent;
                    _isRestoringZoomSettings = false;
                }, DispatcherPriority.Loaded);
                
                // A request to show a file opens a new main window only for supported label
                // extensions; other paths are ignored here.
                operationDelegate.ShowRequested.Subscribe(filePath =>
                {
                    if (!FileKindUtil.IsSupportedLbxExtension(filePath))
                        return;
                    _launcher.LaunchMainWindowFromLbxFile(new LoadFileModel(LoadFileType.Other, filePath));
                }).AddTo(_disposables);

                operationDelegate.ShowOpenErrorRequested.Subscribe(filePath =>
                {
                    _launcher.ShowFileNotSupportedErrorDialog(
                        System.IO.Path.GetFileName(filePath), this);
                }).AddTo(_disposables);
                
                // Edit errors reported by the view are turned into a message and shown in a simple
                // error dialog.
                operationDelegate.ShowEditErrorRequested.Subscribe(errorType =>
                {
	                string errorMessage;
	                if (errorType == LbxEditErrorType.CutlineMoveError)
		                errorMessage = Resource.MsgCutlineSpaceNarrowError;
	                else
		                errorMessage = Resource.MsgCutlineSpaceNarrowError;
	                
	                _launcher.ShowSimpleErrorDialog(errorMessage);
                }).AddTo(_disposables);

                // Ctrl+mouse-wheel in the label view is turned into the same zoom-step triggers
                // the buttons use.
                operationDelegate.MouseWheelEventWithCtrl.Subscribe(x =>
                {
                    LbxViewMouseWheelWithCtrl(x);
                }).AddTo(_disposables);
                
                //　Lbxビュー選択変更
                operationDelegate.SetZoomInLbxViewAction(() => RaiseZoomPlusButtonPushEvent.Value = true);
                operationDelegate.SetZoomOutLbxViewAction(() => RaiseZoomMinusButtonPushEvent.Value = true);

                // Subscribing pushes the current value at once, so the renderer gets a scale right
                // away and again when the restored zoom arrives. At 400 the plus button is
                // disabled, and at 25 the minus button is disabled.
                SelectedLbxViewScalePercent
                    .Subscribe(x =>
                    {
	                    lbxViewRenderer.RenderScale = x / 100.0;
	                    IsZoomPlusButtonEnabled.Value = x < MaxZoomPercent;
	                    IsZoomMinusButtonEnabled.Value = x > MinZoomPercent;
                    })
                    .AddTo(_disposables);

                // The database must be resolved before the dialogs: the import dialog uses
                // `_importDatabaseFilePath`, which `InitializeDatabase` sets.
                InitializeDatabase();
                if (await ShowLayoutChangeDialogIfNeededAsync())
                {
	                ShowImportDatabaseViewIfNeed(dialogService);
                }
                else
                {
	                _launcher.CloseCurrentWindow();
                }
            });

            // Skipped when Loaded never built a handler. `ShouldCloseApp` is read before
            // disposing, since disposal clears the regions. Save events are published, the
            // database file is closed, the temp folder is deleted recursively, and the process
            // exits only if this was the deciding window.
            ClosedCommand = new DelegateCommand(() =>
            {
                if (_lbxObjectHandler == null)
                    return;
                var shouldCloseApp = _launcher.ShouldCloseApp();
                eventAggregator.GetEvent<SaveLastEditLabelEvent>().Publish(_lbxObjectHandler);
                eventAggregator.GetEvent<LastEditLabelSavedEvent>().Publish();
                _tableSourceLoader.CloseFile();
                if (Directory.Exists(_lbxsTempDirPath))
                {
                    Directory.Delete(_lbxsTempDirPath, true);
                }
                Dispose();
                if (shouldCloseApp)
                {
                    ExitProcess();
                }
            });

            // Setting `e.Cancel` keeps the window open when the user backs out of the
            // unsaved-changes dialog. Window bounds are saved only when closing goes ahead.
            // Printer availability is passed so the dialog can adapt its choices.
            ClosingCommand = new DelegateCommand<CancelEventArgs>(e =>
            {
                if (_lbxObjectHandler == null)
                    return;
                var isPrinterAvailable = _printerFactoryService.Get(_lbxObjectHandler.Lbx.CurrentPrinterName).IsAvailableNow();
                if (_lbxObjectHandler.CurrentState == LbxViewBase.Wpf.Models.ILbxObjectHandler.State.MovingObjects)
                {
                    _lbxObjectHandler.CurrentState = LbxViewBase.Wpf.Models.ILbxObjectHandler.State.SelectingObjects;
                }
                if (_lbxFileOperator.ShouldShowFileNotSaveDialog() && !_lbxFileOperator.ShowFileNotSaveDialog(this, isPrinterAvailable))
                {
                    e.Cancel = true;
                    return;
                }
                WindowBoundsSettingsUtil.SaveWindowBounds(_applicationInfoService);
            });

            // Only Tab and Escape are handled here; other keys pass through untouched. Tab cycles
            // the selection, backward only when Shift alone is held. Escape first leaves
            // text-insert mode, then cancels a shape being drawn; otherwise it is left unhandled
            // for other handlers.
            PreviewKeyDownCommand = new DelegateCommand<KeyEventArgs>(e =>
            {
                switch (e.Key)
                {
                    case Key.Tab:
                        _lbxObjectHandler.CirculateSelectingObject(Keyboard.Modifiers == ModifierKeys.Shift);
                        e.Handled = true;
                        return;
                    case Key.Escape:
                        if (_lbxObjectHandler.CurrentState == LbxViewBase.Wpf.Models.ILbxObjectHandler.State.SelectedToInsertHorizontalText
                            || _lbxObjectHandler.CurrentState == LbxViewBase.Wpf.Models.ILbxObjectHandler.State.SelectedToInsertVerticalText)
                        {
                            _lbxObjectHandler.CurrentState = LbxViewBase.Wpf.Models.ILbxObjectHandler.State.None;
                            e.Handled = true;
                            return;
                        }
                        if (_lbxObjectHandler.IsCreatingShape)
                        {
                            _lbxObjectHandler.CancelCreatingShape();
                            e.Handled = true;
                        }
                        return;
                }
            });

            DropCommand = new DelegateCommand<DragEventArgs>(e => Dropped(e, dialogService));
            LbxRegionDragOverCommand = new DelegateCommand<DragEventArgs>(LbxRegionDragOver);
            DatabaseRegionDragOverCommand = new DelegateCommand<DragEventArgs>(DatabaseRegionDragOver);

            // The current printer name is looked up among supported printers. If none matches,
            // nothing happens. The capture event is published before the new window is launched,
            // so the current label is available to it.
            KeyGesture_New = new DelegateCommand(() =>
            {
                var printerInfo = PrinterUtil.FindPrinterByName(_printerInfoProvider.SupportPrinters(), _lbxObjectHandler.Lbx.CurrentPrinterName);
                if (printerInfo is null)
                    return;
                eventAggregator.GetEvent<CaptureCurrentLabelForNewEvent>().Publish(_lbxObjectHandler);
				_launcher.LaunchMainWindowFromCurrentLabel(printerInfo);
            });
            KeyGesture_Close = new DelegateCommand(() => _launcher.CloseCurrentWindow());
            KeyGesture_Exit = new DelegateCommand(() => _launcher.CloseAllWindow());
            KeyGesture_Open = new DelegateCommand(() => _lbxFileOperator.OpenLbxFile(_launcher));
            KeyGesture_Save = new DelegateCommand(() => _lbxFileOperator.SaveLbxFile());
            KeyGesture_SaveAs = new DelegateCommand(() => _lbxFileOperator.SaveAsLbxFile());

            // Refuses to open the print dialog when no visible record exists to print, and shows
            // an error instead.
            KeyGesture_Print = new DelegateCommand(() =>
            {
                if (PrintEntryGuard.HasNoVisibleRecordToPrint(_lbxObjectHandler))
                {
                    _launcher.ShowSimpleErrorDialog(Resource.MsgNoTargetRecords);
                    return;
                }

                var printData = new DialogParameters();
                printData.Add("ILbxObjectHandler", _lbxObjectHandler);
                printData.Add("NumberingCount", _numberingProperty.NumberingCount);
                // Job name is the file name when a real path exists, so "C:\labels\box.lbx" gives
                // "box.lbx"; otherwise the window title is used.
                string jobName = string.IsNullOrEmpty(_currentLayoutPath) ? Title.Value : System.IO.Path.GetFileName(_currentLayoutPath);
                printData.Add("JobName", jobName);
                printData.Add("LoadFileModel", _loadFile);
                printData.Add("SaveLbxsFileAgent", _saveLbxsFileAgent);
                dialogService.ShowDialog("PrintSettingView", printData);
            });
            // Opens the transfer dialog with the same no-record guard as printing. The printer
            // info passed may be null if the current printer name is not among the supported
            // printers.
            KeyGesture_TransferTemplate = new DelegateCommand(() =>
            {
                if (PrintEntryGuard.HasNoVisibleRecordToPrint(_lbxObjectHandler))
                {
                    _launcher.ShowSimpleErrorDialog(Resource.MsgNoTargetRecords);
                    return;
                }

                var currentPrinterInfo = PrinterUtil.FindPrinterByName(_printerInfoProvider.SupportPrinters(), _lbxObjectHandler.Lbx.CurrentPrinterName);
                var printData = new DialogParameters();
                printData.Add("IsTransferTemplate", true);
                printData.Add("ILbxObjectHandler", _lbxObjectHandler);
                printData.Add("DefaultJobName", Title.Value);
                printData.Add("TableSourceLoader", _tableSourceLoader);
                printData.Add("PrinterInfo", currentPrinterInfo);
                printData.Add("LbxFileOperator", _lbxFileOperator);
                printData.Add("SaveLbxsFileAgent", _saveLbxsFileAgent);
                printData.Add("LoadFileModel", _loadFile);
                dialogService.ShowDialog("TransferView", printData);
            }, () => IsTransferSupported.Value);
            // CanExecute depends on `IsTransferSupported`, so each change of that flag raises
            // CanExecuteChanged to refresh bound buttons and gestures.
            IsTransferSupported.Subscribe(_ => KeyGesture_TransferTemplate.RaiseCanExecuteChanged()).AddTo(_disposables);

            KeyGesture_Preferences = new DelegateCommand(() =>
            {
                var dialogParameters = new DialogParameters();
                dialogParameters.Add("LbxObjectHandler", _lbxObjectHandler);
                dialogService.ShowDialog("OptionView", dialogParameters);
            });
            KeyGesture_ZoomIn = new DelegateCommand(() =>
            {
                RaiseZoomPlusButtonPushEvent.Value = true;
            });
            KeyGesture_ZoomOut = new DelegateCommand(() =>
            {
                RaiseZoomMinusButtonPushEvent.Value = true;
            });
            KeyGesture_ToggleRulerVisible = new DelegateCommand(() =>
            {
                operationDelegate.IsRulerVisible.Value = !operationDelegate.IsRulerVisible.Value;
            });
            KeyGesture_RotateR = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.RotateRight();
            });
            KeyGesture_RotateL = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.RotateLeft();
            });
            // Undo is refused while a database import, a tape-length resize or a cutline move is
            // in progress. After undoing, a re-render is forced because the document changed
            // outside the renderer. Redo below uses the same guards.
            KeyGesture_Undo = new DelegateCommand(() =>
            {
                if (_lbxObjectHandler.CurrentState == LbxViewBase.Wpf.Models.ILbxObjectHandler.State.ImportingDatabase)
                    return;
                
                if (_lbxObjectHandler.CurrentTapeState == LbxViewBase.Wpf.Models.ILbxObjectHandler.TapeState.ResizingTapeLength)
                    return;
                if (_lbxObjectHandler.CurrentCutlineState == LbxViewBase.Wpf.Models.ILbxObjectHandler.CutlineState.MovingCutline)
                    return;
                
                _undoManager.Undo();
                _lbxObjectHandler.IsRerenderRequired.Value = true;
            });
            KeyGesture_Redo = new DelegateCommand(() =>
            {
                if (_lbxObjectHandler.CurrentState == LbxViewBase.Wpf.Models.ILbxObjectHandler.State.ImportingDatabase)
                    return;
                
                if (_lbxObjectHandler.CurrentTapeState == LbxViewBase.Wpf.Models.ILbxObjectHandler.TapeState.ResizingTapeLength)
                    return;
                if (_lbxObjectHandler.CurrentCutlineState == LbxViewBase.Wpf.Models.ILbxObjectHandler.CutlineState.MovingCutline)
                    return;
                
                _undoManager.Redo();
                _lbxObjectHandler.IsRerenderRequired.Value = true;
            });
            // The z-order gestures use the layout model's own checks, so for example
            // bring-to-front is disabled when the layout model reports the selection cannot move
            // further forward.
            KeyGesture_MoveForeground = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.MoveZOrderForeground();
            }, () => _ptObjectLayoutProperty?.CanMoveZOrderForeground() == true);

            KeyGesture_MoveBackground = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.MoveZOrderBackground();
            }, () => _ptObjectLayoutProperty?.CanMoveZOrderBackground() == true);

            KeyGesture_MoveForward = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.MoveZOrderForward();
            }, () => _ptObjectLayoutProperty?.CanMoveZOrderForward() == true);

            KeyGesture_MoveBackward = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.MoveZOrderBackward();
            }, () => _ptObjectLayoutProperty?.CanMoveZOrderBackward() == true);

            // Grows or shrinks the selected layout by one step of the layout model's own unit per
            // key press.
            KeyGesture_LayoutLarger = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.LayoutResizeByDiff(1);

            });
            KeyGesture_LayoutSmaller = new DelegateCommand(() =>
            {
                _ptObjectLayoutProperty.LayoutResizeByDiff(-1);

            });

            // The font-size and style gestures run only when the font model allows style changes
            // for the current selection or edit.
            KeyGesture_TextLargerSize = new DelegateCommand(() =>
            {
                _fontProperty.LargerFontSize();
            }, () => _fontProperty?.IsChangeFontStyleEnabled == true);

            KeyGesture_TextSmallerSize = new DelegateCommand(() =>
            {
                _fontProperty.SmallerFontSize();
            }, () => _fontProperty?.IsChangeFontStyleEnabled == true);

            KeyGesture_TextAlignLeft = new DelegateCommand(() =>
            {
                _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Left;
            });

            KeyGesture_TextAlignCenter = new DelegateCommand(() =>
            {
                _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Center;
            });

            KeyGesture_TextAlignRight = new DelegateCommand(() =>
            {
                _textProperty.HAlignment = PtTextObjectProperty.HorizontalAlignment.Right;
            });

            KeyGesture_TextBold = new DelegateCommand(() =>
            {
                _fontProperty.IsBold = !_fontProperty.IsBold;
            }, () => _fontProperty?.IsChangeFontStyleEnabled == true);

            KeyGesture_TextItalic = new DelegateCommand(() =>
            {
                _fontProperty.IsItalic = !_fontProperty.IsItalic;
            }, () => _fontProperty?.IsChangeFontStyleEnabled == true);

            KeyGesture_TextUnderline = new DelegateCommand(() =>
            {
                _fontProperty.IsUnderLine = !_fontProperty.IsUnderLine;
            }, () => _fontProperty?.IsChangeFontStyleEnabled == true);

            // Enabled only while no database is connected; `UpdateDataEvent` raises
            // CanExecuteChanged when the connection state changes.
            KeyGesture_OpenDatabase = new DelegateCommand(() =>
            {
                DatabaseConnectFlow.ShowImportDatabaseFlow(dialogService, _lbxObjectHandler, _tableSourceLoader, _mergeFieldProperty);
            }, () => !_tableSourceLoader.IsConnected);

            KeyGesture_HelpWebsite = new DelegateCommand(() =>
            {
                // The help address depends on the UI language and on whether the settings read
                // from "HelpServerEnv.xml" mark the staging environment.
                var helpUrl = UrlUtil.GetHelpUrl(_applicationInfoService.GetPreference().General.UILanguage, new HelpServerEnvSettings(null, "HelpServerEnv.xml").IsStaging());
                win32Service.OpenWebsite(helpUrl);
            });
            KeyGesture_Delete = new DelegateCommand(() =>
            {
               _lbxObjectHandler.RemoveSelectedObjects();

            }, () => _lbxObjectHandler?.CanCutDelete == true);

            // The first notification is the initial 200 pushed on subscribe and is skipped, as are
            // values set during a restore. Only values within 25–400 are saved, so 150 is stored
            // and 500 is not.
            SelectedLbxViewScalePercent = new ReactiveProperty<int>(DefaultZoomPercent).AddTo(_disposables);
            var isInitialValueSet = false;
            SelectedLbxViewScalePercent.Subscribe(zoomPercent =>
            {
                if (!isInitialValueSet)
                {
                    isInitialValueSet = true;
                    return;
                }
                if (_isRestoringZoomSettings)
                    return;
                if (zoomPercent >= MinZoomPercent && zoomPercent <= MaxZoomPercent)
                {
                    _applicationInfoService.UpdateLatestZoomSettings(new LatestZoomSettings { ZoomPercent = zoomPercent });
                }
            }).AddTo(_disposables);
            // `ReactivePropertyMode.None` turns off duplicate suppression, so writing true again
            // still notifies; each write counts as one more zoom step.
            RaiseZoomPlusButtonPushEvent = new ReactiveProperty<bool>(false, ReactivePropertyMode.None).AddTo(_disposables);
            RaiseZoomMinusButtonPushEvent = new ReactiveProperty<bool>(false, ReactivePropertyMode.None).AddTo(_disposables);
            IsZoomPlusButtonEnabled = new ReactiveProperty<bool>(true).AddTo(_disposables);
            IsZoomMinusButtonEnabled = new ReactiveProperty<bool>(true).AddTo(_disposables);

            // These are the operation delegate's own instances, not copies, so expanding a panel
            // here is seen by every view sharing that delegate.
            IsLeftPanelExpanded = operationDelegate.IsLeftPanelExpanded;
            IsRightPanelExpanded = operationDelegate.IsRightPanelExpanded;
            IsObjectListPanelExpanded = operationDelegate.IsObjectListPanelExpanded;

            ContextMenu_Cut = new DelegateCommand(() =>
            {
               _lbxObjectHandler.CutSelectedObjects();

            }, () => _lbxObjectHandler?.CanCutDelete == true);

            ContextMenu_Copy = new DelegateCommand(() =>
            {
               _lbxObjectHandler.CopySelectedObjects();

            }, () => _lbxObjectHandler?.CanCopy == true);

            ContextMenu_Paste = new DelegateCommand(() =>
            {
               _lbxObjectHandler.PasteSelectedObjects();
            }, () => _lbxObjectHandler?.CanPaste == true);

            ContextMenu_Group = new DelegateCommand(() =>
            {
               _lbxObjectHandler.GroupSelectedObjects();

            }, () => _lbxObjectHandler?.IsGroupEnabled == true);

            ContextMenu_Ungroup = new DelegateCommand(() =>
            {
               _lbxObjectHandler.UngroupSelectedObjects();

            }, () => _lbxObjectHandler?.IsUngroupEnabled == true);

            ContextMenu_BringFront = new DelegateCommand(() =>
            {
               _ptObjectLayoutProperty.MoveZOrderForeground();

            }, () => _ptObjectLayoutProperty?.CanMoveZOrderForeground() == true);

            ContextMenu_SendBack = new DelegateCommand(() =>
            {
               _ptObjectLayoutProperty.MoveZOrderBackground();

            }, () => _ptObjectLayoutProperty?.CanMoveZOrderBackground() == true);
            ContextMenu_CreateLinkText = new DelegateCommand(() =>
            {
               InitPtObjUtil.CreateLinkTextObject(_lbxObjectHandler, _applicationInfoService);

            }, () => _lbxObjectHandler?.IsCreateLinkEnabled == true);

            ContextMenu_CreateLinkBarcode = new DelegateCommand(() =>
            {
               LinkBarcodeObjectCreator.Create(_lbxObjectHandler, _directoryPathService);

            }, () => _lbxObjectHandler?.IsCreateLinkEnabled == true);

            ContextMenu_Link = new DelegateCommand(() =>
            {
               _lbxObjectHandler.LinkSelectedObjects();

            }, () => _lbxObjectHandler?.IsLinkEnabled == true);

            ContextMenu_Unlink = new DelegateCommand(() =>
            {
               _lbxObjectHandler.UnlinkSelectedObjects();

            }, () => _lbxObjectHandler?.IsUnlinkEnabled == true);

            // Adds a free cutline at the last right-click position and shows an error when there
            // is not enough room for it there.
            ContextMenu_AddCutline = new DelegateCommand(() =>
            {
	            var mousePoint = _operationDelegate.MouseRightPosition.Value;
	            if (!_lbxObjectHandler.AddFreeCutline(mousePoint))
	            {
		            _launcher.ShowSimpleErrorDialog(Resource.MsgCutlineSpaceNarrowError);
	            }

            }, CanCutline);

            // A free cutline at the right-click point is removed first; otherwise a regular
            // cutline is removed only if one lies at that point.
            ContextMenu_RemoveCutline = new DelegateCommand(() =>
            {
	            var mousePoint = _operationDelegate.MouseRightPosition.Value;
	            if (_lbxObjectHandler.HasFreeCutline(mousePoint))
	            {
		            _lbxObjectHandler.RemoveFreeCutline(mousePoint);
	            }
	            else
	            {
		            if (!_lbxObjectHandler.HasRegularCutline(mousePoint))
			            return;
		            _lbxObjectHandler.RemoveRegularCutline();
	            }

            }, CanRemoveCutline);

            ContextMenu_CutlineSettings = new DelegateCommand(() =>
            {
	            ShowCutlineSettingsView(dialogService);

            }, CanCutline);
            
            ContextMenu_AddToFavorite = new DelegateCommand(ExecuteAddToFavorite, CanAddToFavorite);
            
            // All context-menu sections start collapsed except "add to favorite";
            // `UpdateContextMenuVisibility` recomputes them each time the menu opens.
            ContextMenu_TableCellMenuIsVisible = new ReactiveProperty<Visibility>(Visibility.Collapsed).AddTo(_disposables);
            ContextMenu_EditingTextMenuIsVisible = new ReactiveProperty<Visibility>(Visibility.Collapsed).AddTo(_disposables);
            ContextMenu_SelectedObjectMenuIsVisible = new ReactiveProperty<Visibility>(Visibility.Collapsed).AddTo(_disposables);
            ContextMenu_LinkObjectMenuIsVisible = new ReactiveProperty<Visibility>(Visibility.Collapsed).AddTo(_disposables);
            ContextMenu_AddToFavoriteMenuIsVisible = new ReactiveProperty<Visibility>(Visibility.Visible).AddTo(_disposables);
            ContextMenu_TextMenuSeparatorIsVisible = new ReactiveProperty<Visibility>(Visibility.Collapsed).AddTo(_disposables);

            // Insert, delete, equalize and size commands need at least one selected table cell,
            // taken from the cached count.
            ContextMenu_InsertRow = new DelegateCommand(() =>
            {
                _tableProperty?.InsertCells(PtTableObjectProperty.TableDataType.Row);
            }, () => _selectedTableCellsCount > 0);

            ContextMenu_InsertColumn = new DelegateCommand(() =>
            {
                _tableProperty?.InsertCells(PtTableObjectProperty.TableDataType.Column);
            }, () => _selectedTableCellsCount > 0);

            // Deleting is disabled when the selected rows cover the whole table: spans of height 1
            // and 2 sum to 3, which, if the table's Size.Height is 3, disables the command so no
            // row would be left. The column version below compares widths the same way.
            ContextMenu_DeleteRow = new DelegateCommand(() =>
            {
                _tableProperty?.DeleteCells(PtTableObjectProperty.TableDataType.Row);
            }, () => _selectedTableCellsCount > 0 && _tableProperty?.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Row).Sum(x => x.Span.Height) != _lbxObjectHandler?.SelectedTableObj?.Size.Height);

            ContextMenu_DeleteColumn = new DelegateCommand(() =>
            {
                _tableProperty?.DeleteCells(PtTableObjectProperty.TableDataType.Column);
            }, () => _selectedTableCellsCount > 0 && _tableProperty?.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Column).Sum(x => x.Span.Width) != _lbxObjectHandler?.SelectedTableObj?.Size.Width);
            
            // Equalizing needs more than one row (or column) in the model's sorted single list;
            // with only one there is nothing to even out.
            ContextMenu_EqualizeRowsHeight = new DelegateCommand(() =>
            {
                _tableProperty?.EqualizeCellSize(PtTableObjectProperty.TableDataType.Row);
            }, () => _selectedTableCellsCount > 0 && (_tableProperty?.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Row).Count ?? 0) > 1);
            
            ContextMenu_EqualizeColumnsWidth = new DelegateCommand(() =>
            {
                _tableProperty?.EqualizeCellSize(PtTableObjectProperty.TableDataType.Column);
            }, () => _selectedTableCellsCount > 0 && (_tableProperty?.GetSingleSortCellList(PtTableObjectProperty.TableDataType.Column).Count ?? 0) > 1);

            // Joining needs at least two selected cells whose range forms a rectangle.
            ContextMenu_JoinCells = new DelegateCommand(() =>
            {
                _tableProperty?.MergeOrUnMergeCells(true);
            }, () => _selectedTableCellsCount > 1 && (_tableProperty?.SelectedCellRangeIsRect() ?? false));

            ContextMenu_SeparateCells = new DelegateCommand(() =>
            {
                _tableProperty?.MergeOrUnMergeCells(false);
            }, () => _canSeparateTableCells);

            ContextMenu_SetCellWidth = new DelegateCommand(() =>
            {
                ShowSetCellSizeDialog(dialogService, true);
            }, () => _selectedTableCellsCount > 0);
            
            ContextMenu_SetCellHeight = new DelegateCommand(() =>
            {
                ShowSetCellSizeDialog(dialogService, false);
            }, () => _selectedTableCellsCount > 0);
            
            ContextMenuOpened = new DelegateCommand(UpdateContextMenuState);
            
            ContextMenu_IsMergeFieldMenuVisible = new ReactiveProperty<Visibility>(Visibility.Collapsed).AddTo(_disposables);
            ContextMenu_SelectedDatabaseField = new ReactiveProperty<string>("").AddTo(_disposables);

            // Selects a merge field by name. Null, a missing model or an unknown name do nothing.
            // Setting the index triggers the Loaded subscription, which updates
            // `ContextMenu_SelectedDatabaseField`. CanExecute also requires merge fields to be
            // enabled for the selection.
            ContextMenu_ChangeDatabaseField = new DelegateCommand<string>(fieldName =>
            {
               if (fieldName == null)
                  return;
               if (_mergeFieldProperty is null)
                  return;

               var index = _mergeFieldProperty.MergeFieldList.IndexOf(fieldName);
               if (index < 0)
                  return;

               _mergeFieldProperty.SelectedMergeFieldIndex = index;
            }, fieldName => fieldName != null
                            && (_mergeFieldProperty?.IsMergeFieldEnabled.Value ?? false)
                            && _mergeFieldProperty.MergeFieldList.Contains(fieldName));
            
            // Toggles numbering for the selection when the numbering model allows it.
            ContextMenu_Numbering = new DelegateCommand(() =>
            {
	            if (_numberingProperty?.IsNumberingChecked != null)
		            _numberingProperty.IsNumberingChecked.Value = !_numberingProperty.IsNumberingChecked.Value;
            }, () => _numberingProperty?.NumberingCheckEnable.Value ?? false);
            
            ContextMenu_CombineCharacters = new DelegateCommand(() =>
            {
	            if (_textProperty != null)
		            _textProperty.IsKumimoji = !_textProperty.IsKumimoji;
            }, () => _textProperty?.IsKumimojiEnabled ?? false);

            ContextMenuOpened = new DelegateCommand(UpdateContextMenuState);
        }

        /// <summary>
        /// Returns the grid interval in millimetres. A unit other than exactly "mm" (the comparison
        /// is case-sensitive) takes the inch value and converts it; "mm" uses the stored millimetre
        /// value directly.
        /// </summary>
        private static double GetGridIntervalMm(General general)
        {
            if (general.Unit != "mm")
                return UnitConverter.ToMm(general.GridInterval.Inch);
            return general.GridInterval.Mm;
        }

        private void ShowCutlineSettingsView(IDialogService dialogService)
        {
	        var dialogParameters = new DialogParameters();
	        dialogParameters.Add("ILbxObjectHandler", _lbxObjectHandler);
	        dialogParameters.Add("UndoManager", _undoManager);
	        dialogService.ShowDialog("CutlineSettingsView", dialogParameters);
        }

        /// <summary>
        /// Run when the context menu opens: refreshes every object-level CanExecute, then the
        /// section visibilities, then the table-cell commands.
        /// </summary>
        private void UpdateContextMenuState()
        {
	        ContextMenu_Cut.RaiseCanExecuteChanged();
	        ContextMenu_Copy.RaiseCanExecuteChanged();
	        ContextMenu_Paste.RaiseCanExecuteChanged();
	        ContextMenu_Group.RaiseCanExecuteChanged();
	        ContextMenu_Ungroup.RaiseCanExecuteChanged();
	        ContextMenu_BringFront.RaiseCanExecuteChanged();
	        ContextMenu_SendBack.RaiseCanExecuteChanged();
	        ContextMenu_CreateLinkText.RaiseCanExecuteChanged();
	        ContextMenu_CreateLinkBarcode.RaiseCanExecuteChanged();
	        ContextMenu_Link.RaiseCanExecuteChanged();
	        ContextMenu_Unlink.RaiseCanExecuteChanged();
	        ContextMenu_AddCutline.RaiseCanExecuteChanged();
	        ContextMenu_RemoveCutline.RaiseCanExecuteChanged();
	        ContextMenu_CutlineSettings.RaiseCanExecuteChanged();
	        ContextMenu_AddToFavorite.RaiseCanExecuteChanged();
	        ContextMenu_Numbering.RaiseCanExecuteChanged();
	        ContextMenu_CombineCharacters.RaiseCanExecuteChanged();
	        ContextMenu_ChangeDatabaseField.RaiseCanExecuteChanged();
	        
	        UpdateContextMenuVisibility();
	        // With no table selected, an empty collection is passed, so the cached count becomes 0
	        // and every table-cell command and section is disabled.
	        OnTableSelectedCellsChanged(_lbxObjectHandler.SelectedTableObj != null
		        ? _lbxObjectHandler.SelectedCells
		        : new ObservableCollectionExtended<ITableCell>(), null);
        }

        /// <summary>
        /// Sections have a priority order: text editing and a table-cell selection each hide the
        /// selected-object section. The link section needs selected objects that are all texts or
        /// barcodes. The merge-field section additionally needs merge fields to be visible. For
        /// example, a text and a barcode selected outside editing show both the object and link
        /// sections.
        /// </summary>
        private void UpdateContextMenuVisibility()
        {
	        if (_lbxObjectHandler == null)
		        return;

	        var isTableCellMenuVisible = _lbxObjectHandler.SelectedTableObj != null &&
	                                     _lbxObjectHandler.SelectedCells.Count > 0;
	        var isEditingTextMenuVisible = _lbxObjectHandler.IsTextEditingState;
	        var isSelectedObjectMenuVisible = _lbxObjectHandler.SelectedObjects.Count > 0 &&
	                                           !isEditingTextMenuVisible && !isTableCellMenuVisible;
	        // `All` is true for an empty list, but the object-menu condition already requires at
	        // least one selected object.
	        var isLinkObjectMenuVisible = isSelectedObjectMenuVisible &&
	                                       _lbxObjectHandler.SelectedObjects.All(obj => obj is ITextObj or IBarcodeObj);
	        var isMergeFieldMenuVisible = isLinkObjectMenuVisible && _mergeFieldProperty?.IsMergeFieldVisible.Value == true;

	        ContextMenu_EditingTextMenuIsVisible.Value = ToVisibility(isEditingTextMenuVisible);
	        ContextMenu_SelectedObjectMenuIsVisible.Value = ToVisibility(isSelectedObjectMenuVisible);
	        ContextMenu_LinkObjectMenuIsVisible.Value = ToVisibility(isLinkObjectMenuVisible);
	        ContextMenu_AddToFavoriteMenuIsVisible.Value = ToVisibility(!isTableCellMenuVisible && !isEditingTextMenuVisible);
	        ContextMenu_IsMergeFieldMenuVisible.Value = ToVisibility(isMergeFieldMenuVisible);
	        ContextMenu_TextMenuSeparatorIsVisible.Value = ToVisibility(isEditingTextMenuVisible || isMergeFieldMenuVisible);
        }

        private static Visibility ToVisibility(bool isVisible)
        {
	        return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

		/// <summary>
		/// Serves as the table model's event handler and is also called directly with a null event
		/// argument, which it ignores. It caches the count and whether any cell can be split, shows
		/// or hides the table section, and refreshes the table commands.
		/// </summary>
		private void OnTableSelectedCellsChanged(ObservableCollection<ITableCell> sender,
                                                System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _selectedTableCellsCount = sender.Count;
            // A cell can be split when it spans more than one unit: 2×1 gives 3, which is greater
            // than 2, while a plain 1×1 cell gives 2.
            _canSeparateTableCells = sender.Count > 0 && sender.Any(c => c.Span.Width + c.Span.Height > 2);

            ContextMenu_TableCellMenuIsVisible.Value = sender.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

            ContextMenu_InsertRow.RaiseCanExecuteChanged();
            ContextMenu_InsertColumn.RaiseCanExecuteChanged();
            ContextMenu_DeleteRow.RaiseCanExecuteChanged();
            ContextMenu_DeleteColumn.RaiseCanExecuteChanged();
            ContextMenu_EqualizeRowsHeight.RaiseCanExecuteChanged();
            ContextMenu_EqualizeColumnsWidth.RaiseCanExecuteChanged();
            ContextMenu_JoinCells.RaiseCanExecuteChanged();
            ContextMenu_SeparateCells.RaiseCanExecuteChanged();
            ContextMenu_SetCellWidth.RaiseCanExecuteChanged();
            ContextMenu_SetCellHeight.RaiseCanExecuteChanged();
        }
        
        /// <summary>
        /// Cutlines are allowed only when the current model's paper list contains the label's media
        /// id and that paper supports cutlines.
        /// </summary>
        private bool CanCutline()
        {
	        if(_lbxObjectHandler?.Lbx is null)
		        return false;
	        
	        var modelInfo = _printerInfoProvider.GetModelInfo(_lbxObjectHandler.Lbx.CurrentModelName);
	        var paper = modelInfo?.PaperList?.FirstOrDefault(p => p.Id == _lbxObjectHandler.Lbx.MediaId);
	        return paper.CanCutline();
        }
        
        /// <summary>
        /// Checked against the position of the last right-click, the same point the remove command
        /// acts on.
        /// </summary>
        private bool CanRemoveCutline()
        {
	        var mousePoint = this._operationDelegate.MouseRightPosition.Value;
	        return _lbxObjectHandler?.HasCutline(mousePoint) == true;
        }
        
        private bool CanAddToFavorite()
        {
	        return _lbxObjectHandler?.SelectedObjects.Count > 0 && !_lbxObjectHandler.IsTextEditingState;
        }

        /// <summary>
        /// The factory may return null for selections it cannot store, in which case nothing is
        /// added. After adding, the object-list panel opens and switches to its favorites tab.
        /// </summary>
        private void ExecuteAddToFavorite()
        {
	        var item = FavoriteObjectFactory.CreateFromSelection(_lbxObjectHandler);
	        if (item == null)
		        return;

	        _favoriteObjectService.Add(item);
	        IsObjectListPanelExpanded.Value = true;
	        ShowFavoritesTabInThisWindow();
        }

        /// <summary>
        /// Looks for the first active view in the object-list region whose DataContext is an
        /// `ObjectListViewModel`; with no region manager or no such region, nothing happens.
        /// </summary>
        private void ShowFavoritesTabInThisWindow()
        {
	        if (RegionManager == null || !RegionManager.Regions.ContainsRegionWithName("ContentRegion_ObjectListView"))
		        return;

	        foreach (var view in RegionManager.Regions["ContentRegion_ObjectListView"].ActiveViews)
	        {
		        if (view is FrameworkElement { DataContext: ObjectListViewModel vm })
		        {
			        vm.ShowFavoritesTab();
			        break;
		        }
	        }
        }

        /// <summary>
        /// The flag argument is not used; the pane follows the loader's connection state alone.
        /// </summary>
        private void UpdateDataEvent(bool databaseDataChanged)
        {
            KeyGesture_OpenDatabase.RaiseCanExecuteChanged();

            DatabaseViewIsVisible.Value = _tableSourceLoader.IsConnected;
            if (_tableSourceLoader.IsConnected == false)
            {
                DatabaseViewHeight.Value = "0";
            }
            else
            {
                // The default height is applied only from the collapsed "0" state, so a height the
                // user has already changed is kept across reconnections.
                if (DatabaseViewHeight.Value == "0")
                {
                    DatabaseViewHeight.Value = "240";
                }
            }
        }

        /// <summary>
        /// Builds an empty document for a model and printer. It takes paper, orientation and
        /// direction from the printer's default print settings and turns the feed into equal
        /// margins: top and bottom when portrait, left and right otherwise. It ends with a numbered
        /// untitled title.
        /// </summary>
        public void InitializeNewLabel(string modelName, string printerName, LoadFileModel loadFile)
        {
            _loadFile = loadFile;
            uint modelPid = MetaDataUtil.GetModelPid(modelName);
            
            _lbx = _lbxFactoryService.Create(printerName, modelPid);

            // The default print settings object is disposed when the method returns, so only
            // values copied out of it are used afterwards.
            using var printSettings = _printerFactoryService.Get(printerName).GetDefaultPrintSettings();
            
            _lbx.MediaId = (int)printSettings.PaperId;
            _lbx.IsPortrait = printSettings.IsPortrait;
            _lbx.GetLayoutSheet()?.IsBottomToTop = printSettings.IsBottomToTop;

            // Feed is divided by 10 before conversion, so a Feed of 30 becomes 3.0 in display
            // units and is then converted to the library's millimetre value.
            var mmValue = UnitConverter.MmValueForLbxLibFromDisplayValue(printSettings.Feed / 10.0);
            var layoutSheet = _lbx.GetLayoutSheet();
            if (layoutSheet != null)
            {
                if (_lbx.IsPortrait)
                {
                    layoutSheet.TopMargin = mmValue;
                    layoutSheet.BottomMargin = mmValue;
                }
                else
                {
                    layoutSheet.LeftMargin = mmValue;
                    layoutSheet.RightMargin = mmValue;
                }
            }
            UpdateTitle();
        }

        /// <summary>
        /// Loads a document from disk. An .lbxs file is unpacked first and the extracted .lbx is
        /// read instead. Date-time objects get default addition settings. The path becomes the
        /// current layout path only when it does not require Save As.
        /// </summary>
        public void InitializeFromLbx(PrinterInfo printerInfo, LoadFileModel loadFile)
        {
            // Link and image information is collected only when a printer is supplied; without
            // one, the file is read with no extra collection.
            var serializeOption = printerInfo is null ? LibLbx.ILbx.SerializeOperation.None : LibLbx.ILbx.SerializeOperation.CollectLinkInfo | LibLbx.ILbx.SerializeOperation.CollectImageInfo;

            _currentLbxPath = loadFile.FilePath;
            // The extension test lower-cases first, so ".LBXS" also matches. If unpacking fails,
            // the original path is passed to the factory as is.
            if (Path.GetExtension(loadFile.FilePath).ToLower() == ".lbxs")
            {
                if (_lbxsHelperService.LoadLbxs(loadFile.FilePath, out var lbxPath, out var prtPath, out var dbPath))
                {
                    _currentLbxPath = lbxPath;
                    _lbxsTempDirPath = Path.GetDirectoryName(lbxPath);
                }
            }
            
            _loadFile = loadFile;
            _lbx = _lbxFactoryService.CreateFromPath(_currentLbxPath, serializeOption, printerInfo);
            var dateTimeObjs = _lbx.EnumerateAllPtObjects().OfType<IDateTimeObj>();
            InitializeDateTimeAdditionPropertiesIfNeeded(dateTimeObjs);
            // Files opened from the shared template or printed temp folders keep
            // `_currentLayoutPath` empty, so the next save asks for a new location.
            if (!NeedSaveAs(loadFile.FilePath))
                _currentLayoutPath = loadFile.FilePath;
            _loadFilePath = loadFile.FilePath;
            UpdateTitle(loadFile.FilePath);
        }

        /// <summary>
        /// Rejects a drag by setting no effect; accepted drags leave `Effects` as the source set
        /// it. Accepted data is a file list containing at least one label, database or image file,
        /// a data-grid column header, or favorite objects. The file branch is checked first, so a
        /// drag carrying files is judged only by those files.
        /// </summary>
        private void LbxRegionDragOver(DragEventArgs e)
        {
	        var canDrop = false;

	        // 他アプリケーションやfilerから来たファイル
	        if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
	        {
		        if (files.Any(file =>
		            FileKindUtil.IsSupportedLbxExtension(file)
		            || FileKindUtil.IsSupportedDatabaseExtension(file)
		            || FileKindUtil.IsSupportedImageFile(file)))
		        {
			        canDrop = true;
		        }
	        }
	        // ドラッグ中がDataGrid内のHeaderであるか
	        else if (e.Data.GetData(typeof(DataGridColumnHeader)) is DataGridColumnHeader)
	        {
		        canDrop = true;
	        }
	        // ライブラリからお気に入り登録した部品のドラッグ
			else if (e.Data.GetDataPresent(LbxDragDataFormats.FavoriteObjects))
	        {
		        canDrop = true;
	        }

	        if (!canDrop)
	        {
		        e.Effects = DragDropEffects.None;
		        e.Handled = true;
		        return;
	        }
        }

        /// <summary>
        /// The database pane accepts only file drags with at least one supported database file; any
        /// other drag is rejected.
        /// </summary>
        private void DatabaseRegionDragOver(DragEventArgs e)
        {
	        var canDrop = false;

	        // 他アプリケーションやfilerから来たファイル
	        if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
	        {
		        if (files.Any(FileKindUtil.IsSupportedDatabaseExtension))
		        {
			        canDrop = true;
		        }
	        }

	        if (!canDrop)
	        {
		        e.Effects = DragDropEffects.None;
		        e.Handled = true;
		        return;
	        }
        }

        /// <summary>
        /// A path that requires Save As, including the empty default, yields the layout prefix plus
        /// the shared counter; for example, with the counter at 3 the title ends in "3" and the
        /// next window gets 4. Other paths yield just the file name.
        /// </summary>
        private void UpdateTitle(string filePath = "")
        {
            if (NeedSaveAs(filePath))
            {
                Title.Value = Resource.ELbTitleLayout + _newLayoutNumber.ToString();
                _newLayoutNumber++;
            }
            else
            {
                Title.Value = System.IO.Path.GetFileName(filePath);
            }
        }

        /// <summary>
        /// True for an empty path or one inside the shared template or printed temp folders.
        /// </summary>
        private bool NeedSaveAs(string lbxPath = "")
        {
            return string.IsNullOrEmpty(lbxPath)
                   || _directoryPathService.IsFilePathInSharedTempDir(lbxPath, SharedDirType.Template)
                   || _directoryPathService.IsFilePathInSharedTempDir(lbxPath, SharedDirType.Printed);
        }

        /// <summary>
        /// Only the first supported database file in the drop is handled, by starting the import
        /// flow; drops without one are ignored by this method.
        /// </summary>
        private void Dropped(DragEventArgs e, IDialogService dialogService)
        {
	        if (e.Data.GetData(DataFormats.FileDrop, true) is not string[] files)
	        {
		        return;
	        }

	        var dbFile = files.FirstOrDefault(FileKindUtil.IsSupportedDatabaseExtension);
	        if (dbFile is not null)
	        {
		        StartImportDatabaseFlowFromDrop(dialogService, dbFile);
		        return;
	        }
        }

        /// <summary>
        /// The import flow is deferred through the launcher until this window is active, so its
        /// dialogs open over the right window.
        /// </summary>
        private void StartImportDatabaseFlowFromDrop(IDialogService dialogService, string filePath)
        {
	        _launcher.InvokeAsyncOnActivatedWindow(this, () =>
	        {
		        DatabaseConnectFlow.ShowImportDatabaseFlow(dialogService, _lbxObjectHandler, _tableSourceLoader, _mergeFieldProperty, filePath);
	        });
        }

        /// <summary>
        /// A positive delta zooms in; zero or negative deltas zoom out.
        /// </summary>
        private void LbxViewMouseWheelWithCtrl(MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                RaiseZoomPlusButtonPushEvent.Value = true;
            }
            else
            {
                RaiseZoomMinusButtonPushEvent.Value = true;
            }
        }

		/// <summary>
		/// Resolves the database linked in the document, if both a file name and a table name are
		/// stored. It loads the data, clears it again when its fields no longer match the
		/// document's, and records the resolved path for the import dialog.
		/// </summary>
		private void InitializeDatabase()
		{
			if (string.IsNullOrEmpty(_lbx!.DatabaseFileName) || string.IsNullOrEmpty(_lbx.DatabaseTableName))
			{
				return;
			}

			var filePath = _lbx.DatabaseFileName;
			// A relative or missing path is replaced by a file of the same name found by the
			// helper, relative to the opened .lbx; if none is found, the stored path is kept.
			if (System.IO.Path.IsPathRooted(_lbx.DatabaseFileName) == false || System.IO.File.Exists(_lbx.DatabaseFileName) == false)
			{
				var existsSameNameFile = FileUtil.ExistsSameNameFileInSpecificFileLocation(
					System.IO.Path.GetFileName(_lbx.DatabaseFileName),
					_currentLbxPath);
				if (!string.IsNullOrEmpty(existsSameNameFile))
				{
					filePath = existsSameNameFile;
				}
			}

			// Excel sources use the display form of the stored table name as the sheet; other
			// types use "-".
			var sheetName = _tableSourceLoader.GetFileType(filePath) == DatabaseFileType.Excel
                ? DatabaseConverter.GetDisplaySheetName(_lbx.DatabaseTableName)
                : "-";
            _tableSourceLoader.SetDataSources(filePath, sheetName, _lbx.IsFieldNameFromDatabaseTopLine, DelimiterType.Comma, databaseDataChanged: true);

			var table = _tableSourceLoader.GetDataSource(sheetName);
			if (table != null)
			{
				var fields = table.Columns.ToColumnNames().Select(field => new DatabaseMergeFieldStyle
																	  {
																		  FieldName = field,
																		  Name = field,
																		  IsJoinedField = false
																	  }).ToArray();
				// Data whose columns differ from the document's stored fields is dropped, so the
				// user goes through the import dialog instead of merging against mismatched
				// columns.
				if (DatabaseMergeFieldUtil.IsDatabaseSameAsCurrent(_lbx, filePath, _lbx.DatabaseTableName, fields) == false)
				{
					_tableSourceLoader.ClearData();
				}
			}
            _importDatabaseFilePath = filePath;
		}

        /// <summary>
        /// The import dialog opens only for documents that name a database which did not connect
        /// during `InitializeDatabase`.
        /// </summary>
        private void ShowImportDatabaseViewIfNeed(IDialogService dialogService)
        {
            if (string.IsNullOrEmpty(_lbx!.DatabaseFileName) || string.IsNullOrEmpty(_lbx.DatabaseTableName))
	        {
		        return;
	        }
			
            if (_tableSourceLoader.IsConnected == false)
            {
                ShowImportDatabaseView(dialogService, _importDatabaseFilePath, DatabaseConverter.GetDisplaySheetName(_lbx.DatabaseTableName));
            }
        }

        /// <summary>
        /// Returns true when no dialog is needed; otherwise returns the dialog's answer, which
        /// Loaded uses to keep or close the window.
        /// </summary>
        private async Task<bool> ShowLayoutChangeDialogIfNeededAsync()
        {
	        if (!NeedShowLayoutChangeDialog())
		        return true; // ダイアログ不要なら正常に続行
	        
        	var dialogParameters = new DialogParameters();
	        dialogParameters.Add("MainViewModel", this);
	        return  await _launcher.ShowLayoutChangedDialogAsync(dialogParameters);
        }

        /// <summary>
        /// Asked only for opened or saved labels whose stored printer id is non-zero and missing
        /// from the known model table; new labels and an id of 0 never trigger it.
        /// </summary>
        private bool NeedShowLayoutChangeDialog()
        {
        	var modelPid = _lbxObjectHandler.Lbx.StoredPrinterID;
            if (_loadFile.FileType == LoadFileType.Other || _loadFile.FileType == LoadFileType.SavedLabel)
            {
                if (modelPid != 0 && !MetaDataUtil.ModelPidAndNameDictionary.ContainsKey(modelPid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the import dialog in deferred mode, passing the document's current database
        /// settings. The callback continues to field mapping only on OK with a pending connection;
        /// otherwise, or if mapping ends still disconnected, the document's database link is
        /// discarded.
        /// </summary>
        private void ShowImportDatabaseView(IDialogService dialogService, string filePath, string sheetName)
        {
            var parameters = new DialogParameters();
            parameters.Add("TableSourceLoader", _tableSourceLoader);
            parameters.Add("HasMergedObjs", _lbxObjectHandler.HasMergedObjs());
            parameters.Add("MainViewModel", this);
            parameters.Add("deferConnect", true);
            parameters.Add("hasMergeableObjs", _lbxObjectHandler.GetMergeableObjs().Count > 0);
            parameters.Add("CurrentDatabaseFilePath", _lbx.DatabaseFileName);
            parameters.Add("CurrentDatabaseTableName", DatabaseConverter.GetDisplaySheetName(_lbx.DatabaseTableName));
            parameters.Add("useFirstRowAsHeader", _lbx.IsFieldNameFromDatabaseTopLine);
            if (!string.IsNullOrEmpty(filePath))
            {
                parameters.Add("filename", filePath);
            }
            if (!string.IsNullOrEmpty(sheetName))
            {
                parameters.Add("sheetname", sheetName);
            }

            _launcher.ShowDialogAsync("ImportDatabaseView", parameters, (result) =>
            {
	            var pending = result.Result == ButtonResult.OK
		                          ? result.Parameters.GetValue<PendingDatabaseConnection>("PendingConnection")
		                          : null;

	            if (pending == null)
	            {
		            DiscardDatabaseIfNotConnected();
		            return;
	            }

	            // On a first import, not a switch, existing field assignments are kept in the
	            // mapping dialog.
	            var isFirstTime = !result.Parameters.GetValue<bool>("IsDatabaseSwitch");
	            DatabaseConnectFlow.ShowMergeFieldDialogDeferred(
		            dialogService,
		            _lbxObjectHandler,
		            _tableSourceLoader,
		            _mergeFieldProperty,
		            pending,
		            keepCurrentAssignments: isFirstTime);

	            DiscardDatabaseIfNotConnected();
            });
        }

        /// <summary>
        /// With no live connection, removes the database info from the document, clears loaded data
        /// and empties the undo history.
        /// </summary>
        private void DiscardDatabaseIfNotConnected()
        {
	        if (_tableSourceLoader.IsConnected) return;
	        _lbxObjectHandler.ClearDbInfo();
	        _tableSourceLoader.ClearData();
	        _undoManager.Clear();
        }

        /// <summary>
        /// Pushes database formatting and display options into the handler; the final argument is
        /// true only when the alignment mode is Guide.
        /// </summary>
        private void SetOptionToHandler(Preference optionData)
        {
           _lbxObjectHandler.SetOption(optionData.Database.DataType, optionData.Database.TimeType, optionData.Database.IsNumberSeparator, optionData.General.IsShowObjBorder, optionData.General.IsShowAttributeIcon, optionData.General.IsAlignToGuides, optionData.General.IsAutoResize, optionData.General.Alignment == PrinoRa.Wpf.Model.Enums.AlignmentMode.Guide);
        }

		/// <summary>
		/// The refresh and notice dialog are posted to the UI dispatcher; with no current
		/// application nothing happens.
		/// </summary>
		private void OnFontAutoChangeRequested()
		{
			var dispatcher = Application.Current?.Dispatcher;
			if (dispatcher == null)
				return;

			dispatcher.BeginInvoke(() =>
			{
				_fontProperty.RefreshFromSelectedObjects();
				_launcher.ShowFontAutoChangeDialog();
			});
		}

		/// <summary>
		/// Picks a preferred font for the library's language from the document's font list; if none
		/// is chosen the document's defaults stay unchanged. The same font is set for both SB and
		/// MB.
		/// </summary>
		private void SetDefalutFont()
        {
	        var displayLanguage = LibLbx.LibLbx.SpecifiedLangCode;
            var availableFonts = _lbxObjectHandler.Lbx.GetFontList(false);
            var preferredFont = FontUtil.SetDefalutFont(displayLanguage, availableFonts);
            if(preferredFont is null) return;
            _lbx.DefaultFontSB = preferredFont;
            _lbx.DefaultFontMB = preferredFont;
        }

		/// <summary>
		/// Date-time objects without an addition are given a zero period and a unit of Day for date
		/// mode or Minute otherwise, so later edits start from defined values.
		/// </summary>
		private void InitializeDateTimeAdditionPropertiesIfNeeded(IEnumerable<IDateTimeObj> dateTimeObjs)
		{
			if (!dateTimeObjs.Any())
			{
				return;
			}
			foreach (var obj in dateTimeObjs)
			{
				var p = obj.GetDateTimeProperty();
				if (p.IsAddition == false)
				{
					p.AdditionPeriod = 0;
					p.AdditionUnit = p.Mode == DateTimeMode.Date ? DateTimeUnit.Day : DateTimeUnit.Minute;
					obj.SetDateTimeProperty(p);
				}
			}
		}
				
		/// <summary>
		/// Merge-enabled objects whose field is a joined field in the document have their merge
		/// property reset to a new default one.
		/// </summary>
		private void InitializeJoinedFieldObj(IEnumerable<IPtObj> mergeableObjs)
		{
			if (!mergeableObjs.Any())
			{
				return;
			}
			foreach (var obj in mergeableObjs)
			{
				if (obj.IsDbMerge)
				{
					var mergeStyle = obj.GetDbMergeProperty().MergeFieldStyle;
					var field = _lbx.GetDatabaseFields().FirstOrDefault(s => s.FieldName == mergeStyle);
					if (field != null && field.IsJoinedField)
					{
						obj.SetDbMergeProperty(new DbMergeProperty());
					}
				}
			}
		}

		/// <summary>
		/// Stores the last selected printer before shutting the application down.
		/// </summary>
		private void ExitProcess()
        {
            _applicationInfoService.UpdateLatestPrinterInfo(_selectedPrinterInfo);
            Application.Current.Shutdown();
        }

        public void FocusView()
        {
	        _lbxObjectHandler?.FocusView();
        }

        /// <summary>
        /// 保存されたZoomPercent設定を取得し、補正して使用可能な値を返す
        /// </summary>
        private int GetInitialZoomSettings()
        {
            // A saved 150 is returned as is; a saved 500, 0 or no saved value falls back to 200.
            var saved = _applicationInfoService.GetLatestZoomSettings();
            if (saved?.ZoomPercent > 0)
            {
                var older = saved.ZoomPercent;
                if (older >= MinZoomPercent && older <= MaxZoomPercent)
                {
                    return older;
                }
            }

            return DefaultZoomPercent;
        }

        #region IDisposable Support
        private bool _disposedValue = false; 

        /// <summary>
        /// Clears the views from every region before releasing subscriptions; the flag makes
        /// repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (RegionManager != null)
                    {
                        foreach (var region in RegionManager.Regions)
                        {
                            region.RemoveAll();
                        }
                    }

                    _disposables.Dispose();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Called by `ClosedCommand`, so a window's subscriptions are released once it has closed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
		#endregion

        /// <summary>
        /// Opens the cell-size dialog for width or height. In millimetres it uses step 1 with 1
        /// decimal, in inches step 0.1 with 2 decimals. On OK the returned value, which may be
        /// null, is written back to the table model.
        /// </summary>
        private void ShowSetCellSizeDialog(IDialogService dialogService, bool isWidth)
        {
	        var unit = _applicationInfoService.GetUnit();

	        double step;
	        double decimals;
	        // ダイアログ表示の単位演算の都合上、内部値で指定
	        if (unit == DisplayUnit.Mm)
	        {
		        step = 1;
		        decimals = 1;
	        }
	        else
	        {
		        step = 0.1;
		        decimals = 2;
	        }

	        // With no table model the limits fall back to 0.
	        var minValue = _tableProperty?.MinCellLength ?? 0;
	        var maxValue = _tableProperty?.MaxCellLength ?? 0;

	        var dialogParameters = new DialogParameters();
	        dialogParameters.Add("Title", isWidth ? Resource.CntxtMenuTableCellWidth : Resource.CntxtMenuTableCellHeight);
	        dialogParameters.Add("CurrentValue", isWidth ? _tableProperty?.CellWidth : _tableProperty?.CellHeight);
	        dialogParameters.Add("MinValue", minValue);
	        dialogParameters.Add("MaxValue", maxValue);
	        dialogParameters.Add("UnitText", unit.ToString());
	        dialogParameters.Add("Step", step);
	        dialogParameters.Add("Decimal", decimals);

			// Anything but OK, including a null result, leaves the cell size unchanged.
			dialogService.ShowDialog("SetCellSizeView", dialogParameters, result =>
			{
				if (result == null || result.Result != ButtonResult.OK)
				{
					return;
				}

				var value = result.Parameters.GetValue<double?>("Value");
				if (isWidth)
				{
					_tableProperty.CellWidth = value;
				}
				else
				{
					_tableProperty.CellHeight = value;
				}
			});
		}
    }
}
