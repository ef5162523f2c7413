/*
 * Runs an editor toolbar that inserts text, lines, shapes and other objects into a label document
 * through ILbxObjectHandler, opens the print and barcode dialogs, and starts the database flows.
 * The handler, file operator and other collaborators arrive as navigation parameters in
 * OnNavigatedTo, so commands that use them depend on navigation having happened first. Continuous
 * insertion is held in one value, ActiveContinuousInsertMode; each entry point cancels the other
 * modes before setting its own, and the Update methods derive the toggle-button flags from that
 * value plus the handler's state. Two subscriptions on the handler's CurrentState and
 * IsCreatingShape start the next line or shape after each one finishes, or drop the mode when the
 * user leaves the flow. Destroy disposes everything gathered in _disposables.
 */
using LbxViewBase.Wpf.Models;
using LibLbx;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace PrinoRa.Wpf.ViewModels
{
    public class ToolBarViewModel : BindableBase, INavigationAware, IDestructible
    {
        /// <summary>
        /// Which kind of object is started again after each one finishes; only one kind can be
        /// active at a time, and that kind is stored in ActiveContinuousInsertMode.
        /// </summary>
        public enum ContinuousInsertMode
        {
            None,
            Text,
            Line,
            Shape
        }

        /// <summary>
        /// Holds the reactive properties, the subscriptions made in OnNavigatedTo and the two
        /// serial slots, so that Destroy releases them all in one call.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Slot 0 holds the CurrentState subscription and slot 1 the IsCreatingShape subscription;
        /// assigning a new Disposable to a slot disposes the previous one, so a later navigation
        /// replaces the handler subscriptions instead of stacking them.
        /// </summary>
        private readonly SerialDisposable[] _lbxObjectHandlerDisposables =
        {
            new SerialDisposable(),
            new SerialDisposable(),
        };
        /// <summary>
        /// Print job name used when the document has no file path yet; it is replaced from the
        /// "DefaultJobName" navigation parameter.
        /// </summary>
        private string _defaultJobName = string.Empty;

        public DelegateCommand HomeCommand { get; }
        public DelegateCommand PrintCommand { get; }
        public DelegateCommand<PopupObjectInfo> TextCommand { get; }
        public DelegateCommand<PopupObjectInfo> EnableContinuousInsertModeCommand { get; }
        public DelegateCommand CancelContinuousTextInsertModeCommand { get; }
        public DelegateCommand ClipArtCommand { get; }
        public DelegateCommand FrameCommand { get; }
        public DelegateCommand ImageCommand { get; }
        public DelegateCommand LineCommand { get; }
        public DelegateCommand EnableContinuousLineInsertModeCommand { get; }
        public DelegateCommand CancelContinuousLineInsertModeCommand { get; }
        public DelegateCommand<PopupObjectInfo> ShapeCommand { get; }
        public DelegateCommand CancelContinuousShapeInsertModeCommand { get; }
        public DelegateCommand BarcodeCommand { get; }
        public DelegateCommand OpenDatabaseCommand { get; }
        public DelegateCommand NewDatabaseCommand { get; }
        public DelegateCommand DatabaseMenuOpenedCommand { get; }
        public DelegateCommand TableCommand { get; }
        public DelegateCommand DateTimeCommand { get; }

        public ReactiveProperty<PopupObjectInfo> SelectedTextObjectInfo { get; set; }
        public ObservableCollection<PopupObjectInfo> TextObjectList { get; }
        /// <summary>
        /// True while a text insert is armed, or while text is being edited in continuous text
        /// mode; set only by UpdateTextInsertButtonState.
        /// </summary>
        public ReactiveProperty<bool> IsTextInserting { get; }
        public ReactiveProperty<bool> IsContinuousTextInsertMode { get; }
        public ReactiveProperty<bool> IsLineInserting { get; }
        public ReactiveProperty<bool> IsContinuousLineInsertMode { get; }

        public ReactiveProperty<PopupObjectInfo> SelectedShapeObjectInfo { get; set; }
        public ObservableCollection<PopupObjectInfo> ShapeObjectList { get; }
        public ReactiveProperty<bool> IsShapeInserting { get; }
        public ReactiveProperty<bool> IsContinuousShapeInsertMode { get; }
        /// <summary>
        /// The single record of the continuous mode; the IsContinuous...Mode flags only mirror it
        /// and are recomputed by the Update methods after it changes.
        /// </summary>
        public ReactiveProperty<ContinuousInsertMode> ActiveContinuousInsertMode { get; }

        private LoadFileModel _loadFile;
        private ILbxObjectHandler _lbxObjectHandler;
        private ITableSourceLoader _tableSourceLoader;
        private NumberingProperty _numberingProperty;
        private LbxFileOperator _lbxFileOperator;
        private SaveLbxsFileAgent _saveLbxsFileAgent;
        private MergeFieldProperty _mergeFieldProperty;
        private readonly IPopupObjectInfoListGenerator _popupObjectInfoListGenerator;
        private readonly ICultureInfoService _cultureInfoService;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly IWindowService _windowService;
        /// <summary>
        /// Received through navigation parameters; TextCommand writes to it and OnNavigatedTo
        /// subscribes to it, so a write from anywhere also updates SelectedTextObjectInfo and the
        /// button state.
        /// </summary>
        private ReactiveProperty<PopupObjectInfo.ObjectId> _selectedTextInsertMethod;
        private ReactiveProperty<PopupObjectInfo.ObjectId> _selectedShapeInsertMethod;

        public ToolBarViewModel(IDialogService dialogService, IPopupObjectInfoListGenerator popupObjectInfoListGenerator,
            ICultureInfoService cultureInfoService, IApplicationInfoService applicationInfoService, IWindowService windowService)
        {
            _cultureInfoService = cultureInfoService;
            _applicationInfoService = applicationInfoService;
            _windowService = windowService;
            // Show alone does not restore a minimized window, so the state is reset to Normal
            // before Activate brings the home window to the front.
            HomeCommand = new DelegateCommand(() =>
            {
                var home = App.HomeView;
                home.Show();
                if (home.WindowState == System.Windows.WindowState.Minimized)
                {
                    home.WindowState = System.Windows.WindowState.Normal;
                }
                home.Activate();
            });

            PrintCommand = new DelegateCommand(() =>
            {
                // When the guard finds no visible record, an error dialog is shown and the print
                // dialog is never opened.
                if (PrintEntryGuard.HasNoVisibleRecordToPrint(_lbxObjectHandler))
                {
                    _windowService.ShowSimpleErrorDialog(Resource.MsgNoTargetRecords);
                    return;
                }

                var filePath = _lbxFileOperator.CurrentLbxfilePath;
                // The file name including its extension becomes the job name, e.g. a path ending
                // in "labels\tag.lbx" gives "tag.lbx".
                var jobName = string.IsNullOrEmpty(filePath)
                    ? _defaultJobName
                    : Path.GetFileName(filePath);

                // The print dialog looks these values up by their string keys, so a key renamed
                // here must also be renamed where the dialog reads it.
                var param = new DialogParameters
                {
                    { "ILbxObjectHandler", _lbxObjectHandler },
                    { "NumberingCount", _numberingProperty.NumberingCount },
                    { "JobName", jobName },
                    { "LoadFileModel", _loadFile },
                    { "SaveLbxsFileAgent", _saveLbxsFileAgent },
                };

                dialogService.ShowDialog("PrintSettingView", param, null);
            });

            TextCommand = new DelegateCommand<PopupObjectInfo>((info) =>
            {
                // The popup can pass null, for example when nothing is selected; the command then
                // does nothing.
                if (info == null)
                {
                    return;
                }

                // Any continuous line or shape mode is ended first so that only one kind of insert
                // is armed at a time.
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                SelectedTextObjectInfo.Value = info;
                // The choice is stored in the application info service and also published on the
                // received property; the subscription on that property then runs
                // UpdateSelectedTextObjectInfo with the same id.
                _applicationInfoService.SetTextInsertMethod(info.Id);
                _selectedTextInsertMethod.Value = info.Id;

                // Only horizontal and vertical text can repeat, so choosing any other text kind
                // leaves continuous text mode if it was on.
                if (!CanEnableContinuousTextInsert(info) &&
                    ActiveContinuousInsertMode.Value == ContinuousInsertMode.Text)
                {
                    ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
                }

                // The handler is told the continuous text state before AddNewObj so that it
                // already sees the current mode when the insert starts.
                UpdateContinuousTextInsertState();
                // The shape type argument is the same Line value that every insert here passes
                // when it is not creating a rectangle, rounded rectangle or ellipse.
                InitPtObjUtil.AddNewObj(ObjectType.Text, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line,
                    info.Id, _applicationInfoService);
                // AddNewObj may have changed the handler's state, so the buttons are recomputed
                // from the state it has now.
                UpdateTextInsertButtonState(_lbxObjectHandler?.CurrentState ?? ILbxObjectHandler.State.None);
            });

            EnableContinuousInsertModeCommand = new DelegateCommand<PopupObjectInfo>(EnableContinuousInsertMode);
            CancelContinuousTextInsertModeCommand = new DelegateCommand(CancelContinuousTextInsertMode);

            // Clip art, frame, image, table and date-time inserts all follow this pattern: end
            // continuous line and shape modes, then call AddNewObj; continuous text mode is left
            // alone.
            ClipArtCommand = new DelegateCommand(() =>
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                InitPtObjUtil.AddNewObj(ObjectType.Clipart, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line, PopupObjectInfo.ObjectId.Fixed_Text, null);
            });
            FrameCommand = new DelegateCommand(() =>
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                InitPtObjUtil.AddNewObj(ObjectType.Frame, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line, PopupObjectInfo.ObjectId.Fixed_Text, null);
            });
            ImageCommand = new DelegateCommand(() =>
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                InitPtObjUtil.AddNewObj(ObjectType.Image, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line, PopupObjectInfo.ObjectId.Fixed_Text, null);
            });
            // Only shape mode is cancelled here, so clicking the line button while continuous line
            // mode is on keeps that mode and starts a line.
            LineCommand = new DelegateCommand(() =>
            {
                CancelContinuousShapeInsertMode();
                InsertLine();
                UpdateShapeInsertButtonState();
            });
            EnableContinuousLineInsertModeCommand = new DelegateCommand(EnableContinuousLineInsertMode);
            CancelContinuousLineInsertModeCommand = new DelegateCommand(CancelContinuousLineInsertMode);
            ShapeCommand = new DelegateCommand<PopupObjectInfo>((info) =>
            {
                if (info == null)
                {
                    return;
                }

                // Continuous shape mode is not cancelled here; it stays on unless the shape just
                // chosen cannot repeat.
                CancelContinuousLineInsertMode();
                SelectedShapeObjectInfo.Value = info;
                _applicationInfoService.SetShapeInsertMethod(info.Id);
                _selectedShapeInsertMethod.Value = info.Id;
                if (!CanEnableContinuousShapeInsert(info) &&
                    ActiveContinuousInsertMode.Value == ContinuousInsertMode.Shape)
                {
                    ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
                }

                // InsertShape does nothing for ids other than rectangle, rounded rectangle and
                // ellipse, but the choice above is still stored.
                InsertShape(info);
                UpdateShapeInsertButtonState();
            });
            CancelContinuousShapeInsertModeCommand = new DelegateCommand(CancelContinuousShapeInsertMode);
            BarcodeCommand = new DelegateCommand(() =>
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                var param = new DialogParameters
                {
                    { "LbxObjectHandler", _lbxObjectHandler },
                    { "NumberingProperty", _numberingProperty }
                };
                // The callback is empty, so the dialog's result is ignored.
                dialogService.ShowDialog("InsertBarcodeDialogView", param, _ => { });
            });

            // Enabled only when a file operator is present and reports IsOpenDatabaseEnabled;
            // before navigation the operator is null and the command stays disabled.
            OpenDatabaseCommand = new DelegateCommand(() =>
                {
                    DatabaseConnectFlow.ShowImportDatabaseFlow(
                        dialogService,
                        _lbxObjectHandler,
                        _tableSourceLoader,
                        _mergeFieldProperty);
                },
                () => _lbxFileOperator?.IsOpenDatabaseEnabled == true);

            NewDatabaseCommand = new DelegateCommand(() =>
                {
                    DatabaseConnectFlow.ShowNewDatabaseFlow(
                        dialogService,
                        _lbxObjectHandler,
                        _tableSourceLoader,
                        _mergeFieldProperty,
                        () => { _lbxFileOperator.SaveTempLbxsFile(); });
                },
                () => _lbxFileOperator?.IsNewDatabaseEnabled == true);

            // The enable flags on the file operator are not observed, so both commands re-query
            // CanExecute each time the database menu opens.
            DatabaseMenuOpenedCommand = new DelegateCommand(() =>
            {
                OpenDatabaseCommand.RaiseCanExecuteChanged();
                NewDatabaseCommand.RaiseCanExecuteChanged();
            });

            TableCommand = new DelegateCommand(() =>
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                InitPtObjUtil.AddNewObj(ObjectType.Table, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line, PopupObjectInfo.ObjectId.Fixed_Text, null);
            });

            DateTimeCommand = new DelegateCommand(() =>
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                InitPtObjUtil.AddNewObj(ObjectType.DateTime, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line, PopupObjectInfo.ObjectId.Fixed_Text, applicationInfoService);
            });

            _popupObjectInfoListGenerator = popupObjectInfoListGenerator;
            TextObjectList = _popupObjectInfoListGenerator.TextPopupObjectInfoList;
            var currentTextInsertMethod = _applicationInfoService.GetTextInsertMethod();
            _applicationInfoService.SetTextInsertMethod(currentTextInsertMethod);
            // When the stored id is not in the list, the first entry is selected, so the list must
            // hold at least one entry.
            var selectedTextObject = TextObjectList.FirstOrDefault(info => info.Id == currentTextInsertMethod)
                                     ?? TextObjectList[0];
            SelectedTextObjectInfo = new ReactiveProperty<PopupObjectInfo>(selectedTextObject).AddTo(_disposables);
            IsTextInserting = new ReactiveProperty<bool>(false).AddTo(_disposables);
            IsContinuousTextInsertMode = new ReactiveProperty<bool>(false).AddTo(_disposables);

            ShapeObjectList = _popupObjectInfoListGenerator.ShapePopupObjectInfoList;
            var currentShapeInsertMethod = _applicationInfoService.GetShapeInsertMethod();
            // Same fallback as for text: an unknown stored shape id selects the first entry of the
            // shape list.
            var selectedShapeObject = ShapeObjectList.FirstOrDefault(info => info.Id == currentShapeInsertMethod)
                                      ?? ShapeObjectList[0];
            SelectedShapeObjectInfo = new ReactiveProperty<PopupObjectInfo>(selectedShapeObject).AddTo(_disposables);
            IsShapeInserting = new ReactiveProperty<bool>(false).AddTo(_disposables);
            IsContinuousShapeInsertMode = new ReactiveProperty<bool>(false).AddTo(_disposables);
            ActiveContinuousInsertMode = new ReactiveProperty<ContinuousInsertMode>(ContinuousInsertMode.None).AddTo(_disposables);
            IsLineInserting = new ReactiveProperty<bool>(false).AddTo(_disposables);
            IsContinuousLineInsertMode = new ReactiveProperty<bool>(false).AddTo(_disposables);

            // Registering the serial slots means Destroy also disposes whichever handler
            // subscriptions they currently hold.
            foreach (var disposable in _lbxObjectHandlerDisposables)
            {
                disposable.AddTo(_disposables);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Each parameter is read with as, so a value of another type gives null; the code
            // below handles a null handler but expects the insert-method properties to be present.
            _loadFile = navigationContext.Parameters["LoadFileModel"] as LoadFileModel;
            _lbxObjectHandler = navigationContext.Parameters["LbxObjectHandler"] as ILbxObjectHandler;
            _tableSourceLoader = navigationContext.Parameters["TableSourceLoader"] as ITableSourceLoader;
            _numberingProperty = navigationContext.Parameters["NumberingProperty"] as NumberingProperty;
            _lbxFileOperator = navigationContext.Parameters["LbxFileOperator"] as LbxFileOperator;
            _saveLbxsFileAgent = navigationContext.Parameters["SaveLbxsFileAgent"] as SaveLbxsFileAgent;
            _mergeFieldProperty = navigationContext.Parameters["MergeFieldProperty"] as MergeFieldProperty;
            _defaultJobName = navigationContext.Parameters["DefaultJobName"] as string;
            _selectedTextInsertMethod =
                navigationContext.Parameters["SelectedTextInsertMethod"] as ReactiveProperty<PopupObjectInfo.ObjectId>;
            _selectedShapeInsertMethod =
                navigationContext.Parameters["SelectedShapeInsertMethod"] as ReactiveProperty<PopupObjectInfo.ObjectId>;

            // A ReactiveProperty sends its current value on subscribe, so the selected text and
            // shape entries match the received ids straight away; these subscriptions live in
            // _disposables until Destroy.
            _selectedTextInsertMethod.Subscribe(UpdateSelectedTextObjectInfo).AddTo(_disposables);
            _selectedShapeInsertMethod.Subscribe(UpdateSelectedShapeObjectInfo).AddTo(_disposables);

            // The handler's continuous text state and the shape and line flags are brought up to
            // date before the handler subscriptions are set up.
            UpdateContinuousTextInsertState();
            UpdateShapeInsertButtonState();

            // Without a handler, both slots are set to an empty disposable, which disposes any
            // subscription from an earlier navigation, and the text buttons show as idle.
            if (_lbxObjectHandler == null)
            {
                for (var i = 0; i < _lbxObjectHandlerDisposables.Length; i++)
                {
                    _lbxObjectHandlerDisposables[i].Disposable = Disposable.Empty;
                }

                UpdateTextInsertButtonState(ILbxObjectHandler.State.None);
                return;
            }

            // ObserveProperty with true sends the current value at once, so the first callback
            // sees previousState equal to state and no transition is detected.
            var previousState = _lbxObjectHandler.CurrentState;
            _lbxObjectHandlerDisposables[0].Disposable = _lbxObjectHandler
                .ObserveProperty(x => x.CurrentState, true)
                .Subscribe(state =>
                {
                    // Example: in continuous text mode, a change from
                    // SelectedToInsertHorizontalText to None means the insert was abandoned, so
                    // the mode is dropped and the handler is told None.
                    if (ShouldDisableContinuousTextInsert(previousState, state))
                    {
                        ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
                        UpdateContinuousTextInsertState();
                    }

                    UpdateTextInsertButtonState(state);
                    previousState = state;
                });

            // The closure tracks the last value so that only a change from true to false, meaning
            // a line or shape creation ended, triggers the continuous logic.
            var wasCreatingShape = _lbxObjectHandler.IsCreatingShape;
            _lbxObjectHandlerDisposables[1].Disposable = _lbxObjectHandler
                .ObserveProperty(x => x.IsCreatingShape, true)
                .Subscribe(isCreating =>
                {
                    var wasCreating = wasCreatingShape;
                    wasCreatingShape = isCreating;

                    if (!isCreating && wasCreating)
                    {
                        if (ActiveContinuousInsertMode.Value == ContinuousInsertMode.Line)
                        {
                            // Ending in SelectedObjects is treated as a finished line, so the next
                            // one is started; any other state drops continuous line mode.
                            if (_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.SelectedObjects)
                            {
                                InsertLine();
                            }
                            else
                            {
                                ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
                            }
                        }
                        else if (ActiveContinuousInsertMode.Value == ContinuousInsertMode.Shape)
                        {
                            // Same rule for shapes: the next one of the selected kind is started
                            // only when creation ended in SelectedObjects.
                            if (_lbxObjectHandler.CurrentState == ILbxObjectHandler.State.SelectedObjects)
                            {
                                InsertShape(SelectedShapeObjectInfo.Value);
                            }
                            else
                            {
                                ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
                            }
                        }
                    }

                    // Runs on every change, including the first emission, so the line and shape
                    // buttons always follow IsCreatingShape.
                    UpdateShapeInsertButtonState();
                });
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the view instead
        /// of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Do nothing.
        }

        public void Destroy()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Clears text mode and tells the handler None; if the handler is armed for text, resetting
        /// CurrentState to None is left to the CurrentState subscription to refresh the buttons,
        /// which is why it returns early.
        /// </summary>
        public void CancelContinuousTextInsertMode()
        {
            if (ActiveContinuousInsertMode.Value == ContinuousInsertMode.Text)
            {
                ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
            }

            UpdateContinuousTextInsertState();

            if (_lbxObjectHandler?.CurrentState is ILbxObjectHandler.State.SelectedToInsertHorizontalText
                or ILbxObjectHandler.State.SelectedToInsertVerticalText)
            {
                _lbxObjectHandler.CurrentState = ILbxObjectHandler.State.None;
                return;
            }

            UpdateTextInsertButtonState(_lbxObjectHandler?.CurrentState ?? ILbxObjectHandler.State.None);
        }

        /// <summary>
        /// Other modes are cancelled first; a line is started only when nothing is being created,
        /// otherwise the IsCreatingShape subscription starts the next line once the current
        /// creation ends.
        /// </summary>
        public void EnableContinuousLineInsertMode()
        {
            CancelContinuousTextInsertMode();
            CancelContinuousShapeInsertMode();
            ActiveContinuousInsertMode.Value = ContinuousInsertMode.Line;

            if (_lbxObjectHandler != null && !_lbxObjectHandler.IsCreatingShape)
            {
                InsertLine();
            }

            UpdateShapeInsertButtonState();
        }

        public void CancelContinuousLineInsertMode()
        {
            if (ActiveContinuousInsertMode.Value == ContinuousInsertMode.Line)
            {
                ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
            }

            // Only a line in progress is cancelled; the early return leaves the button refresh to
            // the IsCreatingShape subscription, which sees mode None and does not start a new
            // line.
            if (_lbxObjectHandler?.IsCreatingShape == true &&
                _lbxObjectHandler.CreatingShape.Item2 == ILbxObjectHandler.ShapeObjectType.Line)
            {
                _lbxObjectHandler.CancelCreatingShape();
                return;
            }

            UpdateShapeInsertButtonState();
        }

        public void CancelContinuousShapeInsertMode()
        {
            if (ActiveContinuousInsertMode.Value == ContinuousInsertMode.Shape)
            {
                ActiveContinuousInsertMode.Value = ContinuousInsertMode.None;
            }

            // Only rectangle, rounded rectangle and ellipse count, so a line being drawn is left
            // running.
            var isCreatingSupportedShape = _lbxObjectHandler?.IsCreatingShape == true &&
                                           (_lbxObjectHandler.CreatingShape.Item2 == ILbxObjectHandler.ShapeObjectType.Rectangle ||
                                            _lbxObjectHandler.CreatingShape.Item2 == ILbxObjectHandler.ShapeObjectType.RoundRectangle ||
                                            _lbxObjectHandler.CreatingShape.Item2 == ILbxObjectHandler.ShapeObjectType.Ellipse);

            if (isCreatingSupportedShape)
            {
                _lbxObjectHandler.CancelCreatingShape();
                return;
            }

            UpdateShapeInsertButtonState();
        }

        /// <summary>
        /// One handler for both popups: horizontal or vertical text enters text mode, rectangle,
        /// rounded rectangle or ellipse enters shape mode, and any other id does nothing.
        /// </summary>
        private void EnableContinuousInsertMode(PopupObjectInfo info)
        {
            if (CanEnableContinuousTextInsert(info))
            {
                CancelContinuousLineInsertMode();
                CancelContinuousShapeInsertMode();
                SelectedTextObjectInfo.Value = info;
                ActiveContinuousInsertMode.Value = ContinuousInsertMode.Text;
                UpdateContinuousTextInsertState();

                // A new text insert starts only when the handler is idle; in any other state the
                // current flow is left as it is.
                if (_lbxObjectHandler?.CurrentState == ILbxObjectHandler.State.None)
                {
                    InitPtObjUtil.AddNewObj(ObjectType.Text, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line,
                        info.Id, _applicationInfoService);
                }

                UpdateTextInsertButtonState(_lbxObjectHandler?.CurrentState ?? ILbxObjectHandler.State.None);
                return;
            }

            if (!CanEnableContinuousShapeInsert(info))
            {
                return;
            }

            CancelContinuousTextInsertMode();
            CancelContinuousLineInsertMode();
            SelectedShapeObjectInfo.Value = info;
            ActiveContinuousInsertMode.Value = ContinuousInsertMode.Shape;

            if (_lbxObjectHandler != null && !_lbxObjectHandler.IsCreatingShape)
            {
                InsertShape(info);
            }

            UpdateShapeInsertButtonState();
        }

        /// <summary>
        /// Tells the handler which text insert state continuous mode uses, horizontal or vertical,
        /// or None when text mode is not active; nothing happens before a handler is received.
        /// </summary>
        private void UpdateContinuousTextInsertState()
        {
            if (_lbxObjectHandler == null)
            {
                return;
            }

            _lbxObjectHandler.ContinuousTextInsertState =
                ActiveContinuousInsertMode.Value == ContinuousInsertMode.Text
                    ? GetTextInsertState(SelectedTextObjectInfo.Value)
                    : ILbxObjectHandler.State.None;
        }

        /// <summary>
        /// Example: SelectedToInsertVerticalText sets IsTextInserting in any mode, while
        /// EditingText sets it only when continuous text mode is on.
        /// </summary>
        private void UpdateTextInsertButtonState(ILbxObjectHandler.State state)
        {
            IsContinuousTextInsertMode.Value = ActiveContinuousInsertMode.Value == ContinuousInsertMode.Text;
            IsTextInserting.Value = state is ILbxObjectHandler.State.SelectedToInsertHorizontalText or ILbxObjectHandler.State.SelectedToInsertVerticalText
                                    || (ActiveContinuousInsertMode.Value == ContinuousInsertMode.Text
                                        && state == ILbxObjectHandler.State.EditingText);
        }

        /// <summary>
        /// Example: with mode None and the handler creating an Ellipse, IsShapeInserting is true
        /// and IsLineInserting false; with mode Line, IsLineInserting is true whatever is being
        /// created.
        /// </summary>
        private void UpdateShapeInsertButtonState()
        {
            var isCreatingShape = _lbxObjectHandler?.IsCreatingShape == true;
            // Item2 of CreatingShape is the shape type; with no handler this is null and none of
            // the type patterns below match.
            var creatingShape = _lbxObjectHandler?.CreatingShape.Item2;

            IsShapeInserting.Value = ActiveContinuousInsertMode.Value == ContinuousInsertMode.Shape ||
                                     (isCreatingShape &&
                                      creatingShape is ILbxObjectHandler.ShapeObjectType.Rectangle
                                          or ILbxObjectHandler.ShapeObjectType.RoundRectangle
                                          or ILbxObjectHandler.ShapeObjectType.Ellipse);
            IsContinuousShapeInsertMode.Value = ActiveContinuousInsertMode.Value == ContinuousInsertMode.Shape;
            IsContinuousLineInsertMode.Value = ActiveContinuousInsertMode.Value == ContinuousInsertMode.Line;
            IsLineInserting.Value = ActiveContinuousInsertMode.Value == ContinuousInsertMode.Line
                                    || (isCreatingShape && creatingShape == ILbxObjectHandler.ShapeObjectType.Line);
        }

        /// <summary>
        /// Decides, for continuous text mode only, whether a state change means the user left the
        /// text flow and the mode should end.
        /// </summary>
        private bool ShouldDisableContinuousTextInsert(ILbxObjectHandler.State previousState,
            ILbxObjectHandler.State currentState)
        {
            if (ActiveContinuousInsertMode.Value != ContinuousInsertMode.Text)
            {
                return false;
            }

            if (currentState == ILbxObjectHandler.State.None &&
                previousState is ILbxObjectHandler.State.SelectedToInsertHorizontalText or ILbxObjectHandler.State.SelectedToInsertVerticalText)
            {
                return true;
            }

            // Example: EditingText then SelectedObjects returns true, while EditingText then
            // SelectedToInsertHorizontalText returns false because the next insert is already
            // armed.
            return previousState == ILbxObjectHandler.State.EditingText
                   && currentState != ILbxObjectHandler.State.EditingText
                   && currentState != ILbxObjectHandler.State.SelectedToInsertHorizontalText
                   && currentState != ILbxObjectHandler.State.SelectedToInsertVerticalText;
        }

        /// <summary>
        /// Ids missing from the text list are ignored, so the selection and buttons keep their
        /// previous values.
        /// </summary>
        private void UpdateSelectedTextObjectInfo(PopupObjectInfo.ObjectId objectId)
        {
            var info = TextObjectList.FirstOrDefault(x => x.Id == objectId);
            if (info == null)
            {
                return;
            }

            SelectedTextObjectInfo.Value = info;
            UpdateContinuousTextInsertState();
            UpdateTextInsertButtonState(_lbxObjectHandler?.CurrentState ?? ILbxObjectHandler.State.None);
        }

        /// <summary>
        /// Same as the text version, but only the shape and line flags are refreshed.
        /// </summary>
        private void UpdateSelectedShapeObjectInfo(PopupObjectInfo.ObjectId objectId)
        {
            var info = ShapeObjectList.FirstOrDefault(x => x.Id == objectId);
            if (info == null)
            {
                return;
            }

            SelectedShapeObjectInfo.Value = info;
            UpdateShapeInsertButtonState();
        }

        /// <summary>
        /// Maps the two repeatable text kinds to the handler state that arms them; null info and
        /// every other id give None.
        /// </summary>
        private static ILbxObjectHandler.State GetTextInsertState(PopupObjectInfo? info)
        {
            return info?.Id switch
            {
                PopupObjectInfo.ObjectId.Horizontal_Text => ILbxObjectHandler.State.SelectedToInsertHorizontalText,
                PopupObjectInfo.ObjectId.Vertical_Text => ILbxObjectHandler.State.SelectedToInsertVerticalText,
                _ => ILbxObjectHandler.State.None
            };
        }

        /// <summary>
        /// Only horizontal and vertical text may use continuous mode; null info returns false.
        /// </summary>
        private static bool CanEnableContinuousTextInsert(PopupObjectInfo? info)
        {
            return info?.Id is PopupObjectInfo.ObjectId.Horizontal_Text or PopupObjectInfo.ObjectId.Vertical_Text;
        }

        /// <summary>
        /// Each supported id maps to its handler shape type; null and other ids insert nothing.
        /// </summary>
        private void InsertShape(PopupObjectInfo? info)
        {
            switch (info?.Id)
            {
                case PopupObjectInfo.ObjectId.Rectangle:
                    InitPtObjUtil.AddNewObj(ObjectType.Shape, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Rectangle,
                        PopupObjectInfo.ObjectId.Fixed_Text, _applicationInfoService);
                    break;
                case PopupObjectInfo.ObjectId.Rounded_Rectangle:
                    InitPtObjUtil.AddNewObj(ObjectType.Shape, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.RoundRectangle,
                        PopupObjectInfo.ObjectId.Fixed_Text, _applicationInfoService);
                    break;
                case PopupObjectInfo.ObjectId.Ellipse:
                    InitPtObjUtil.AddNewObj(ObjectType.Shape, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Ellipse,
                        PopupObjectInfo.ObjectId.Fixed_Text, _applicationInfoService);
                    break;
            }
        }

        /// <summary>
        /// Used by the line button, by entering continuous line mode and by the IsCreatingShape
        /// subscription to start the next line.
        /// </summary>
        private void InsertLine()
        {
            InitPtObjUtil.AddNewObj(ObjectType.Line, _lbxObjectHandler, ILbxObjectHandler.ShapeObjectType.Line,
                PopupObjectInfo.ObjectId.Fixed_Text, _applicationInfoService);
        }

        /// <summary>
        /// Only rectangle, rounded rectangle and ellipse may use continuous shape mode; null info
        /// returns false.
        /// </summary>
        private static bool CanEnableContinuousShapeInsert(PopupObjectInfo? info)
        {
            return info?.Id is PopupObjectInfo.ObjectId.Rectangle
                or PopupObjectInfo.ObjectId.Rounded_Rectangle
                or PopupObjectInfo.ObjectId.Ellipse;
        }
    }
}
