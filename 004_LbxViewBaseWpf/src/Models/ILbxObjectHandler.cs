/*
 * Declares the editing contract for a label canvas. The view feeds pointer and key input through
 * MouseDown, MouseMove, MouseUp and KeyDown, passing the modifier flags with each call. The
 * handler tracks its mode in CurrentState, with separate tape and cutline states alongside it.
 * Selection is exposed as observable collections. Reactive flags tell the view when to rerender,
 * focus or scroll. Coordinate conversion and text-editor hooks come from the view through the
 * Set... methods rather than belonging to the handler. Drag-style operations are reported as
 * started, ongoing and stop event triplets.
 */
using LibLbx;
using Prism.Events;
using Reactive.Bindings;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Data;
using System.Windows.Input;
using System.IO;

namespace LbxViewBase.Wpf.Models;

public interface ILbxObjectHandler : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Main editing mode, held in CurrentState. Tape length and cutline gestures have their own
    /// enums and properties, so one of them can be active while this mode is set.
    /// </summary>
    enum State
    {
        None,
        SelectingObjects,
        SelectingHandleOnObject,
        SelectedObjects,
        DraggingToSelectObjects,
        SelectingTableCells,
        MovingObjects,
        ResizingObjects,
        EditingText,
        DraggingOnEditingText,
        DraggingEditingTextToMove,
        DraggingEditingTextToResize,
        SelectedToInsertHorizontalText,
        SelectedToInsertVerticalText,
        // States of the app's sheet renaming, print flow and database import; the handler does not enter them itself.
        Rename,
        SheetSetting,
        HasBeenPrinted,
        IsEditing,
        ImportingDatabase,
    }

    enum TapeState
    {
        None,
        SelectingTapeLength,
        ResizingTapeLength,
    }

    enum CutlineState
    {
        None,
        SelectingCutline,
        MovingCutline,
    }

    /// <summary>
    /// Numbering starts at 1, so default(ShapeObjectType), which is zero, matches no named shape.
    /// </summary>
    enum ShapeObjectType
    {
        Polygon = 1,
        PolyLine,
        Line,
        Rectangle,
        RoundRectangle,
        Ellipse,
    }

    State CurrentState { get; set; }
    State ContinuousTextInsertState { get; set; }
    TapeState CurrentTapeState { get; set; }
    CutlineState CurrentCutlineState { get; set; }
    bool IsTextEditingState { get; }

    bool IsCreatingShape { get; }
    (ObjectType ObjectType, ShapeObjectType ShapeObjectType) CreatingShape { get; }
    Rectangle RectResized { get; set; }

    ReactiveProperty<bool> SelectedTextChanged { get; }
    ObservableCollectionExtended<IPtObj> SelectedObjects { get; }
    ObservableCollectionExtended<ITableCell> SelectedCells { get; }
    ObservableCollectionExtended<IPtObj> SelectedObjsInTable { get; }
    /// <summary>
    /// Unlike the selection collections, these three have setters, so the collection instance
    /// itself can be replaced. A subscriber to CollectionChanged on the old instance hears nothing
    /// from the new one.
    /// </summary>
    ObservableCollectionExtended<int> SelectedDatabaseRecordNumbers { set; get; }
    ObservableCollection<int> CheckedDatabaseRecordNumbers { set; get; }
    ObservableCollection<int> VisibleDatabaseRecordNumbers { set; get; }

    /// <summary>
    /// Nullable: null means there is no drag area, and a value is the current rectangle.
    /// </summary>
    Rectangle? DraggingAreaToSelectObjects { get; }
    Rectangle? DraggingAreaToInsertText { get; }

    ITableObj SelectedTableObj { get; }
    ILbx Lbx { get; }
    bool IsShowObjectFrame { get; }
    bool IsShowAttributeIcon { get; }

    ReactiveProperty<bool> IsLbxPortrait { get; }
    ReactiveProperty<bool> IsLbxAutoLength { get; }
    /// <summary>
    /// Request flags for the view. As ReactiveProperty values they notify subscribers when their
    /// value changes.
    /// </summary>
    ReactiveProperty<bool> IsRerenderRequired { get; }
    ReactiveProperty<bool> IsFocusRequired { get; }
    ReactiveProperty<bool> IsScrollRequired { get; }
    ReactiveProperty<DataTable> DatabaseData { get; }

    /// <summary>
    /// Null means no guideline on that axis. UpdateGuidelinePosition takes both axes at once, so
    /// each call sets or clears both.
    /// </summary>
    int? HorizontalGuidelinePosition { get; }
    int? VerticalGuidelinePosition { get; }
    void UpdateGuidelinePosition(int? x, int? y);
    void RaiseGuidelineChanged();

    /// <summary>
    /// Overloads: one places the object with an isCell flag, and the other places it in a given
    /// rectangle, with adjust to allow changes to it.
    /// </summary>
    IPtObj AddNewObject(ObjectType objType, bool isCell = false);
    IPtObj AddNewObject(ObjectType objType, Rectangle rect, bool adjust = true);
    void RequestScrollToObject(IPtObj ptObject);
    IPtObj AddNewImageObject(string filePath, bool isCell = false);
    IEnumerable<IPtObj> AddNewImageObjects(IEnumerable<string> filePaths);
    /// <summary>
    /// Unlike the path-list overload, this one builds and returns a single object from the stream.
    /// </summary>
    IPtObj AddNewImageObjects(MemoryStream memoryStream);
    /// <summary>
    /// Objects arrive as serialized byte arrays. This method appends them, while the next one
    /// places them at a canvas point.
    /// </summary>
    void InsertFavoritesAtEnd(IEnumerable<byte[]> objectDataList);
    void ImportObjectsAtCanvasPosition(Point dpCanvasPosition, IEnumerable<byte[]> objectDataList);
    /// <summary>
    /// Returns nothing. The caller reaches the new shape only through onShapeCreationStarted.
    /// CancelCreatingShape abandons the pending creation.
    /// </summary>
    void AddNewShapeObject(ObjectType objType, ShapeObjectType shapeObjectType, Action<IPtObj> onShapeCreationStarted);
    void CancelCreatingShape();
    void RemoveObject(IPtObj obj);
    void RemoveSelectedObjects();
    void RemoveEmptyTextObj(ITextObj textObj);

    void DropDatabaseField(string fieldName, Point point);
    void ChangeDatabaseFileNameWithoutCheck(string filePath, string fileName);
    void SetDatabaseData(DataTable source, string filePath, string tableName, bool useFirstRowAsHeader, bool databaseDataChanged = true);
    void SetJoinedFields(IEnumerable<string> joinedFields);
    void RenameJoinedField(string oldFieldName, string newFieldName);

    event EventHandler<PrinterChangedEventArgs>? PrinterChanged;
    void SetOption(int dataType, int timeType, bool isNumberSeparator, bool isShowObjectFrame, bool isShowAttributeIcon, bool isAlignToGuides, bool isAutoResize, bool isAlignToGuidesByAlignment);
    void SetGridOption(bool isSnapToGrid, double gridIntervalMm);
    void ClearDbInfo();
    event EventHandler<ObjectScrollRequestEventArgs>? ObjectScrollRequested;
    event EventHandler<ObjectResizeEventArgs>? ObjectResizeStarted;
    event EventHandler<ObjectResizeEventArgs>? ObjectResizing;
    event EventHandler<ObjectResizeEventArgs>? ObjectResizeStop;
    event EventHandler<RectResizeEventArgs>? TapeLengthResizeStarted;
    event EventHandler<RectResizeEventArgs>? TapeLengthResizing;
    event EventHandler<RectResizeEventArgs>? TapeLengthResizeStop;
    event EventHandler<CutlineMoveEventArgs>? CutlineMoveStarted;
    event EventHandler<CutlineMoveEventArgs>? CutlineMoving;
    event EventHandler<CutlineMoveEventArgs>? CutlineMoveStop;
    event EventHandler<CutlineDoubleClickEventArgs>? CutlineDoubleClicked;
    event EventHandler? ObjectsMoving;
    event EventHandler? ObjectsMoveStop;
    event EventHandler? LabelSizeMayChanged;
    event EventHandler? ObjectsZOrderChanged;
    event EventHandler? MergedObjectsLayoutRefreshed;
    event EventHandler<ObjectMouseOverEventArgs>? ObjectMouseOver;

    event EventHandler<LbxEditErrorType>? ErrorNotification;

    /// <summary>
    /// Its signature matches EventHandler&lt;CanvasRenderEventArgs&gt;, so it can be subscribed
    /// directly to ILbxViewRenderer.CanvasAttachedRender.
    /// </summary>
    void CanvasAttachedRenderHandler(object sender, CanvasRenderEventArgs e);

    void SelectAllObjects();
    void GroupSelectedObjects();
    void UngroupSelectedObjects();
    IPtObj CreateLinkTextObject();
    IPtObj CreateLinkBarcodeObject();
    void LinkSelectedObjects();
    void UnlinkSelectedObjects();
    bool IsGroupEnabled { get; }
    bool IsUngroupEnabled { get; }
    bool IsCreateLinkEnabled { get; }
    bool IsLinkEnabled { get; }
    bool IsUnlinkEnabled { get; }

    void CutSelectedObjects();
    void CopySelectedObjects();
    void PasteSelectedObjects();
    bool CanCutDelete { get; }
    bool CanCopy { get; }
    bool CanPaste { get; }

    bool CanChangeLabelLength { get; set; }
    void ChangeLabelLength(Rectangle labelRect);

    void UpdateObjsInTableCollection();
    void UpdateSelectedObjsInTableCollection();
    /// <summary>
    /// Returns an IDisposable, so the caller holds a scope and must dispose it when done.
    /// </summary>
    IDisposable CreateTextObjectsInSelectedEmptyCells();

    void UpdateMergeObjectsData();
    void ClearMergeObjectsData();
    void UpdateDateTimesData();
    /// <summary>
    /// Query with CanMoveSelectedObjectsZOrder before calling MoveSelectedObjectsZOrder with the
    /// same MoveZOrderType.
    /// </summary>
    bool CanMoveSelectedObjectsZOrder(MoveZOrderType type);
    void MoveSelectedObjectsZOrder(MoveZOrderType type);

    void RotateSelectedObjects(bool isTurnedLeft);
    void SetModified(bool preventFocusMoving = false);
    Rectangle MergeablePtObjectPosition(Point point);
    void ChangePrinter(string name, uint pid);
    void ChangeMedia(int mediaId);
    bool ChangeLength(int length_lbxunit);
    bool ChangeMargin(int length_lbxunit);
    bool SetKumimoji(ITextObj text);
    List<IPtObj> GetMergeableObjs();
    bool HasMergedObjs();
    IEnumerable<Rectangle> GetMergedObjRects(string mergeField);
    void MergeField(Dictionary<IPtObj, string> mergeObj, bool registerUndoPoint = true);
    /// <summary>
    /// Same signature as IUndoManager.MergeRegisterUndoPointAction.
    /// </summary>
    bool MergeRegisterUndoPointAction(Action action);
    List<Rectangle> GetSelectedCellRectangles();
    IList<IPtObj> GetSelectedPtObjs();

    //位置、サイズに制限を設定する
    void SetObjectPositionRestrictions(Rectangle lpArea, Size lpMaxSize);

    /// <summary>
    /// Modifier state is passed in with each call rather than read here.
    /// </summary>
    void MouseDown(Point point, bool isShiftDown, bool isCtrlDown);
    void MouseRightDown(Point point, bool isShiftDown, bool isCtrlDown);
    void MouseUp(Point point, bool isShiftDown, bool isCtrlDown);
    void MouseMove(Point point, bool isShiftDown, bool isCtrlDown);

    void MouseLeave();
    void MouseDoubleClick(Point point);
    /// <summary>
    /// isIgnored is an out parameter, so every implementation must assign it before returning.
    /// </summary>
    void KeyDown(Key key, bool isShiftDown, bool isCtrlDown, out bool isIgnored);

    void UpdateCellObjsSize();

    void CirculateSelectingObject(bool inverse);
    void FocusView();

    bool IsExternalInputFocused { get; set; }

    MouseCursorType SuitableCursorType(Point dpPoint);

    /// <summary>
    /// Nested delegates let the view supply its text editor's reactions to clicks, drags, caret
    /// keys and IME completion. Each delegate has a matching setter.
    /// </summary>
    delegate void MouseDownOnEditingTextNotify(Point point);
    void SetMouseDownOnEditingTextNotify(MouseDownOnEditingTextNotify notify);

    delegate void MouseMoveOnEditingTextNotify(Point point);
    void SetMouseMoveOnEditingTextNotify(MouseMoveOnEditingTextNotify notify);

    delegate void MoveCaretOnEditingTextNotify(InputKey key, bool shift, bool ctrl);
    void SetMoveCaretOnEditingTextNotify(MoveCaretOnEditingTextNotify notify);

    /// <summary>
    /// Returns bool, unlike the other notify delegates.
    /// </summary>
    delegate bool CompleteImeCompositionNotify();
    void SetCompleteImeCompositionNotify(CompleteImeCompositionNotify notify);

    void SetSelectAllOnEditingText(Action action);

    /// <summary>
    /// The two converters are asymmetric: DpToLp maps a Point, while LpToDp maps a Rectangle.
    /// </summary>
    void SetDpToLpPoint(Func<Point, Point> converter);
    void SetLpToDpPoint(Func<Rectangle, Rectangle> converter);

    /// <summary>
    /// The sheet index and the sheet name are both settable, which gives two ways to select the
    /// current layout sheet.
    /// </summary>
    ObservableCollectionExtended<string> SheetNames { get; }
    int CurrentLayoutSheetIndex { get; set; }
    string CurrentLayoutSheetName { get; set; }
    void AddSheet();
    void DuplicateSheet();
    void DeleteSheet();
    void MoveSheetTo(int index);
    void SheetsChanged();

    void SetTextClickBehavior(Func<TextClickBehavior> getTextClickBehavior);
    void SetDefaultFontName(string defaultFontName);

    /// <summary>
    /// The cutline overloads split by argument: Point versions work at a canvas location, and int
    /// versions at an lp position. RemoveFreeCutline(Point) returns nothing, while
    /// RemoveFreeCutline(int) returns bool.
    /// </summary>
    bool AddFreeCutline(Point point);
    void RemoveFreeCutline(Point point);
    void RemoveRegularCutline();
    bool HasFreeCutline(Point point);
    bool HasRegularCutline(Point point);
    bool HasCutline(Point point);
    bool RemoveFreeCutline(int pos);
    bool AddFreeCutline(int lpPos);

    /// <summary>
    /// Each getter has an isReal overload that chooses which set of positions comes back.
    /// </summary>
    int[] GetCutlines();
    int[] GetCutlines(bool isReal);
    int[] GetFreeCutlines();
    int[] GetFreeCutlines(bool isReal);
    void SetRegularCutline(int lpInterval);
    int GetRegularCutlineInterval();
    (int min, int max) GetCutlineMinMax();
    void ClearCutlines();

    /// <summary>
    /// Callbacks for newly created text objects. Plain, free-position, cell and database texts each
    /// get their own action.
    /// </summary>
    void SetActionOnTextCreated(Action<IPtObj> onTextCreated, Action<IPtObj> onTextWithFreePositionCreated);
    void SetActionOnCellTextCreated(Action<IPtObj> onCellTextCreated);
    void SetActionOnDatabaseTextCreated(Action<IPtObj> onDatabaseTextCreated);
}
