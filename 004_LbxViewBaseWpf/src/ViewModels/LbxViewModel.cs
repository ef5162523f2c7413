/*
 * Connects WPF input on the label canvas to an object handler, a renderer, an edit-text handler
 * and an operation delegate, all supplied as Prism navigation parameters. The constructor builds
 * the commands and the ruler and grid properties with their defaults. OnNavigatedTo then wires
 * every subscription, so it must run before any input method, command or drop handler, because all
 * of these read the fields it assigns. Pointer positions become canvas coordinates by subtracting
 * TopLeftMargin, and rectangles from the handler are shifted back by the same margin before they
 * are drawn on the overlay. Every subscription and event unhook goes into one CompositeDisposable,
 * which Destroy releases.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Interface;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using static LbxViewBase.Wpf.Models.LbxViewParameter;
using LbxViewBase.Wpf.Views;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace LbxViewBase.Wpf.ViewModels
{
    public class LbxViewModel : BindableBase, INavigationAware, IDestructible
    {
        /// <summary>
        /// Ruler thickness in device-independent pixels. RulerWidth uses it while rulers are shown
        /// and uses 0 while they are hidden.
        /// </summary>
        private const int DipRulerWidth = 24;

        /// <summary>
        /// Collects reactive properties, subscriptions and event-unhook actions from both the
        /// constructor and OnNavigatedTo, so a single Dispose in Destroy detaches them all.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// ImeEditor and CaretElement are handed to the edit-text handler in OnNavigatedTo, so the
        /// view has to assign them before navigation. ImeEditor also takes focus when the handler
        /// asks for it during text editing.
        /// </summary>
        public ImeEditor ImeEditor;
        public CaretElement CaretElement;

        /// <summary>
        /// Overlay for drop previews and merge-field highlights. Every drawing path clears it
        /// first, so only the current set of rectangles is shown.
        /// </summary>
        private readonly InsertCanvas _insertCanvas = new InsertCanvas();
        /// <summary>
        /// Source for both ruler label lengths. LabelSizeMayChanged recomputes it, and it follows
        /// the selection once OnNavigatedTo subscribes it to the handler.
        /// </summary>
        private readonly LbxLabelSizeProperty _labelSizeProperty;
        private ILbxObjectHandler _lbxObjectHandler;
        private IEditTextObjectHandler _editTextObjectHandler;
        private IOperationDelegate _operationDelegate;
        private readonly IKeyboardService _keyboardService;
        public LbxViewControl LbxViewControl { get; }
        private ILbxViewRenderer _lbxViewRenderer;
        /// <summary>
        /// Set to true by handled keys and on entry into text editing. Nothing in this class resets
        /// it.
        /// </summary>
        public bool Editing;
        public event EventHandler<ObjectScrollRequestEventArgs> ObjectScrollRequested;
        public event EventHandler ObjectsRectChanged;
        public event EventHandler CaretPositionChanged;
        public DelegateCommand<DragEventArgs> DropCommand { get; }
        public DelegateCommand<DragEventArgs> DragOverCommand { get; }
        public DelegateCommand<DragEventArgs> DragLeaveCommand { get; }

        #region KeyCommands
        public DelegateCommand KeyGesture_SelectAll { get; }
        public DelegateCommand KeyGesture_Group { get; }
        public DelegateCommand KeyGesture_Ungroup { get; }
        public DelegateCommand KeyGesture_Undo { get; }
        public DelegateCommand KeyGesture_Redo { get; }
        public DelegateCommand KeyGesture_Cut { get; }
        public DelegateCommand KeyGesture_Copy { get; }
        public DelegateCommand KeyGesture_Paste { get; }
        #endregion

        public ReactiveCommand<MouseEventArgs> CanvasMouseDoubleClickCommand { get; }
        public ReactiveCommand<MouseEventArgs> CanvasLostMouseCaptureCommand { get; }

        // Properties for binding

        public ReactiveProperty<double> HorizontalRulerLength { get; }
        public ReactiveProperty<double> HorizontalRulerStartPosition { get; }
        public ReactiveProperty<double> HorizontalRulerLabelLength { get; }
        public ReactiveProperty<double> HorizontalRulerScale { get; }

        public ReactiveProperty<double> VerticalRulerLength { get; }
        public ReactiveProperty<double> VerticalRulerStartPosition { get; }
        public ReactiveProperty<double> VerticalRulerLabelLength { get; }
        public ReactiveProperty<double> VerticalRulerScale { get; }
        public ReactiveProperty<bool> RulerIsMm { get; }
        public ReadOnlyReactiveProperty<int?> HorizontalGuidelinePosition { get; private set; }
        public ReadOnlyReactiveProperty<int?> VerticalGuidelinePosition { get; private set; }
        public ReactiveProperty<GridLength> RulerWidth { get; }
        public ReactiveProperty<bool> IsRulerVisible { get; }
        public ReactiveProperty<bool> IsGridVisible { get; }
        public ReactiveProperty<double> GridIntervalMm { get; }

        /// <summary>
        /// True in any of the five drag, move or resize states. IsMovingObject and IsResizingObject
        /// below each test a subset of these states.
        /// </summary>
        public bool IsDragging =>
            _lbxObjectHandler.CurrentState is
                ILbxObjectHandler.State.DraggingToSelectObjects or
                ILbxObjectHandler.State.DraggingEditingTextToMove or
                ILbxObjectHandler.State.DraggingEditingTextToResize or
                ILbxObjectHandler.State.MovingObjects or
                ILbxObjectHandler.State.ResizingObjects;

        public bool IsMovingObject =>
            _lbxObjectHandler.CurrentState is
                ILbxObjectHandler.State.DraggingEditingTextToMove or
                ILbxObjectHandler.State.MovingObjects;

        public bool IsResizingObject =>
            _lbxObjectHandler.CurrentState is
                ILbxObjectHandler.State.DraggingEditingTextToResize or
                ILbxObjectHandler.State.ResizingObjects;

        /// <summary>
        /// The command lambdas read _lbxObjectHandler only when they execute, so they can be built
        /// before navigation. They must not run before OnNavigatedTo assigns the handler.
        /// </summary>
        public LbxViewModel(IKeyboardService keyboardService, IEventAggregator eventAggregator)
        {
            _keyboardService = keyboardService;
            LbxViewControl = new LbxViewControl();

            DropCommand = new DelegateCommand<DragEventArgs>(OnDrop);
            DragOverCommand = new DelegateCommand<DragEventArgs>(OnDragOver);
            // Leaving the canvas removes any column-drop preview that OnDragOver drew.
            DragLeaveCommand = new DelegateCommand<DragEventArgs>(_ => _insertCanvas.Clear());

            KeyGesture_SelectAll = new DelegateCommand(() => _lbxObjectHandler.SelectAllObjects());
            // The CanExecute predicates read the handler's flags at query time. This class never
            // calls RaiseCanExecuteChanged on them.
            KeyGesture_Group = new DelegateCommand(
                () => _lbxObjectHandler.GroupSelectedObjects(),
                () => _lbxObjectHandler.IsGroupEnabled);
            KeyGesture_Ungroup = new DelegateCommand(
                () => _lbxObjectHandler.UngroupSelectedObjects(),
                () => _lbxObjectHandler.IsUngroupEnabled);
            KeyGesture_Cut = new DelegateCommand(
                () => _lbxObjectHandler.CutSelectedObjects(),
                () => _lbxObjectHandler.CanCutDelete);
            KeyGesture_Copy = new DelegateCommand(
                () => _lbxObjectHandler.CopySelectedObjects());
            KeyGesture_Paste = new DelegateCommand(
                () => _lbxObjectHandler.PasteSelectedObjects());

            // A lost mouse capture goes through MouseUp, so a drag that loses capture ends the
            // same way as a button release.
            CanvasMouseDoubleClickCommand = new ReactiveCommand<MouseEventArgs>().WithSubscribe(MouseDoubleClick).AddTo(_disposables);
            CanvasLostMouseCaptureCommand = new ReactiveCommand<MouseEventArgs>().WithSubscribe(MouseUp).AddTo(_disposables);

            _labelSizeProperty = new LbxLabelSizeProperty();
            HorizontalRulerLength = new ReactiveProperty<double>(1000).AddTo(_disposables);
            // Both rulers start at TopLeftMargin so that their zero lines up with the origin that
            // GetPointOnCanvas subtracts.
            HorizontalRulerStartPosition = new ReactiveProperty<double>(TopLeftMargin).AddTo(_disposables);
            // Passing true pushes the current label length at once, so the ruler has a value
            // before any change is raised.
            HorizontalRulerLabelLength = _labelSizeProperty.ObserveProperty(x => x.LabelLength, true).ToReactiveProperty().AddTo(_disposables);
            HorizontalRulerScale = new ReactiveProperty<double>(1).AddTo(_disposables);
            VerticalRulerLength = new ReactiveProperty<double>(1000).AddTo(_disposables);
            VerticalRulerStartPosition = new ReactiveProperty<double>(TopLeftMargin).AddTo(_disposables);
            VerticalRulerLabelLength = _labelSizeProperty.ObserveProperty(x => x.LabelWidth, true).ToReactiveProperty().AddTo(_disposables);
            VerticalRulerScale = new ReactiveProperty<double>(1).AddTo(_disposables);
            // Millimetres by default. The preferences in OnNavigatedTo and later unit events
            // override this value.
            RulerIsMm = new ReactiveProperty<bool>(true).AddTo(_disposables);
            RulerWidth = new ReactiveProperty<GridLength>(new GridLength(DipRulerWidth)).AddTo(_disposables);
            IsRulerVisible = new ReactiveProperty<bool>(true).AddTo(_disposables);
            IsGridVisible = new ReactiveProperty<bool>(false).AddTo(_disposables);
            // Stays 0 until the operation delegate pushes an interval in OnNavigatedTo.
            GridIntervalMm = new ReactiveProperty<double>().AddTo(_disposables);

            eventAggregator.GetEvent<PubSubEvent<LbxViewUnit>>().Subscribe((LbxViewUnit unit) =>
            {
                // Unit events from the aggregator keep updating RulerIsMm after navigation. Any
                // unit other than Mm makes the value false.
                RulerIsMm.Value = unit == LbxViewUnit.Mm;
            }).AddTo(_disposables);
        }

        public void KeyDown(KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey, and
            // IME-processed keys carry theirs in ImeProcessedKey. For example, Alt+G resolves to
            // Key.G.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }

            // Falls back to the global Keyboard.Modifiers when the event carries no keyboard
            // device.
            bool isControlDown = (e.KeyboardDevice?.Modifiers ?? Keyboard.Modifiers).HasFlag(ModifierKeys.Control);
            bool isShiftDown = (e.KeyboardDevice?.Modifiers ?? Keyboard.Modifiers).HasFlag(ModifierKeys.Shift);

            if (key == Key.Back || key == Key.Delete)
            {
                // Backspace deletes toward the text before the caret (-1) and Delete deletes after
                // it (+1). When the edit-text handler deletes nothing, the key goes on to the
                // object handler below.
                int directionCurToPre = key == Key.Back ? -1 : 1;
                if (_editTextObjectHandler.DeleteText(directionCurToPre))
                {
                    Editing = true;
                    e.Handled = true;
                    return;
                }
            }

            // When the handler does not ignore the key, the event is marked handled, which stops
            // WPF from routing it further.
            _lbxObjectHandler.KeyDown(key, isShiftDown, isControlDown, out bool isIgnored);
            if (!isIgnored)
            {
                Editing = true;
                e.Handled = true;
            }
        }

        public void OnTextInput(string s)
        {
            _editTextObjectHandler.AddText(s);
        }

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Each parameter is read with "as", so a missing or mistyped entry yields null and the
            // first member access on it throws. All six entries must be present.
            _lbxObjectHandler = navigationContext.Parameters["LbxObjectHandler"] as ILbxObjectHandler;
            var undoManager = navigationContext.Parameters["UndoManager"] as IUndoManager;
            // Only true values raise ObjectsRectChanged. The Rerender subscription further down
            // handles the same flag and resets it to false.
            _lbxObjectHandler.IsRerenderRequired.Where(x => x).Subscribe((x) =>
            {
                ObjectsRectChanged?.Invoke(this, EventArgs.Empty);
            }).AddTo(_disposables);
            _lbxObjectHandler.IsFocusRequired.Subscribe(b =>
            {
                // Focus moves to the IME editor only while the handler is in EditingText. Requests
                // in any other state are ignored.
                if (b && _lbxObjectHandler.CurrentState == ILbxObjectHandler.State.EditingText)
                {
                    ImeEditor.Focus();
                }
            }).AddTo(_disposables);
            _lbxObjectHandler.ErrorNotification += OnErrorNotification;
            // A plain .NET event has no disposable of its own, so the removal is wrapped in one
            // and Destroy detaches it.
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() => _lbxObjectHandler.ErrorNotification -= OnErrorNotification));
            _operationDelegate = navigationContext.Parameters["OperationDelegate"] as IOperationDelegate;
            ILbxViewPreferences lbxViewPreferences = navigationContext.Parameters["LbxViewPreferences"] as ILbxViewPreferences;
            // This is only the starting unit. Later changes come through the aggregator
            // subscription set up in the constructor.
            RulerIsMm.Value = lbxViewPreferences.Unit == LbxViewUnit.Mm;
            _lbxViewRenderer = navigationContext.Parameters["LbxViewRenderer"] as ILbxViewRenderer;
            // DistinctUntilChanged skips repeated scales. Each new scale updates both rulers, asks
            // the handler to raise its guideline change, and redraws the merge-field highlights
            // from freshly fetched rectangles.
            _lbxViewRenderer.ObserveProperty(x => x.RenderScale, true).DistinctUntilChanged().Subscribe((scale) =>
            {
                HorizontalRulerScale.Value = scale;
                VerticalRulerScale.Value = scale;
                _lbxObjectHandler.RaiseGuidelineChanged();
                RefreshMergeFieldHighlight();
            }).AddTo(_disposables);
            // The edit-text handler gets its IME, caret and undo manager here, before KeyDown or
            // OnTextInput can use it.
            _editTextObjectHandler = _lbxViewRenderer.GetEditTextObjectHandler();
            _editTextObjectHandler.SetIme(ImeEditor);
            _editTextObjectHandler.SetCaretElement(CaretElement);
            _editTextObjectHandler.SetUndoManager(undoManager);
            LbxViewControl.SetLbxViewRenderer(_lbxViewRenderer);
            _lbxObjectHandler.IsRerenderRequired.Subscribe((x) => Rerender(x)).AddTo(_disposables);
            // A true request raises CaretPositionChanged and then resets the flag to false, so the
            // next request arrives as a fresh change.
            _lbxObjectHandler.IsScrollRequired.Subscribe(x =>
            {
                if (x)
                {
                    CaretPositionChanged?.Invoke(this, EventArgs.Empty);
                    _lbxObjectHandler.IsScrollRequired.Value = false;
                }
            }).AddTo(_disposables);
            // These handlers are attached here and all removed by the single disposable added just
            // below.
            _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChanged;
            _lbxObjectHandler.SelectedCells.CollectionChanged += SelectCellChanged;
            _lbxObjectHandler.ObjectsMoveStop += ObjectsMoved;
            _lbxObjectHandler.ObjectScrollRequested += RequestObjectScroll;
            _lbxObjectHandler.LabelSizeMayChanged += LabelSizeMayChanged;
            _lbxObjectHandler.MergedObjectsLayoutRefreshed += MergedObjectsLayoutRefreshed;
            _disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
            {
                _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChanged;
                _lbxObjectHandler.SelectedCells.CollectionChanged -= SelectCellChanged;
                _lbxObjectHandler.ObjectsMoveStop -= ObjectsMoved;
                _lbxObjectHandler.ObjectScrollRequested -= RequestObjectScroll;
                _lbxObjectHandler.LabelSizeMayChanged -= LabelSizeMayChanged;
                _lbxObjectHandler.MergedObjectsLayoutRefreshed -= MergedObjectsLayoutRefreshed;
            }));
            // Passing true emits the current state at once. State.None is the initial value.
            var stateProperty = _lbxObjectHandler.ObserveProperty(x => x.CurrentState, true).ToReactiveProperty(ILbxObjectHandler.State.None).AddTo(_disposables);
            // Detect entering editing state.
            stateProperty
                .Where(x => x == ILbxObjectHandler.State.EditingText)
                .ToReactiveProperty(ILbxObjectHandler.State.None, ReactivePropertyMode.None)
                .Subscribe((_) =>
                {
                    // Because ReactivePropertyMode.None is used, the initial None value is not
                    // raised on subscribe and repeated values are not suppressed. This body
                    // therefore runs on every EditingText emission: it starts editing and requests
                    // a redraw.
                    Editing = true;
                    _editTextObjectHandler.StartEdit();
                    _lbxObjectHandler.IsRerenderRequired.Value = true;
                }).AddTo(_disposables);
            // Detect leaving editing state.
            stateProperty.Zip(stateProperty.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
                .Where(t => t.OldValue == ILbxObjectHandler.State.EditingText)
                .Subscribe(t =>
                {
                    // Not all operations are done on the editing text, such as dragging a text.
                    if (t.NewValue != ILbxObjectHandler.State.DraggingOnEditingText)
                    {
                        // Zipping the state stream with itself skipped by one pairs each state
                        // with the next. For example, (EditingText, MovingObjects) ends the edit,
                        // while (EditingText, DraggingOnEditingText) keeps it open.
                        _editTextObjectHandler.EndEdit();
                    }
                }).AddTo(_disposables);
            _operationDelegate.IsRulerVisible.Subscribe(x =>
            {
                // Hiding the rulers collapses their column to 0, and a redraw is requested so the
                // canvas refills the freed space.
                RulerWidth.Value = new GridLength(x ? DipRulerWidth : 0.0);
                IsRulerVisible.Value = x;
                _lbxObjectHandler.IsRerenderRequired.Value = true;
            }).AddTo(_disposables);
            _operationDelegate.IsGridVisible.Subscribe(x =>
            {
                IsGridVisible.Value = x;
            }).AddTo(_disposables);
            _operationDelegate.GridIntervalMm.Subscribe(x =>
            {
                // The interval and snap subscriptions each pass their own new value together with
                // the other's current value. For example, interval 5 with snapping on gives
                // SetGridOption(true, 5).
                GridIntervalMm.Value = x;
                _lbxObjectHandler.SetGridOption(_operationDelegate.IsSnapToGridEnabled.Value, x);
            }).AddTo(_disposables);
            _operationDelegate.IsSnapToGridEnabled.Subscribe(x =>
            {
                _lbxObjectHandler.SetGridOption(x, _operationDelegate.GridIntervalMm.Value);
            }).AddTo(_disposables);
            // Each change of the highlighted field clears the overlay and redraws it for the new
            // field.
            _operationDelegate.HighlightMergeField.Subscribe(ShowMergeFieldHighlight).AddTo(_disposables);
            _labelSizeProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);

            // The guideline properties are created here rather than in the constructor. The
            // explicit RaisePropertyChanged calls below make existing bindings pick up the new
            // instances.
            HorizontalGuidelinePosition = _lbxObjectHandler.ObserveProperty(x => x.HorizontalGuidelinePosition, true)
                .ToReadOnlyReactiveProperty().AddTo(_disposables);
            VerticalGuidelinePosition = _lbxObjectHandler.ObserveProperty(x => x.VerticalGuidelinePosition, true)
                .ToReadOnlyReactiveProperty().AddTo(_disposables);
            RaisePropertyChanged(nameof(HorizontalGuidelinePosition));
            RaisePropertyChanged(nameof(VerticalGuidelinePosition));
        }

        private void SelectCellChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change in the selected cells only needs a repaint of the control.
            LbxViewControl.InvalidateVisual();
        }

        private void SelectedObjectChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LbxViewControl.InvalidateVisual();
        }

        private void ObjectsMoved(object sender, EventArgs e)
        {
            // A finished move is reported through the same ObjectsRectChanged event as a rerender
            // request.
            ObjectsRectChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RequestObjectScroll(object sender, ObjectScrollRequestEventArgs e)
        {
            ObjectScrollRequested?.Invoke(this, e);
        }

        private void LabelSizeMayChanged(object sender, EventArgs e)
        {
            // Recomputing the label size updates both ruler label lengths before the redraw.
            _labelSizeProperty.UpdateProperties();
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        /// <summary>
        /// The view passes the scrollable extent, and the rulers take it as their length.
        /// </summary>
        public void ScrollableAreaChanged(double width, double height)
        {
            HorizontalRulerLength.Value = width;
            VerticalRulerLength.Value = height;
        }

        private void OnDrop(DragEventArgs e)
        {
            // Three payloads are checked in turn: files, a grid column header, then a non-empty
            // list of favorite-object bytes. For the drop a.lbx, b.png and c.jpg, where c.jpg
            // fails IsActualImageFile, the result is Show(a.lbx), AddNewImageObjects([b.png]) and
            // ShowOpenErrorDialog(c.jpg).
            if (e.Data.GetData(DataFormats.FileDrop) is string[] filePaths)
            {
                foreach (string path in filePaths.Where(FileKindUtil.IsSupportedLbxExtension))
                {
                    _operationDelegate.Show(path);
                }
                var imagePaths = filePaths.Where(p => FileKindUtil.IsSupportedImageFile(p)).ToList();
                var accessiblePaths = imagePaths.Where(p => FileKindUtil.IsActualImageFile(p)).ToList();
                if (accessiblePaths.Count > 0)
                {
                    // All accessible images are added in one call. Each image that is not
                    // accessible gets its own error dialog.
                    _lbxObjectHandler.AddNewImageObjects(accessiblePaths);
                }
                foreach (string path in imagePaths.Except(accessiblePaths))
                {
                    _operationDelegate.ShowOpenErrorDialog(path);
                }
            }
            else if (e.Data.GetData(typeof(DataGridColumnHeader)) is DataGridColumnHeader column)
            {
                _insertCanvas.Clear();
                // The preview is cleared first. The header's text becomes the field name, dropped
                // at the canvas point.
                _lbxObjectHandler.DropDatabaseField(column.Content.ToString(), GetPointOnCanvas(e));
            }
            else if (e.Data.GetData("AlvaRixEditor.FavoriteObjects") is List<byte[]> favDataList && favDataList.Count > 0)
            {
                // The favorite-object byte arrays are imported at the drop point in canvas
                // coordinates.
                _lbxObjectHandler.ImportObjectsAtCanvasPosition(GetPointOnCanvas(e), favDataList);
            }
        }

        private void OnDragOver(DragEventArgs e)
        {
            _insertCanvas.Clear();

            Rectangle mergeablePtBound = _lbxObjectHandler.MergeablePtObjectPosition(GetPointOnCanvas(e));
            // A preview appears only when a column header is dragged over a mergeable object. Any
            // other drag leaves the overlay empty.
            if (mergeablePtBound != Rectangle.Empty
                && e.Data.GetData(typeof(DataGridColumnHeader)) != null)
            {
                // The handler's rectangle is in canvas coordinates, so it is shifted back by the
                // margin and grown by 3 horizontally and 2 vertically. For example, with a margin
                // of M, (10,20,50,30) becomes (7+M,18+M,56,34).
                mergeablePtBound.Offset(TopLeftMargin, TopLeftMargin);
                mergeablePtBound.Inflate(3, 2);
                _insertCanvas.ShowDatabaseColumnDrop(LbxViewControl, LbxViewControl, mergeablePtBound);
            }
        }

        private void ShowMergeFieldHighlight(string field)
        {
            _insertCanvas.Clear();
            // The clear happens before this return, so a null or empty field removes every
            // highlight.
            if (string.IsNullOrEmpty(field))
            {
                return;
            }

            List<Rectangle> boundsList = _lbxObjectHandler.GetMergedObjRects(field).ToList();
            if (boundsList.Count == 0)
            {
                return;
            }

            foreach (Rectangle mergedBound in boundsList)
            {
                Rectangle mergeablePtBound = mergedBound;
                // Each merged rectangle is copied and shifted by the margin from canvas
                // coordinates to control coordinates before it is drawn.
                mergeablePtBound.Offset(TopLeftMargin, TopLeftMargin);
                _insertCanvas.ShowDatabaseColumnMouseOver(LbxViewControl, LbxViewControl, mergeablePtBound);
            }
        }

        private void RefreshMergeFieldHighlight()
        {
            // Reads the delegate's current field, so a rescale or a layout refresh redraws the
            // same highlight at its new position.
            ShowMergeFieldHighlight(_operationDelegate.HighlightMergeField.Value);
        }

        private void MergedObjectsLayoutRefreshed(object sender, EventArgs e)
        {
            RefreshMergeFieldHighlight();
        }

        private Point GetPointOnCanvas(MouseEventArgs e)
        {
            // Converts to control coordinates and then subtracts the margin, which is the inverse
            // of the offset applied to overlay rectangles. DragEventArgs does not derive from
            // MouseEventArgs, so each has its own overload.
            Point pos = e.GetPosition(LbxViewControl).ToDPoint();
            pos.Offset(-TopLeftMargin, -TopLeftMargin);
            return pos;
        }

        private Point GetPointOnCanvas(DragEventArgs e)
        {
            Point pos = e.GetPosition(LbxViewControl).ToDPoint();
            pos.Offset(-TopLeftMargin, -TopLeftMargin);
            return pos;
        }

        public MouseCursorType SuitableMouseCursor(MouseEventArgs e)
        {
            return _lbxObjectHandler.SuitableCursorType(GetPointOnCanvas(e));
        }

        public void MouseRightDown(MouseButtonEventArgs e)
        {
            // The delegate receives the right-click point in canvas coordinates before the handler
            // processes the press.
            _operationDelegate.MouseRightPosition.Value = GetPointOnCanvas(e);
            _lbxObjectHandler.MouseRightDown(GetPointOnCanvas(e), _keyboardService.IsShiftPressed, _keyboardService.IsCtrlPressed);
        }

        public void MouseDown(MouseButtonEventArgs e)
        {
            _lbxObjectHandler.MouseDown(GetPointOnCanvas(e), _keyboardService.IsShiftPressed, _keyboardService.IsCtrlPressed);
        }

        public void MouseUp(MouseEventArgs e)
        {
            // When dragging, restore the original size according to the size specification.
            Rectangle rect = _lbxViewRenderer.DpToLpRectangle(_lbxObjectHandler.RectResized);
            // The resized rectangle is converted by the renderer and applied as the label length
            // before the handler's MouseUp ends the drag state.
            _lbxObjectHandler.ChangeLabelLength(rect);
            _lbxObjectHandler.MouseUp(GetPointOnCanvas(e), _keyboardService.IsShiftPressed, _keyboardService.IsCtrlPressed);
        }

        public void MouseMove(MouseEventArgs e)
        {
            _lbxObjectHandler.MouseMove(GetPointOnCanvas(e), _keyboardService.IsShiftPressed, _keyboardService.IsCtrlPressed);
            // A repaint after every move keeps drag and resize feedback in step with the pointer.
            LbxViewControl.InvalidateVisual();
        }

        public void MouseLeave(MouseEventArgs e)
        {
            _lbxObjectHandler.MouseLeave();
        }

        private void MouseDoubleClick(MouseEventArgs e)
        {
            _lbxObjectHandler.MouseDoubleClick(GetPointOnCanvas(e));
            LbxViewControl.InvalidateVisual();
        }

        public void MouseWheelWithCtrl(MouseWheelEventArgs e)
        {
            // Ctrl+wheel is only forwarded. The delegate's subscribers decide what it does.
            _operationDelegate.MouseWheelEventWithCtrl.Value = e;
        }

        private void Rerender(bool isRerenderRequired)
        {
            if (isRerenderRequired)
            {
                LbxViewControl.InvalidateVisual();
                // Resetting to false means the next true is a real change. The subscription at the
                // top of OnNavigatedTo filters this false out.
                _lbxObjectHandler.IsRerenderRequired.Value = false;
            }
        }

        public void Destroy()
        {
            // Disposes every subscription and event hook collected in both the constructor and
            // OnNavigatedTo.
            _disposables.Dispose();
        }

        private void OnErrorNotification(object sender, LbxEditErrorType errorType)
        {
            // Handler errors are only forwarded. The delegate decides how to show them.
            _operationDelegate.ShowEditErrorRequested.Value = errorType;
        }
    }
}
