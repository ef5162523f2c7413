/*
 * Hosts a scrollable drawing surface and hands its input and layout to the LbxViewModel held in
 * DataContext. Mouse, key, wheel, text and drag events on the Canvas and XMainScrollViewer go to
 * the view model. The view model's scroll, size and caret events come back here to scroll the
 * viewer and resize the Canvas. LbxViewControl, taken from the view model and placed on the
 * Canvas, paints the renderer's output in tiles of at most 4095 pixels. Only tiles meeting the
 * visible rectangle are drawn, and the scroll handler keeps that rectangle current while the ruler
 * viewers follow the main offsets.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.ViewModels;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static LbxViewBase.Wpf.Models.LbxViewParameter;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using Rectangle = System.Drawing.Rectangle;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// LbxView.xaml の相互作用ロジック
/// </summary>
public partial class LbxView : UserControl
{
    #region Field

    /// <summary>
    /// Created in the constructor and shared with the view model; the keyboard focus handlers drive
    /// them directly.
    /// </summary>
    private readonly ImeEditor _ImeTextBox;
    private readonly CaretElement _CaretElement;

    /// <summary>
    /// Custom cursors are loaded once in the constructor; ChangeMouseCursor uses them for the Move,
    /// Vertical, Horizontal and IBeam4Vertical cursor types.
    /// </summary>
    private readonly Cursor _moveCursor;
    private readonly Cursor _verticalCursor;
    private readonly Cursor _horizontalCursor;
    private readonly Cursor _iBeam4VerticalCursor;

    #endregion

    #region Constructor

    /// <summary>
    /// Everything after the DataContext check needs the LbxViewModel as DataContext; the XAML's
    /// AutoWireViewModel sets it during InitializeComponent.
    /// </summary>
    public LbxView()
    {
        InitializeComponent();
        // Registered with handledEventsToo, so UserControl_PreviewKeyDown still sees Tab after
        // another element has marked the key event handled.
        AddHandler(PreviewKeyDownEvent, new KeyEventHandler(UserControl_PreviewKeyDown), true);
        // Text input is hooked on the scroll viewer, which Canvas_PreviewMouseDown focuses, so
        // typed and composed text arrives here.
        TextCompositionManager.AddPreviewTextInputHandler(XMainScrollViewer, OnPreviewTextInput);

        // ViewModelに View依存のメソッドをわたす
        if (DataContext is not LbxViewModel vm) return;

        vm.ObjectScrollRequested += ScrollToObject;
        vm.ObjectsRectChanged += ObjectsRectChanged;
        vm.CaretPositionChanged += CaretPositionChanged;
        // The editor and caret are built here and handed to the view model; this view places the
        // caret on Canvas and makes Canvas the editor's parent visual.
        _ImeTextBox = new ImeEditor(XMainScrollViewer);
        vm.ImeEditor = _ImeTextBox;
        _CaretElement = new CaretElement(XMainScrollViewer);
        Canvas.Children.Add(_CaretElement);
        vm.CaretElement = _CaretElement;
        vm.ImeEditor.ParentVisual = Canvas;

        GotKeyboardFocus += Window_GetKeyboardFocus;
        LostKeyboardFocus += Window_LostKeyboardFocus;

        _moveCursor = new Cursor(Application.GetResourceStream(new Uri("/Resources/Images/move.cur", UriKind.Relative)).Stream);
        _verticalCursor = new Cursor(Application.GetResourceStream(new Uri("/Resources/Images/vertical.cur", UriKind.Relative)).Stream);
        _horizontalCursor = new Cursor(Application.GetResourceStream(new Uri("/Resources/Images/horizontal.cur", UriKind.Relative)).Stream);
        _iBeam4VerticalCursor = new Cursor(Application.GetResourceStream(new Uri("/Resources/Images/IBeamV.cur", UriKind.Relative)).Stream);
    }

    private void Window_GetKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _ImeTextBox.Window_GetKeyboardFocus(sender, e);
    }

    private void Window_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _ImeTextBox.Window_LostKeyboardFocus(sender, e);
        // Losing focus also stops the caret's blink animation, while gaining focus only notifies
        // the editor.
        _CaretElement.SetBlinkAnimation(false, false);
    }

    /// <summary>
    /// UserControl の Unloaded イベントハンドラ。
    /// リソースのクリーンアップ処理を行います。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // リソースのクリーンアップ処理を行う
        HorizontalRulerView.Dispose();
        VerticalRulerView.Dispose();
        RulerUnitView.Dispose();
        // The view model subscriptions are removed only if DataContext is still a LbxViewModel at
        // unload time.
        if (DataContext is not LbxViewModel vm) return;

        vm.ObjectScrollRequested -= ScrollToObject;
        vm.ObjectsRectChanged -= ObjectsRectChanged;
        vm.CaretPositionChanged -= CaretPositionChanged;
    }

    #endregion

    #region Views Event

    /// <summary>
    /// A change in the objects' bounds changes ProperSize, so the Canvas is resized to keep the
    /// scroll extent in step.
    /// </summary>
    private void ObjectsRectChanged(object sender, EventArgs e)
    {
        UpdateControlSize();
    }

    #endregion


    /// <summary>
    /// 対象オブジェクトが表示される位置にスクロールする。
    /// 対象オブジェクトは引数 e で指定する。
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ScrollToObject(object sender, ObjectScrollRequestEventArgs e)
    {
        var targetRect = e.Rect;
        // The requested rectangle is shifted by TopLeftMargin on both axes before it is tested
        // against the viewport.
        targetRect.Offset(TopLeftMargin, TopLeftMargin);
        // TopLeft mode brings the inflated top-left corner to the viewport origin, and any other
        // mode scrolls only as far as needed.
        switch (e.ScrollMode)
        {
            case ObjectScrollMode.TopLeft:
                ScrollToRectFromTopLeft(targetRect, ScrollMargin);
                break;
            default:
                ScrollToRect(targetRect, ScrollMargin);
                break;
        }
    }

    private void CaretPositionChanged(object sender, EventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        // Only caret moves that follow typed text scroll the viewer, because OnPreviewTextInput
        // sets Editing. The flag is cleared first, so each input scrolls at most once.
        if (vm.Editing)
        {
            vm.Editing = false;
            ScrollToRect(_ImeTextBox.CaretRect, ScrollMargin);
        }
    }

    /// <summary>
    /// Inflates the rectangle by margin on every side. On each axis, if any part lies outside, its
    /// left or top edge goes to the viewport origin. Example: margin 10 and rect X 500, width 100
    /// give 490 to 610; with offset 0 and viewport width 400, 610 exceeds 400, so the offset
    /// becomes 490.
    /// </summary>
    private void ScrollToRectFromTopLeft(Rectangle rect, int margin)
    {
        rect.Inflate(margin, margin);
        if (rect.Left < XMainScrollViewer.HorizontalOffset || rect.Right > XMainScrollViewer.HorizontalOffset + XMainScrollViewer.ViewportWidth)
            XMainScrollViewer.ScrollToHorizontalOffset(rect.Left);

        if (rect.Top < XMainScrollViewer.VerticalOffset || rect.Bottom > XMainScrollViewer.VerticalOffset + XMainScrollViewer.ViewportHeight)
            XMainScrollViewer.ScrollToVerticalOffset(rect.Top);
    }

    /// <summary>
    /// Scrolls by the least amount on each axis. A right or bottom overflow wins, so a rectangle
    /// larger than the viewport ends up aligned on its far edge. Example: inflated 490 to 610,
    /// offset 0, viewport 400 gives offset 610 - 400 = 210.
    /// </summary>
    private void ScrollToRect(Rectangle rect, int margin)
    {
        rect.Inflate(margin, margin);
        if (rect.Right > XMainScrollViewer.HorizontalOffset + XMainScrollViewer.ViewportWidth)
            XMainScrollViewer.ScrollToHorizontalOffset(rect.Right - XMainScrollViewer.ViewportWidth);
        else if (rect.Left < XMainScrollViewer.HorizontalOffset)
            XMainScrollViewer.ScrollToHorizontalOffset(rect.Left);

        if (rect.Bottom > XMainScrollViewer.VerticalOffset + XMainScrollViewer.ViewportHeight)
            XMainScrollViewer.ScrollToVerticalOffset(rect.Bottom - XMainScrollViewer.ViewportHeight);
        else if (rect.Top < XMainScrollViewer.VerticalOffset)
            XMainScrollViewer.ScrollToVerticalOffset(rect.Top);
    }

    /// <summary>
    /// Requires DataContext to be a LbxViewModel; otherwise the cast yields null and the access
    /// throws NullReferenceException.
    /// </summary>
    private LbxViewControl LbxViewControl => (DataContext as LbxViewModel).LbxViewControl;

    /// <summary>
    /// Puts the view model's LbxViewControl on the Canvas, so it scrolls with the Canvas inside
    /// XMainScrollViewer.
    /// </summary>
    private void Canvas_Initialized(object sender, EventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        var lbxViewControl = vm.LbxViewControl;
        Canvas.Children.Add(lbxViewControl);
    }

    #region マウスホイール操作

    /// <summary>
    /// Ctrl + マウスホイールによるズーム処理
    /// </summary>
    private void XMainScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // A zero bit test means Ctrl is up, and the wheel is left to the ScrollViewer for ordinary
        // scrolling.
        if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
            return;

        if (DataContext is not LbxViewModel vm) return;

        vm.MouseWheelWithCtrl(e);
        // Marking the event handled keeps the ScrollViewer from also scrolling while the view
        // model zooms.
        e.Handled = true;
    }

    #endregion

    #region キー操作

    /// <summary>
    /// XMainScrollViewer上でのキー操作を処理
    /// </summary>
    private void XMainScrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        vm.KeyDown(e);
    }

    /// <summary>
    /// グローバルキー操作処理（Tabキーのみ）
    /// </summary>
    private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only Tab passes this control-level handler; with the handledEventsToo registration the
        // view model sees Tab even if focus navigation has already handled it.
        if (e.Key != Key.Tab) return;
        if (DataContext is not LbxViewModel vm) return;

        vm.KeyDown(e);
    }

    #endregion


    #region スクロール制御

    /// <summary>
    /// スクロールイベントハンドラ
    /// 定規と描画領域の同期とUI更新を行う
    /// </summary>
    private void XMainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // スクロール同期
        XHorizontalRulerScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
        XVerticalRulerScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);

        // 可視領域を更新して再描画（パフォーマンス最適化）
        LbxViewControl.VisibleRect = new Rectangle(
            (int)e.HorizontalOffset, (int)e.VerticalOffset,
            (int)e.ViewportWidth, (int)e.ViewportHeight);
        // VisibleRect limits OnRender to the tiles that meet the viewport, so it is refreshed
        // before the redraw is requested.
        LbxViewControl.InvalidateVisual();

        if (DataContext is not LbxViewModel vm) return;

        // スクロールに追随して マウスオーバーしているオブジェクトを更新する
        if (!vm.IsDragging && Canvas.IsMouseOver)
        {
            // A synthetic PreviewMouseMove with timestamp 0 is raised on the Canvas, so hover
            // state follows content scrolling under a still pointer. It is skipped while dragging.
            var lmouseEventArgs = new MouseEventArgs(Mouse.PrimaryDevice, 0)
            {
                RoutedEvent = Mouse.PreviewMouseMoveEvent
            };
            Canvas.RaiseEvent(lmouseEventArgs);
        }

    }

    private void XMainScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Sizing LbxViewControl to the viewport makes its RenderSize at least the visible area,
        // even when ProperSize is smaller.
        LbxViewControl.Width = XMainScrollViewer.ActualWidth;
        LbxViewControl.Height = XMainScrollViewer.ActualHeight;
        UpdateControlSize();
    }

    /// <summary>
    /// LbxViewControl 及び Canvas のサイズを調整する。
    /// </summary>
    private void UpdateControlSize()
    {
        // ProperSize starts at the origin and covers the objects plus bottom-right margin and the
        // printable area. The Canvas takes that size, so the ScrollViewer's extent matches it.
        var rect = LbxViewControl.ProperSize;

        Canvas.Width = rect.Width;
        Canvas.Height = rect.Height;

        // Reissuing the current offsets asks the ScrollViewer to apply them again against the new
        // extent.
        XMainScrollViewer.ScrollToHorizontalOffset(XMainScrollViewer.HorizontalOffset);
        XMainScrollViewer.ScrollToVerticalOffset(XMainScrollViewer.VerticalOffset);

        if (DataContext is not LbxViewModel vm) return;

        // The reported area adds the ruler width to both axes. Example: a render size of 800 x 600
        // with ruler width 20 gives 820 x 620.
        var rulerWidth = vm.RulerWidth.Value.Value;
        var renderSize = LbxViewControl.RenderSize;
        vm.ScrollableAreaChanged(renderSize.Width + rulerWidth, renderSize.Height + rulerWidth);
    }

    #endregion

    #region マウス操作

    /// <summary>
    /// IME テキスト入力イベントハンドラ
    /// </summary>
    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        vm.OnTextInput(e.Text);
        // Editing is set after the text is handed over; CaretPositionChanged consumes it to bring
        // the caret into view.
        vm.Editing = true;
    }

    /// <summary>
    /// マウス押下イベントハンドラ
    /// </summary>
    private void Canvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        // Focusing the scroll viewer sends later key and text input to the handlers attached to
        // it.
        XMainScrollViewer.Focus();

        // Each branch checks both the changed button and its state, so only a press of that button
        // is forwarded. Other buttons go to neither method.
        if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed)
        {
            vm.MouseDown(e);
        }
        else if (e.ChangedButton == MouseButton.Right && e.RightButton == MouseButtonState.Pressed)
        {
            vm.MouseRightDown(e);
        }

        // Capture is taken for any button, so moves outside the viewport still arrive for the
        // out-of-range and auto-scroll logic below. Canvas_PreviewMouseUp releases it, except on a
        // right-button release.
        Canvas.CaptureMouse();
    }

    /// <summary>
    /// マウス移動イベントハンドラ（リサイズ最適化対応）
    /// </summary>
    private void Canvas_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        // The position is relative to the scroll viewer, so 0 to ViewportWidth and 0 to
        // ViewportHeight is the visible range.
        var pos = e.GetPosition(XMainScrollViewer);

        // ドラッグ中は自動スクロール
        var resizingOutOfRange = false;
        // Outside the viewport, moving an object is refused: the cursor shows No and the move
        // never reaches the view model. A resize goes on, but without auto-scroll.
        if (pos.X < 0 || pos.X > XMainScrollViewer.ViewportWidth || pos.Y < 0 || pos.Y > XMainScrollViewer.ViewportHeight)
        {
            // ビューポート外では禁止カーソルを表示する
            if (vm.IsMovingObject)
            {
                Canvas.Cursor = Cursors.No;
                return;
            }

            if (vm.IsResizingObject)
                resizingOutOfRange = true;
        }

        var mouseCursorType = vm.SuitableMouseCursor(e);
        ChangeMouseCursor(mouseCursorType);
        vm.MouseMove(e);

        if (vm.IsDragging && !resizingOutOfRange)
        {
            // Within 24 pixels of an edge, each move event scrolls one line toward that edge.
            // Example: with ViewportWidth 800, X 790 exceeds 776, so LineRight runs.
            if (pos.X < 24)
                XMainScrollViewer.LineLeft();
            else if (pos.X > XMainScrollViewer.ViewportWidth - 24)
                XMainScrollViewer.LineRight();

            if (pos.Y < 24)
                XMainScrollViewer.LineUp();
            else if (pos.Y > XMainScrollViewer.ViewportHeight - 24)
                XMainScrollViewer.LineDown();
        }
    }

    /// <summary>
    /// キャンバス表示領域外にマウス移動した時にマウスカーソルを標準のカーソル形状に戻す。
    /// </summary>
    private void Canvas_MouseLeave(object sender, MouseEventArgs e)
    {
        // The arrow cursor is restored before the DataContext check, so it returns even without a
        // view model.
        ChangeMouseCursor(MouseCursorType.Default);
        if (DataContext is not LbxViewModel vm) return;

        vm.MouseLeave(e);
    }

    
    /// <summary>
    /// Types with no case here leave Canvas.Cursor unchanged.
    /// </summary>
    private void ChangeMouseCursor(MouseCursorType type)
    {
        switch (type)
        {
            case MouseCursorType.Default: Canvas.Cursor = Cursors.Arrow; break;
            case MouseCursorType.SizeAll: Canvas.Cursor = Cursors.SizeAll; break;
            case MouseCursorType.SizeNS: Canvas.Cursor = Cursors.SizeNS; break;
            case MouseCursorType.SizeWE: Canvas.Cursor = Cursors.SizeWE; break;
            case MouseCursorType.SizeNESW: Canvas.Cursor = Cursors.SizeNESW; break;
            case MouseCursorType.SizeNWSE: Canvas.Cursor = Cursors.SizeNWSE; break;
            case MouseCursorType.Move: Canvas.Cursor = _moveCursor; break;
            case MouseCursorType.IBeam: Canvas.Cursor = Cursors.IBeam; break;
            case MouseCursorType.IBeam4Vertical: Canvas.Cursor = _iBeam4VerticalCursor; break;
            case MouseCursorType.Vertical: Canvas.Cursor = _verticalCursor; break;
            case MouseCursorType.Horizontal: Canvas.Cursor = _horizontalCursor; break;
            case MouseCursorType.Cross: Canvas.Cursor = Cursors.Cross; break;
        }
    }

    /// <summary>
    /// マウス解放イベントハンドラ
    /// </summary>
    private void Canvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not LbxViewModel vm) return;

        // 右マウスボタンの場合は何もしない
        if (e.ChangedButton == MouseButton.Right) return;

        // The view model handles the release before capture is dropped; dropping it raises
        // LostMouseCapture.
        vm.MouseUp(e);
        Canvas.ReleaseMouseCapture();
    }

    // The events below hand their arguments on to the view model's commands.

    private void Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only a ClickCount of exactly 2 counts; a third rapid click reports 3 and is not
        // forwarded.
        if (e.ClickCount == 2 && DataContext is LbxViewModel vm)
            vm.CanvasMouseDoubleClickCommand.Execute(e);
    }

    /// <summary>
    /// A capture lost during a drag (another window took the mouse) ends the drag as a release
    /// would; the loss after Canvas_PreviewMouseUp's own release finds no drag left.
    /// </summary>
    private void Canvas_LostMouseCapture(object sender, MouseEventArgs e)
    {
        if (DataContext is LbxViewModel { IsDragging: true } vm)
            vm.CanvasLostMouseCaptureCommand.Execute(e);
    }

    /// <summary>
    /// Through the null-conditional call, the drag and drop handlers do nothing without a
    /// LbxViewModel.
    /// </summary>
    private void XMainScrollViewer_Drop(object sender, DragEventArgs e)
    {
        (DataContext as LbxViewModel)?.DropCommand.Execute(e);
    }

    private void XMainScrollViewer_DragOver(object sender, DragEventArgs e)
    {
        (DataContext as LbxViewModel)?.DragOverCommand.Execute(e);
    }

    private void XMainScrollViewer_DragLeave(object sender, DragEventArgs e)
    {
        (DataContext as LbxViewModel)?.DragLeaveCommand.Execute(e);
    }

    #endregion
}


/// <summary>
/// Paints the renderer's output into bitmaps of at most 4095 by 4095 pixels, laid out in a grid
/// from the origin, and draws only those meeting VisibleRect. ProperSize gives the scrollable
/// content size, and RenderSize extends it to the control's own Width and Height.
/// </summary>
public class LbxViewControl : Control
{
    #region Field

    private ILbxViewRenderer _lbxViewRenderer;
    /// <summary>
    /// Caps each tile side; larger render sizes are split across several tiles.
    /// </summary>
    private const int BitmapWidthMax = 4095;
    private const int BitmapHeightMax = 4095;

    [DllImport("gdi32.dll")]
    public static extern bool DeleteObject(nint hObject);

    #endregion

    #region Property

    /// <summary>
    /// Starting the union from Rectangle.Empty, whose corner is (0,0), anchors the result at the
    /// origin, because Union takes the smaller left and top edges. Example: objects at (100, 50,
    /// 200, 100) with BottomRightMargin 20 become (100, 50, 220, 120), and the union gives (0, 0,
    /// 320, 170) before the printable area is added.
    /// </summary>
    public Rectangle ProperSize
    {
        get
        {
            var objectsRect = LbxObjectsRect;
            objectsRect.Width += BottomRightMargin;
            objectsRect.Height += BottomRightMargin;
            var rect = Rectangle.Empty;
            rect = Rectangle.Union(rect, objectsRect);
            rect = Rectangle.Union(rect, LbxPrintableRect);
            return rect;
        }
    }

    /// <summary>
    /// XMainScrollViewer_SizeChanged sets Width and Height to the viewport, so this covers at least
    /// the visible area.
    /// </summary>
    public Rectangle RenderSize => Rectangle.Union(new(0, 0, (int)Width, (int)Height), ProperSize);

    /// <summary>
    /// Set by the scroll handler. While it is still the empty default no tile intersects it, so
    /// OnRender draws nothing.
    /// </summary>
    public Rectangle VisibleRect { get; set; }

    /// <summary>
    /// Without a renderer, both bounds are Rectangle.Empty.
    /// </summary>
    private Rectangle LbxObjectsRect => _lbxViewRenderer?.GetRectContainingAllObjects() ?? Rectangle.Empty;
    private Rectangle LbxPrintableRect => _lbxViewRenderer?.GetRectContainingPrintableArea() ?? Rectangle.Empty;

    #endregion

    #region Constructor

    public LbxViewControl()
    {
        // A null FocusVisualStyle stops WPF drawing its focus rectangle around the control.
        FocusVisualStyle = null;
    }

    #endregion

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        // Rendererが存在しない場合は何もしない
        if (_lbxViewRenderer == null) return;

        var renderSize = RenderSize;
        // A zero width or height would make the tile size 0 and the division below divide by zero,
        // so rendering stops here.
        if (renderSize.Width == 0 || renderSize.Height == 0) return;

        // 定数を使用してビットマップサイズを計算
        var bitmapWidth = Math.Min(renderSize.Width, BitmapWidthMax);
        var bitmapHeight = Math.Min(renderSize.Height, BitmapHeightMax);

        // Ceiling division gives the tile count per axis. Example: width 10000 gives (10000 +
        // 4094) / 4095 = 3 tiles at 0, 4095 and 8190. The last reaches 12285, past the render
        // width, since every tile has full size.
        var horizontalDivisions = (renderSize.Width + bitmapWidth - 1) / bitmapWidth;
        var verticalDivisions = (renderSize.Height + bitmapHeight - 1) / bitmapHeight;

        // 複数のビットマップに分割して描画
        for (var v = 0; v < verticalDivisions; ++v)
        {
            // Each tile's rectangle starts at h and v times the tile size; tiles outside
            // VisibleRect are skipped.
            for (var h = 0; h < horizontalDivisions; ++h)
            {
                // 表示領域に含まれる時のみ再描画
                if (!VisibleRect.IntersectsWith(new Rectangle(h * bitmapWidth, v * bitmapHeight, bitmapWidth, bitmapHeight)))
                    continue;

                // 描画先を作成
                // Pbgra32形式で透明度対応のビットマップを作成
                var bitmap = new WriteableBitmap(bitmapWidth, bitmapHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);

                // Bitmap は WPF形式である bgra32ではなくDrawing形式の argb32を要求されるので、書き込み用配列に直接描画
                using var destination = new Bitmap(
                    width: bitmapWidth,
                    height: bitmapHeight,
                    stride: bitmapWidth * 4,
                    format: System.Drawing.Imaging.PixelFormat.Format32bppArgb,
                    scan0: bitmap.BackBuffer
                );
                // The GDI+ Bitmap writes straight into the WriteableBitmap's back buffer at four
                // bytes per pixel, so drawing through g fills the WPF bitmap without a copy. Both
                // use 96 dpi, so one pixel is one device-independent unit.
                destination.SetResolution(96, 96);

                // 描画先画像から キャンバスを作成する
                using var g = Graphics.FromImage(destination);  // キャッシュ済みオブジェクトとは別物、最終出力物

                // 描画箇所を移動して再描画
                _lbxViewRenderer.Render(g, h*destination.Width, v*destination.Height);

                // WPF Imageに表示
                bitmap.Freeze(); // パフォーマンス最適化とスレッドセーフ対応
                // The frozen tile is placed at the same offset that was passed to Render, at full
                // tile size.
                drawingContext.DrawImage(bitmap, new System.Windows.Rect(h * destination.Width, v * destination.Height, destination.Width, destination.Height));
            }
        }
    }

    /// <summary>
    /// ILbxViewRenderer設定メソッド
    /// </summary>
    public void SetLbxViewRenderer(ILbxViewRenderer renderer)
    {
        // Storing the renderer does not itself request a redraw.
        _lbxViewRenderer = renderer;
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // A new size can change RenderSize and the tile grid, so the whole control is repainted.
        InvalidateVisual();
    }
}
