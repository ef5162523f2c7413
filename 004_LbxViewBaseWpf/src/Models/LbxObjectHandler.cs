/*
 * Turns pointer input and editing commands into changes on a label document (`ILbx`), and exposes
 * the editing state, selections and view hints to a WPF view through bindable and reactive
 * properties. `CurrentState`, `CurrentTapeState` and `CurrentCutlineState` hold the interaction
 * mode, and the mouse, rendering and hit-test methods read them. Coordinates arrive in device
 * units and are turned into logical units by converters the view supplies through `SetDpToLpPoint`
 * and `SetLpToDpPoint`. Those converters must be set before the guideline getters,
 * `GetLabelRectangle` or `RenderWithCanvasAttached` run. The constructor hooks the undo manager so
 * selection is reset before an undo or redo and document-backed properties are resynchronised
 * after it; `Dispose` removes those hooks.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using static LbxViewBase.Wpf.Models.LbxViewParameter;

namespace LbxViewBase.Wpf.Models
{
    internal partial class LbxObjectHandler : BindableBase, ILbxObjectHandler
    {
        private const int MoveDistance = 10;
        private const int ShiftMoveDistance = 50;
        private const int DBTextObjectInitWidth = 1700;
        private const int DBTextObjectInitHeight = 240;

        private ILbxObjectHandler.State _currentState;
        private ILbxObjectHandler.TapeState _currentTapeState;
        private ILbxObjectHandler.CutlineState _currentCutlineState;
        private bool _isCreatingShape;
        private int? _verticalGuidelinePosition;
        private int? _horizontalGuidelinePosition;
        private readonly ILbx _lbx;
        private Rectangle _rectResized = Rectangle.Empty;
        private bool _isShowObjectFrame;
        private bool _isShowAttributeIcon = true;
        private readonly IPtCanvas _canvas;
        private readonly IUndoManager _undoManager;
        private readonly IClipboardService _clipboard;
        private readonly IHeavyProcessService _heavyProcess;
        private ILbxObjectHandler.MouseDownOnEditingTextNotify? _mouseDownOnEditingTextNotify;
        private ILbxObjectHandler.MouseMoveOnEditingTextNotify? _mouseMoveOnEditingTextNotify;
        private ILbxObjectHandler.MoveCaretOnEditingTextNotify? _moveCaretOnEditingTextNotify;
        private ILbxObjectHandler.CompleteImeCompositionNotify? _completeImeCompositionNotify;
        private Action? _selectAllOnEditingText;
        /// <summary>
        /// Holds `null!` until `SetDpToLpPoint` is called. `MouseRightDown` checks for null, but
        /// `RenderWithCanvasAttached` calls it without a check.
        /// </summary>
        private Func<Point, Point> _dpToLpConverter = null!;
        /// <summary>
        /// Holds `null!` until `SetLpToDpPoint` is called. The guideline getters and
        /// `GetLabelRectangle` call it without a null check.
        /// </summary>
        private Func<Rectangle, Rectangle> _lpToDpConverter = null!;
        /// <summary>
        /// Falls back to `Select` until another part of the class replaces this delegate.
        /// </summary>
        private Func<TextClickBehavior> _getTextClickBehavior = () => TextClickBehavior.Select;
        private Point? _mouseDownStartPoint;
        private Point? _mouseMovingPoint;
        private bool _isCtrlDown;
        private Point? _previousMousePoint;
        private IPtObj? _replaceDbObj;
        private IPtObj? _resizingObj;
        private Point _creatingShapeStartPoint;
        private IPtObj? _unselectObjIfNotMoved;
        private IPtObj? _rotationCandidateObj;
        private DispatcherTimer? _pendingRotationTimer;
        private IPtObj? _pendingRotationObj;
        /// <summary>
        /// `Nowhere` means no handle is grabbed. `RenderWithCanvasAttached` compares this field
        /// with the table border handles to decide whether to draw a tracker.
        /// </summary>
        private PtObjectHandle _selectingHandle = HandleType.Nowhere;
        private Rectangle _draggingOriginalRect = Rectangle.Empty;
        /// <summary>
        /// Cache of the last label rectangle in device units. `GetLabelRectangle` returns it
        /// unchanged when the document has no cutline rectangles, so it stays `Empty` until one is
        /// computed.
        /// </summary>
        private Rectangle _labelResizeRect = Rectangle.Empty;
        private ITableCell? _mouseDownCell = null;
        private Rectangle _objectMovableLpArea = Rectangle.Empty;
        private Size _objectLpMaxSize = Size.Empty;
        private bool _preventFocusMoving;
        private int _dateType;
        private int _timeType;
        private Rectangle _resizingPosition = Rectangle.Empty;
        private Point _currentMouseCellAdress = Point.Empty;
        private bool _isNumberSeparator;
        private bool _isAlignToGuides;
        private bool _isAutoResize;
        private bool _isSnapToGrid;
        private double _gridIntervalLp;
        private Action<IPtObj>? _onTextCreated;
        private Action<IPtObj>? _onTextWithFreePositionCreated;
        private Action<IPtObj>? _onCellTextCreated;
        private Action<IPtObj>? _onDatabaseTextCreated;
        private Action<IPtObj>? _onShapeCreationStarted;
        /// <summary>
        /// Owns the reactive properties, their subscriptions and the delegates that unhook the
        /// undo-manager and collection handlers. Disposing it in `Dispose` releases all of them in
        /// one step.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();

        /// <summary>
        /// Win32 call that returns the system double-click interval in milliseconds.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetDoubleClickTime();

        public event EventHandler<PrinterChangedEventArgs>? PrinterChanged;
        public event EventHandler<ObjectScrollRequestEventArgs>? ObjectScrollRequested;
        public event EventHandler<ObjectResizeEventArgs>? ObjectResizeStarted;
        public event EventHandler<ObjectResizeEventArgs>? ObjectResizing;
        public event EventHandler<ObjectResizeEventArgs>? ObjectResizeStop;
        public event EventHandler<RectResizeEventArgs>? TapeLengthResizeStarted;
        public event EventHandler<RectResizeEventArgs>? TapeLengthResizing;
        public event EventHandler<RectResizeEventArgs>? TapeLengthResizeStop;
        public event EventHandler<CutlineMoveEventArgs>? CutlineMoveStarted;
        public event EventHandler<CutlineMoveEventArgs>? CutlineMoving;
        public event EventHandler<CutlineMoveEventArgs>? CutlineMoveStop;
        public event EventHandler<CutlineDoubleClickEventArgs>? CutlineDoubleClicked;
        public event EventHandler? ObjectsMoving;
        public event EventHandler? ObjectsMoveStop;
        public event EventHandler? LabelSizeMayChanged;
        public event EventHandler? ObjectsZOrderChanged;
        public event EventHandler? MergedObjectsLayoutRefreshed;
        public event EventHandler<ObjectMouseOverEventArgs>? ObjectMouseOver;
        public event EventHandler<LbxEditErrorType>? ErrorNotification;

        // ReactiveProperty / ReactiveCollections
        public ReactiveProperty<bool> SelectedTextChanged { get; }
        /// <summary>
        /// Kept in sync with `_lbx.IsPortrait` in both directions. It is seeded from the document,
        /// its subscription writes every change back, and `AfterUndoRedo` reloads it from the
        /// document.
        /// </summary>
        public ReactiveProperty<bool> IsLbxPortrait { get; }
        /// <summary>
        /// Created with `DistinctUntilChanged` only, so subscribing does not replay the initial
        /// value. Setting the value it already holds neither writes to the document nor raises
        /// `LabelSizeMayChanged`.
        /// </summary>
        public ReactiveProperty<bool> IsLbxAutoLength { get; }
        public ReactiveProperty<bool> IsRerenderRequired { get; }
        public ReactiveProperty<bool> IsFocusRequired { get; }
        public ReactiveProperty<bool> IsScrollRequired { get; }
        public ReactiveProperty<DataTable> DatabaseData { get; }

        /// <summary>
        /// Cleared together with `SelectedCells` by `BeforeUndoRedo`, so no selection carries over
        /// into the document that the undo or redo restores.
        /// </summary>
        public ObservableCollectionExtended<IPtObj> SelectedObjects { get; } = [];
        public ObservableCollectionExtended<ITableCell> SelectedCells { get; } = [];
        public ObservableCollectionExtended<IPtObj> SelectedObjsInTable { get; } = [];
        /// <summary>
        /// Holds zero-based record indices. `AfterUndoRedo` adds one to the first entry to get the
        /// document's record number, so index 0 becomes record 1. Changes are routed to
        /// `ChangeRecordNo`.
        /// </summary>
        public ObservableCollectionExtended<int> SelectedDatabaseRecordNumbers { get; set; } = [];
        public ObservableCollection<int> CheckedDatabaseRecordNumbers { get; set; } = [];
        public ObservableCollection<int> VisibleDatabaseRecordNumbers { get; set; } = [];
        public ObservableCollectionExtended<string> SheetNames { get; } = [];

        // INotifyPropertyChanged
        public int? VerticalGuidelinePosition
        {
            // Returns null when there is no vertical guideline. Otherwise the logical x goes
            // through the converter as a zero-size rectangle and `TopLeftMargin` is added. For
            // example, if x converts to 120, the result is 120 + `TopLeftMargin`.
            get
            {
                int? position = null;
                if (_verticalGuidelinePosition is { } x)
                {
                    position = _lpToDpConverter(new Rectangle(x, 0, 0, 0)).X;
                    position += TopLeftMargin;
                }
                return position;
            }
        }

        /// <summary>
        /// Mirrors `VerticalGuidelinePosition` on the y axis: the logical y is converted and then
        /// shifted by `TopLeftMargin`.
        /// </summary>
        public int? HorizontalGuidelinePosition
        {
            get
            {
                int? position = null;
                if (_horizontalGuidelinePosition is { } y)
                {
                    position = _lpToDpConverter(new Rectangle(0, y, 0, 0)).Y;
                    position += TopLeftMargin;
                }
                return position;
            }
        }
        /// <summary>
        /// The switch runs after `SetProperty` even when the value did not change, so assigning the
        /// same state again still clears the transient data.
        /// </summary>
        public ILbxObjectHandler.State CurrentState
        {
            get => _currentState;
            set
            {
                SetProperty(ref _currentState, value);
                switch (_currentState)
                {
                    // Leaving every mode ends any shape creation and drops the pending text-insert
                    // rectangle.
                    case ILbxObjectHandler.State.None:
                        IsCreatingShape = false;
                        DraggingAreaToInsertText = null;
                        break;
                    // Entering a text-insert mode forgets the earlier mouse-down point, so the
                    // next drag starts from a fresh anchor.
                    case ILbxObjectHandler.State.SelectedToInsertHorizontalText or ILbxObjectHandler.State.SelectedToInsertVerticalText:
                        _mouseDownStartPoint = null;
                        DraggingAreaToInsertText = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no property-changed notification.
        /// </summary>
        public ILbxObjectHandler.State ContinuousTextInsertState { get; set; }

        public ILbxObjectHandler.TapeState CurrentTapeState
        {
            get => _currentTapeState;
            set => SetProperty(ref _currentTapeState, value);
        }

        public ILbxObjectHandler.CutlineState CurrentCutlineState
        {
            get => _currentCutlineState;
            set => SetProperty(ref _currentCutlineState, value);
        }

        public bool IsCreatingShape
        {
            get => _isCreatingShape;
            set => SetProperty(ref _isCreatingShape, value);
        }

        public (ObjectType ObjectType, ILbxObjectHandler.ShapeObjectType ShapeObjectType) CreatingShape { get; private set; }
        /// <summary>
        /// The getter hides the stored rectangle, returning `Empty`, unless the tape is being
        /// resized. The setter stores the value in every state.
        /// </summary>
        public Rectangle RectResized
        {
            get => CurrentTapeState is ILbxObjectHandler.TapeState.ResizingTapeLength ? _rectResized : Rectangle.Empty;
            set => SetProperty(ref _rectResized, value);
        }

        public bool CanChangeLabelLength { get; set; }
        public ILbx Lbx => _lbx;
        public bool IsShowObjectFrame => _isShowObjectFrame;
        public bool IsShowAttributeIcon => _isShowAttributeIcon;
        public string DefaultFontName { get; set; }
        public Rectangle? DraggingAreaToSelectObjects { get; private set; }
        public Rectangle? DraggingAreaToInsertText { get; private set; }
        /// <summary>
        /// Non-null only when exactly one object is selected and that object converts to a table.
        /// </summary>
        public ITableObj? SelectedTableObj => SelectedObjects.Count == 1 ? SelectedObjects[0].AsTableObj() : null;
        /// <summary>
        /// Covers rubber-band selection, moving, resizing and the drag modes used while editing
        /// text.
        /// </summary>
        public bool IsObjectMoving
            => CurrentState is ILbxObjectHandler.State.DraggingToSelectObjects or ILbxObjectHandler.State.MovingObjects or ILbxObjectHandler.State.ResizingObjects or ILbxObjectHandler.State.DraggingOnEditingText or ILbxObjectHandler.State.DraggingEditingTextToMove or ILbxObjectHandler.State.DraggingEditingTextToResize;

        public bool IsTextEditingState =>
            CurrentState is ILbxObjectHandler.State.EditingText or ILbxObjectHandler.State.DraggingOnEditingText 
                or ILbxObjectHandler.State.DraggingEditingTextToMove or ILbxObjectHandler.State.DraggingEditingTextToResize;
        #region コンストラクタ、Dispose
        /// <summary>
        /// Wiring order: the undo hooks are attached first, then the reactive properties are
        /// created and subscribed, then the record-selection handler is attached. The sheet-name
        /// list is filled from the document once at the end.
        /// </summary>
        public LbxObjectHandler(ILbx lbx, IPtCanvas canvas, IUndoManager undoManager, IClipboardService clipboard, IHeavyProcessService heavyProcess)
        {
            _lbx = lbx;
            _canvas = canvas;
            _undoManager = undoManager;
            _clipboard = clipboard;
            _heavyProcess = heavyProcess;
            
            _undoManager.BeforeUndo += BeforeUndoRedo;
            _undoManager.BeforeRedo += BeforeUndoRedo;
            _undoManager.AfterUndo += AfterUndoRedo;
            _undoManager.AfterRedo += AfterUndoRedo;
            // Detaches the four undo handlers when `_disposables` is disposed, so the undo manager
            // stops calling into a disposed handler.
            _disposables.Add(Disposable.Create(() =>
            {
                _undoManager.BeforeUndo -= BeforeUndoRedo;
                _undoManager.BeforeRedo -= BeforeUndoRedo;
                _undoManager.AfterUndo -= AfterUndoRedo;
                _undoManager.AfterRedo -= AfterUndoRedo;
            }));
            
            //ReactivePropertyの作成、結合、Subscribe
            SelectedTextChanged = new ReactiveProperty<bool>(false, ReactivePropertyMode.None).AddTo(_disposables);
            IsLbxPortrait = new ReactiveProperty<bool>(_lbx.IsPortrait, ReactivePropertyMode.Default).AddTo(_disposables);
            // A `Default` mode property replays its current value on subscribe, so this
            // immediately writes the document's own portrait value back once.
            IsLbxPortrait.Subscribe(x => _lbx.IsPortrait = x).AddTo(_disposables);
            IsLbxAutoLength = new ReactiveProperty<bool>(_lbx.IsAutoLength, ReactivePropertyMode.DistinctUntilChanged).AddTo(_disposables);
            IsLbxAutoLength.Subscribe(x =>
            {
                _lbx.IsAutoLength = x;
                // Raised on every distinct change because turning auto length on or off can change
                // the label's size.
                LabelSizeMayChanged?.Invoke(this, EventArgs.Empty);
            }).AddTo(_disposables);
            IsRerenderRequired = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
            IsFocusRequired = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
            IsScrollRequired = new ReactiveProperty<bool>(false, ReactivePropertyMode.Default).AddTo(_disposables);
            DatabaseData = new ReactiveProperty<DataTable>(new DataTable(), ReactivePropertyMode.Default).AddTo(_disposables);
            
            SelectedDatabaseRecordNumbers.CollectionChanged += ChangeRecordNo;
            _disposables.Add(Disposable.Create(() => SelectedDatabaseRecordNumbers.CollectionChanged -= ChangeRecordNo));
            
            SheetNames.AddRange(_lbx.GetLayoutSheetNameList());
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
        #endregion

        public void SetMouseDownOnEditingTextNotify(ILbxObjectHandler.MouseDownOnEditingTextNotify notify) =>
            _mouseDownOnEditingTextNotify = notify;

        public void SetMouseMoveOnEditingTextNotify(ILbxObjectHandler.MouseMoveOnEditingTextNotify notify) =>
            _mouseMoveOnEditingTextNotify = notify;

        public void SetMoveCaretOnEditingTextNotify(ILbxObjectHandler.MoveCaretOnEditingTextNotify notify) =>
            _moveCaretOnEditingTextNotify = notify;

        public void SetCompleteImeCompositionNotify(ILbxObjectHandler.CompleteImeCompositionNotify notify) =>
            _completeImeCompositionNotify = notify;

        public void SetSelectAllOnEditingText(Action action) => _selectAllOnEditingText = action;
        public void SetDpToLpPoint(Func<Point, Point> converter) => _dpToLpConverter = converter;
        public void SetLpToDpPoint(Func<Rectangle, Rectangle> converter) => _lpToDpConverter = converter;

        #region イベント
        protected virtual void OnPrinterChanged(PrinterChangedEventArgs e) => PrinterChanged?.Invoke(this, e);
        protected virtual void OnObjectResizeStarted(ObjectResizeEventArgs e)
        {
            // Records a potential undo point before listeners react, so the resize that follows
            // has a point to return to.
            _undoManager.CreatePotentialUndoPoint();
            ObjectResizeStarted?.Invoke(this, e);
        }
        protected virtual void OnObjectResizing(ObjectResizeEventArgs e) => ObjectResizing?.Invoke(this, e);
        protected virtual void OnObjectResizeStop(ObjectResizeEventArgs e) => ObjectResizeStop?.Invoke(this, e);
        protected virtual void OnTapeLengthResizeStarted(RectResizeEventArgs e) => TapeLengthResizeStarted?.Invoke(this, e);
        protected virtual void OnTapeLengthResizing(RectResizeEventArgs e) => TapeLengthResizing?.Invoke(this, e);
        protected virtual void OnTapeLengthResizeStop(RectResizeEventArgs e) => TapeLengthResizeStop?.Invoke(this, e);
        protected virtual void OnCutlineMoveStarted(CutlineMoveEventArgs e) => CutlineMoveStarted?.Invoke(this, e);
        protected virtual void OnCutlineMoving(CutlineMoveEventArgs e) => CutlineMoving?.Invoke(this, e);
        protected virtual void OnCutlineMoveStop(CutlineMoveEventArgs e) => CutlineMoveStop?.Invoke(this, e);
        protected virtual void OnCutlineDoubleClicked(CutlineDoubleClickEventArgs e) => CutlineDoubleClicked?.Invoke(this, e);
        protected virtual void OnErrorNotification(LbxEditErrorType errorType) => ErrorNotification?.Invoke(this, errorType);
        #endregion

        #region UndoRedo
        /// <summary>
        /// Resets the mode to `None`, which also clears shape creation and the text-insert area,
        /// and empties both selections before the document is rolled back.
        /// </summary>
        private void BeforeUndoRedo(object? sender, EventArgs e)
        {
            CurrentState = ILbxObjectHandler.State.None;
            SelectedObjects.Clear();
            SelectedCells.Clear();
        }

        /// <summary>
        /// Pushes the restored document values back into the reactive properties. For auto length,
        /// the write-back and `LabelSizeMayChanged` happen only if the value actually differs.
        /// </summary>
        private void AfterUndoRedo(object? sender, EventArgs e)
        {
            IsLbxPortrait.Value = _lbx.IsPortrait;
            IsLbxAutoLength.Value = _lbx.IsAutoLength;
            if (SelectedDatabaseRecordNumbers?.Count > 0)
            {
                // Reapplies the first selected record as a one-based number so the shown data
                // follows the selection after the rollback.
                _lbx.DatabaseRecordNo = SelectedDatabaseRecordNumbers[0] + 1;
            }
            else if (HasMergedObjs())
            {
                // With no record selected, merged-object data is cleared without registering an
                // undo point, so this cleanup does not become an undo step itself.
                _undoManager.IgnoringRegisterUndoPointAction(ClearMergeObjectsData);
            }
            SheetsChanged();
        }
        #endregion

        /// <summary>
        /// A right click on an unselected object selects only that object, and a right click on an
        /// already selected object leaves the selection as it is. The Shift and Ctrl flags are not
        /// used here.
        /// </summary>
        public void MouseRightDown(Point point, bool isShiftDown, bool isCtrlDown)
        {
            // Ignores the click until the view has supplied the device-to-logical converter.
            if (_dpToLpConverter == null)
            {
                return;
            }
            var lpPoint = _dpToLpConverter(point);
            var ptObject = _lbx.ObjectAt(lpPoint);
            // A right click on empty space leaves the selection unchanged.
            if (ptObject == null)
            {
                return;
            }
            if (SelectedObjects.Any(x => x.Equals(ptObject)))
            {
                return;
            }
            CurrentState = ILbxObjectHandler.State.SelectedObjects;
            SelectedObjects.ClearAndAdd(ptObject);
        }

        /// <summary>
        /// Both limits are stored in logical units for later move and resize checks.
        /// </summary>
        public void SetObjectPositionRestrictions(Rectangle lpArea, Size lpMaxSize)
        {
            _objectMovableLpArea = lpArea;
            _objectLpMaxSize = lpMaxSize;
        }

        PtObjectHandle HitTest(IPtObj obj, Point lpPoint)
        {
            // Pairs the object's hit-test result with the object itself, using the document's
            // handle size as the grab tolerance.
            return new PtObjectHandle(obj.HitTest(lpPoint, _canvas, _lbx.HandleSize), obj);
        }
        
        public void UpdateGuidelinePosition(int? x, int? y)
        {
            _verticalGuidelinePosition = x;
            _horizontalGuidelinePosition = y;
            // Raises change notifications so bound views reread both converted positions.
            RaiseGuidelineChanged();
        }
        
        public void RaiseGuidelineChanged()
        {
            RaisePropertyChanged(nameof(VerticalGuidelinePosition));
            RaisePropertyChanged(nameof(HorizontalGuidelinePosition));
        }

        public void CanvasAttachedRenderHandler(object? sender, CanvasRenderEventArgs e)
        {
            RenderWithCanvasAttached();
        }
        
        /// <summary>
        /// Draws only the tracker for a table border being dragged. Nothing is drawn unless a table
        /// is being resized by a vertical or horizontal border handle and the mouse has moved. `r`
        /// is a throwaway rectangle for the `ref` parameter.
        /// </summary>
        internal void RenderWithCanvasAttached()
        {
            if (_resizingObj != null)
            {
                //テーブルの境界線だけ再描画する
                if (_resizingObj is ITableObj)
                {
                    if(_selectingHandle == HandleType.TableBorderV || _selectingHandle == HandleType.TableBorderH)
                    {
                        if (_mouseMovingPoint != null)
                        {
                            var currentLpPoint = _dpToLpConverter(_mouseMovingPoint.Value);
                            Rectangle r = new Rectangle();
                            _resizingObj.DrawTrackerHandle(_canvas, _selectingHandle, currentLpPoint, SelectMode.Move, ref r, _isCtrlDown);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In portrait layout only the bottom edge is a resize handle; otherwise only the right
        /// edge is. Either edge allows a 5-pixel tolerance after `point` is shifted by
        /// `TopLeftMargin`. Example: with `rect.Right` at 300 and a shifted `point.X` of 296, the
        /// gap is 4, so `Right` is returned.
        /// </summary>
        public PtObjectHandle GetHandleForPoint(Rectangle rect, Point point)
        {
            if (IsLbxPortrait.Value) // 縦印刷
            {
                return Math.Abs(point.Y + TopLeftMargin - rect.Bottom) <= 5 ? HandleType.Bottom : HandleType.Nowhere;
            }

            return Math.Abs(point.X + TopLeftMargin - rect.Right) <= 5 ? HandleType.Right : HandleType.Nowhere;
        }

        /// <summary>
        /// Spans all cutline rectangles: the origin comes from the first and the size from the far
        /// corner of the last. For example, first (0,0) and last (400,0,200,100) give width 600 and
        /// height 100 in logical units. After conversion, X and Y are pinned to `TopLeftMargin`.
        /// </summary>
        Rectangle GetLabelRectangle()
        {
            var rectList = _lbx.GetCutlineRects(false);
            // With no cutlines the cached rectangle from an earlier call, or `Empty`, is returned.
            if (rectList.Any())
            {
                Rectangle tmpRect = rectList.Last();
                _labelResizeRect = new Rectangle
                {
                    X = rectList[0].X,
                    Y = rectList[0].Y,
                    Width = tmpRect.X + tmpRect.Width,
                    Height = tmpRect.Y + tmpRect.Height
                };
                _labelResizeRect = _lpToDpConverter(_labelResizeRect);
                _labelResizeRect.X = TopLeftMargin;
                _labelResizeRect.Y = TopLeftMargin;
            }

            return _labelResizeRect;
        }

        // テープ横幅（長さ）の自動変更を無効にして、カットラインの位置変更に対応する
        public void ChangeLabelLength(Rectangle labelRect)
        {
            // Applies only while the tape length is being dragged; in any other tape state the
            // call does nothing.
            if (CurrentTapeState != ILbxObjectHandler.TapeState.ResizingTapeLength) return;
            // A zero-size rectangle means no resize was measured, so the length is left as it is.
            if (labelRect is { Width:0, Height: 0 })
            {
                return;
            }
            // Turns auto length off first so the manual length is not recalculated afterwards. If
            // auto length was on, this also raises `LabelSizeMayChanged`. An undo point is then
            // registered before the length changes.
            IsLbxAutoLength.Value = false;
            _undoManager.RegisterUndoPoint();
            // The label length runs along the height when portrait and along the width otherwise.
            var labelLength = IsLbxPortrait.Value ? labelRect.Height : labelRect.Width;
            ChangeLength(labelLength);
        }

        /// <summary>
        /// True only while a text is being edited and the click lands on what is being edited.
        /// </summary>
        bool IsClickOnEditingTarget(IPtObj? ptObject, Point lpPoint)
        {
            if (CurrentState != ILbxObjectHandler.State.EditingText || ptObject == null)
            {
                return false;
            }

            // In cell editing, a match requires the clicked object to be the selected table and
            // the clicked cell to have the same address as the first selected cell.
            if (SelectedCells.Count > 0)
            {
                if (SelectedTableObj is { } table && table.Equals(ptObject))
                {
                    // `GetCellAt` may return null; the null-conditional access then makes the
                    // comparison false.
                    return table.GetCellAt(lpPoint, CellSide.Select)?.Address == SelectedCells[0].Address;
                }
                return false;
            }
            // Outside cell editing, a click on any selected object counts as a click on the
            // editing target.
            return SelectedObjects.Any(x => x.Equals(ptObject));
        }
    }
}
