/*
 * Draws a label document onto a System.Drawing Graphics in two phases. First it attaches the
 * Graphics' HDC to the native canvas and lets the library draw the sheet and objects in logical
 * units, LbxcoreResolution per inch. Then it releases the HDC and overlays GDI+ feedback: resize
 * outlines, drag rectangles, cell frames and a label size indicator. It owns the conversions
 * between those logical units and device pixels, which depend on screen DPI and RenderScale, and
 * hands them to the object and text-edit handlers. The handler's resize, tape-length and cutline
 * events only store their latest arguments in fields, which Render reads on the next paint.
 * Dispose unsubscribes the handlers hooked in the constructor.
 */
using LbxViewBase.Wpf.Util;
using LibLbx;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using Prism.Mvvm;
using System.Reactive.Disposables;
using static LbxViewBase.Wpf.Models.ScaleHelper;
using static LbxViewBase.Wpf.Models.ILbxObjectHandler;
using static LbxViewBase.Wpf.Models.LbxViewParameter;

namespace LbxViewBase.Wpf.Models
{
  internal class LbxViewRenderer : BindableBase, ILbxViewRenderer
  {
    private readonly ILbx _lbx;
    private readonly ILbxObjectHandler _lbxObjectHandler;
    private readonly IPtCanvas _ptCanvas;
    private readonly EditTextObjectHandler _editTextObjectHandler;
    /// <summary>
    /// Zoom factor; at 1, one logical inch maps to one screen inch at the current DPI.
    /// </summary>
    private double _renderScale = 1d;

    public double RenderScale
    {
      get => _renderScale;
      set
      {
        // Equals on the boxed doubles lets an unchanged value skip both PropertyChanged and the
        // rerender request.
        if (Equals(_renderScale, value)) return;
        SetProperty(ref _renderScale, value);
        // Every DP/LP conversion and the viewport extents in Render depend on this scale, so the
        // object handler is told to rerender.
        _lbxObjectHandler.IsRerenderRequired.Value = true;
      }
    }
    
    /// <summary>
    /// May be null; DrawLabelSizeIndicator then draws nothing.
    /// </summary>
    public ILbxViewSettings LbxViewSettings { get; set; }

    #region // Renderingにて使うDrawParam
    /// <summary>
    /// SetWindowExt in Render maps this many logical units onto DPI times RenderScale pixels on
    /// each axis.
    /// </summary>
    private int LbxcoreResolution => 720;
    private static readonly Pen ResizingBorderPen = new Pen(Color.Gray, 2.0f)
    {
      DashStyle = System.Drawing.Drawing2D.DashStyle.Dash
    };
    private static readonly Pen SelectingTapeLengthPen = new Pen(Color.LightSkyBlue, 2.0f);
    /// <summary>
    /// Given in device pixels; Render divides it by the scale before handing it to the library, so
    /// at scale 2 the library gets 18x18.
    /// </summary>
    private static readonly Size DefaultHandleSize = new Size(36, 36);
    private static readonly bool IsHandleCircle = true;
    private static readonly int HandleLineWidth = 1;
    private static readonly Color HandlePenColor = Color.FromArgb(25, 85, 207);
    private static readonly Color HandleBrushColor = Color.FromArgb(204, 219, 246);
    private static readonly Color CornerRadiusHandlePenColor = Color.FromArgb(204, 219, 246);
    private static readonly Color CornerRadiusHandleBrushColor = Color.FromArgb(25, 85, 207);
    /// <summary>
    /// Fill for the drag-to-select area; alpha 127 keeps the objects beneath visible.
    /// </summary>
    private readonly Brush _selectingFillRectColor = new SolidBrush(Color.FromArgb(127, 236, 242, 252));
    private readonly Pen _selectingBorderPen = new Pen(Color.FromArgb(117, 153, 226), 1.0f);
    /// <summary>
    /// Passed to Attach as the canvas background.
    /// </summary>
    private readonly Color _backgroundColor = Color.FromArgb(237, 237, 238);
    /// <summary>
    /// Fill under the sheet when the label has automatic length.
    /// </summary>
    private readonly Color _autoLengthBackGroundColor = Color.FromArgb(246, 246, 247);
    private readonly Pen _cellBorderPen = new Pen(HandlePenColor, 1.0f);
    /// <summary>
    /// Width in logical units of the band centred on the sheet that DrawLabelSizeIndicator checks
    /// for objects; with a sheet Right of 4000 the band spans 1490 to 2510.
    /// </summary>
    private static readonly int _labelSizeIndicatorWidthForHiding = 1020;
    private static readonly string _fontFamily = SystemFonts.DefaultFont.Name;
    private static readonly int _fontSize = 10;
    /// <summary>
    /// Draws on the native canvas, so it is called only from Render between Attach and Detach.
    /// </summary>
    private void DrawSelectedObjectHandle(IPtObj obj) => obj.DrawHandle(_ptCanvas, SelectMode.CORNER);
    
    /// <summary>
    /// IndicatorのLabelSizeの表示位置を調整する用
    /// </summary>
    private static readonly int _indicatorMargin = 4;

    /// <summary>
    /// 通常の描画用フラグ
    /// </summary>
    private static readonly uint _defaultDrawFlag = 0x0044041Au;
    /// <summary>
    /// 属性枠描画にかかわるマスクフラグ
    /// このフラグをマスクして設定をオフにすると属性枠は表示されない
    /// </summary>
    private static readonly uint _attributeIconDrawFlagMask = 0x0028000Au;
    /// <summary>
    /// ラベル（切り離し枠を除く）の描画に関するフラグ
    /// </summary>
    private static readonly uint _defaultDrawFrameFlag = 0x000004E7u;
    #endregion

    #region // 内部的に使うメンバ
    /// <summary>
    /// Holds the single unsubscribe action created in the constructor.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    #endregion

    internal LbxViewRenderer(ILbx lbx, IPtCanvas canvas, ILbxObjectHandler lbxObjectHandler)
    {
      _lbx = lbx;
      _ptCanvas = canvas;
      _lbxObjectHandler = lbxObjectHandler;

      // ハンドルの設定
      // DrawHandleでハンドルの色等を設定できる（つもりだったが、 WIN2000/XP では使用されない）のでハンドルの設定を最初に行う
      _lbx.SetHandleStyle(
        IsHandleCircle,
        HandleLineWidth,
        HandlePenColor,
        HandleBrushColor,
        CornerRadiusHandlePenColor,
        CornerRadiusHandleBrushColor);

      // こうしておくとハンドリング側は画面のスケールを気にしなくていい
      _lbxObjectHandler.SetDpToLpPoint(dpPoint
        => new Point(
          (int)(dpPoint.X * LbxcoreResolution / (ScaleHelper.CurrentScreenDpi().X * RenderScale)),
          (int)(dpPoint.Y * LbxcoreResolution / (ScaleHelper.CurrentScreenDpi().Y * RenderScale))));

      // The DP-to-LP lambda above and this method group both read RenderScale and DPI on every
      // call, so zoom or DPI changes apply without re-registering; at 96 DPI and scale 1, a point
      // at 96 px becomes 720 units.
      _lbxObjectHandler.SetLpToDpPoint(LpToDpRectangle);

      // ObjectをResizeするとき（最小化・最大化時を除く）のイベントを受ける
      _lbxObjectHandler.ObjectResizeStarted += ObjectResizeStarted;
      _lbxObjectHandler.ObjectResizing += ObjectResizing;
      _lbxObjectHandler.ObjectResizeStop += ObjectResizeStop;

      _lbxObjectHandler.TapeLengthResizeStarted += TapeLengthResizeStarted;
      _lbxObjectHandler.TapeLengthResizing += TapeLengthResizing;
      _lbxObjectHandler.TapeLengthResizeStop += TapeLengthResizeStop;

      _lbxObjectHandler.CutlineMoveStarted += CutlineMoveStarted;
      _lbxObjectHandler.CutlineMoving += CutlineMoving;
      _lbxObjectHandler.CutlineMoveStop += CutlineMoveStop;

      // Disposeの場合全てのイベントハンドラを解除
      _disposables.Add(
        Disposable.Create(() =>
        {
          // Mirrors each += in this constructor; the lambda reads _editTextObjectHandler only when
          // Dispose runs, after it has been assigned below.
          _lbxObjectHandler.ObjectResizeStarted -= ObjectResizeStarted;
          _lbxObjectHandler.ObjectResizing -= ObjectResizing;
          _lbxObjectHandler.ObjectResizeStop -= ObjectResizeStop;
          _lbxObjectHandler.TapeLengthResizeStarted -= TapeLengthResizeStarted;
          _lbxObjectHandler.TapeLengthResizing -= TapeLengthResizing;
          _lbxObjectHandler.TapeLengthResizeStop -= TapeLengthResizeStop;
          _lbxObjectHandler.CutlineMoveStarted -= CutlineMoveStarted;
          _lbxObjectHandler.CutlineMoving -= CutlineMoving;
          _lbxObjectHandler.CutlineMoveStop -= CutlineMoveStop;
          CanvasAttachedRender -= _editTextObjectHandler.CanvasAttachedRenderHandler;
          CanvasAttachedRender -= _lbxObjectHandler.CanvasAttachedRenderHandler;
        })
      );

      // Receives the same LpToDpRectangle as the object handler, so both use one coordinate
      // mapping.
      _editTextObjectHandler = new EditTextObjectHandler(_ptCanvas, _lbxObjectHandler);
      _editTextObjectHandler.SetLpToDpPoint(LpToDpRectangle);

      // 描画時のイベントハンドラを設定
      CanvasAttachedRender += _editTextObjectHandler.CanvasAttachedRenderHandler;
      // Invoked in subscription order: text editing first, then the object handler.
      CanvasAttachedRender += _lbxObjectHandler.CanvasAttachedRenderHandler;
    }
    #region // 渡されたPenとBrushを使って距離・位置を変更してを描くためのイベントハンドラ

    /* ハンドルの大きさ・位置を動かした時に反映する */
    private ObjectResizeEventArgs _resizingArgs = null;
    /// <summary>
    /// Start and each move replace the stored args; stop clears them, so Render stops drawing the
    /// outline.
    /// </summary>
    private void ObjectResizeStarted(object sender, ObjectResizeEventArgs e) => _resizingArgs = e;
    private void ObjectResizing(object sender, ObjectResizeEventArgs e) => _resizingArgs = e;
    private void ObjectResizeStop(object sender, ObjectResizeEventArgs e) => _resizingArgs = null;

    private RectResizeEventArgs _tapeLengthResizingArgs = null;
    /* 選択矩形の情報を取得してそれを反映する */
    private void TapeLengthResizeStarted(object sender, RectResizeEventArgs e) => _tapeLengthResizingArgs = e;
    private void TapeLengthResizing(object sender, RectResizeEventArgs e) => _tapeLengthResizingArgs = e;
    /// <summary>
    /// Stop keeps the args as well; Render draws the tape overlay only while CurrentTapeState is
    /// not None.
    /// </summary>
    private void TapeLengthResizeStop(object sender, RectResizeEventArgs e) => _tapeLengthResizingArgs = e;

    private CutlineMoveEventArgs _cutlineMovingArgs = null;
    /* 矩形の情報を取得してそれを反映する。 */
    private void CutlineMoveStarted(object sender, CutlineMoveEventArgs e) => _cutlineMovingArgs = e;
    private void CutlineMoving(object sender, CutlineMoveEventArgs e) => _cutlineMovingArgs = e;

    /* ステート変更時にnullを入れることでリセット */
    private void CutlineMoveStop(object sender, CutlineMoveEventArgs e) => _cutlineMovingArgs = null;
    #endregion

    #region // Rectangle, RectangleF, DpToLpRectangleメソッド
    /// <summary>
    /// Lp座標（長さの単位＝大きさを論理的に固定した座標系）でのRectangle.
    /// 1/720インチが1単位
    /// </summary>
    /// <param name="lpRect"></param>
    /// <returns></returns>
    private Rectangle LpToDpRectangle(Rectangle lpRect) => Rectangle.Round(LpToDpRectangleF(lpRect));
    /// <summary>
    /// Multiplies by RenderScale*DPI/720 per axis; at 96 DPI and scale 2, an X of 720 units becomes
    /// 192 px. Floats keep subpixel values for DrawCells, and LpToDpRectangle rounds them.
    /// </summary>
    private RectangleF LpToDpRectangleF(Rectangle lpRect)
    {
      var dpi = CurrentScreenDpi;

      // rectangleの倍率はこの計算式
      // LbxShowRenderer.RenderScale * ここにDPI / LbxCoreResolution
      var scaleToShowPrevScreenX = RenderScale * dpi.X / LbxcoreResolution;
      var scaleToShowPrevScreenY = RenderScale * dpi.Y / LbxcoreResolution;
      var dpRect = new RectangleF((float)(lpRect.X * scaleToShowPrevScreenX),
                                  (float)(lpRect.Y * scaleToShowPrevScreenY),
                                  (float)(lpRect.Width * scaleToShowPrevScreenX),
                                  (float)(lpRect.Height * scaleToShowPrevScreenY));
      return dpRect;
    }

    /// <summary>
    /// Dp座標（デバイスピクセルでの座標系）での座標をLp座標（長さの単位＝大きさを論理的に固定した座標系）に変換する。
    /// 1/720インチが1単位
    /// </summary>
    /// <param name="dpRect"></param>
    /// <returns></returns>
    public Rectangle DpToLpRectangle(Rectangle dpRect)
    {
      // The inverse factor 720/(RenderScale*DPI) is applied and the int casts truncate toward
      // zero, so at 96 DPI and scale 1, 100 px becomes 750 units and 1 px becomes 7.
      var dpi = CurrentScreenDpi;

      // rectangleの倍率はこの計算式
      // LbxShowRenderer.RenderScale * ここにDPI / LbxCoreResolution
      var scaleToShowPrevScreenX = LbxcoreResolution / (RenderScale * dpi.X);
      var scaleToShowPrevScreenY = LbxcoreResolution / (RenderScale * dpi.Y);
      var lpRect = new Rectangle((int)(dpRect.X * scaleToShowPrevScreenX),
                                 (int)(dpRect.Y * scaleToShowPrevScreenY),
                                 (int)(dpRect.Width * scaleToShowPrevScreenX),
                                 (int)(dpRect.Height * scaleToShowPrevScreenY));
      return lpRect;
    }

    /// <summary>
    /// Queried on each access, with no caching.
    /// </summary>
    private Dpi CurrentScreenDpi => ScaleHelper.CurrentScreenDpi();
    #endregion

    public Rectangle GetRectContainingAllObjects()
    {
      // The union starts from the empty rectangle at the origin, so the result always includes
      // logical (0,0).
      var all = Rectangle.Empty;
      foreach (IPtObj obj in _lbx.GetPtObjects())
      {
        all = Rectangle.Union(all, obj.Position);
      }
      // Half a handle is added so handles on the right and bottom edges fit inside the extent.
      all.Width += _lbx.HandleSize.Width / 2;
      all.Height += _lbx.HandleSize.Height / 2;
      var rect = LpToDpRectangle(all);
      // A negative pixel origin is clipped to 0 and the size shrinks by the same amount, keeping
      // the right and bottom edges where they were.
      if (rect.X < 0)
      {
        rect.Width += rect.X;
        rect.X = 0;
      }
      if (rect.Y < 0)
      {
        rect.Height += rect.Y;
        rect.Y = 0;
      }
      // Only the top-left margin is added here, not BottomRightMargin.
      rect.Offset(TopLeftMargin, TopLeftMargin); // 余白を足す
      return rect;
    }
    public Rectangle GetRectContainingPrintableArea()
    {
      Rectangle printable = Rectangle.Empty;
      _lbx.GetPrintableRect(ref printable, true);
      // Converted to pixels, then padded by BottomRightMargin on the far sides and shifted by
      // TopLeftMargin into canvas coordinates.
      var rect = LpToDpRectangle(printable);
      rect.Width += BottomRightMargin; // 余白を足す
      rect.Height += BottomRightMargin; // 余白を足す
      rect.Offset(TopLeftMargin, TopLeftMargin); // 余白を足す
      return rect;
    }
    public IEditTextObjectHandler GetEditTextObjectHandler()
    {
      return _editTextObjectHandler;
    }

    /// <summary>
    /// 描画メソッド
    /// </summary>
    /// <param name="graphic"></param>
    public void Render(Graphics graphic, int offsetX, int offsetY)
    {
      // プレビュー上に見えている範囲
      var visibleClipBounds = Rectangle.Round(graphic.VisibleClipBounds);
      
      //pcanvasにGraphicを加える
      _ptCanvas.Attach(graphic.GetHdc(), visibleClipBounds, _backgroundColor);
      // Called before the mapping mode is set, so its rectangle is in plain device pixels and lies
      // under everything the library draws.
      DrawLabelPlaceholder(_ptCanvas, offsetX, offsetY);

      //_ptCanvasに書く領域はウィンドウのサイズと実態化した時の長さの比で拡大・縮小する形になる
      // さらにdpiを掛けた形で拡大する
      _ptCanvas.SetMapMode(IPtCanvas.MappingMode.Anisotropic);
      // With anisotropic mapping, 720 logical units span DPI*scale pixels on each axis separately,
      // so X and Y DPI may differ.
      _ptCanvas.SetWindowExt(LbxcoreResolution, LbxcoreResolution);
      // A non-positive RenderScale falls back to 1 for the viewport and the handle size.
      var scale = RenderScale > 0 ? RenderScale : 1;
      _ptCanvas.SetViewportExt((int)(CurrentScreenDpi.X * scale),
                               (int)(CurrentScreenDpi.Y * scale));
      // Logical (0,0) lands at TopLeftMargin minus the scroll offset, the same shift applied to
      // every GDI+ overlay below.
      _ptCanvas.SetViewportOrg(TopLeftMargin - offsetX, TopLeftMargin - offsetY); //左上座標が(64,64)の位置から描画する。

      // 描画
      // 描画対象の範囲。あくまで描画対象を絞るための領域指定でこの領域外は描かないと行うようになる。
      // PixelとLbxCoreResolutionの比で大きさを補正する。
      // 拡大倍率を変更した時も補正する
      // また、XとYのDpi（dpiは縦横異なる想定）も補正する。
      visibleClipBounds.Offset(offsetX - TopLeftMargin, offsetY - TopLeftMargin); // 64オフセットは左上不可視枠の64

      // 描画フラグ
      // 属性枠の表示はLbxImageViewSettingsで設定された値に応じる
      var defaultDrawFlag = _lbxObjectHandler.IsShowObjectFrame
                          ? _defaultDrawFlag | 1u
                          : _defaultDrawFlag;
      // The bit added for object frames lies outside this mask, so clearing the mask leaves it
      // set.
      if (!_lbxObjectHandler.IsShowAttributeIcon)
      {
        defaultDrawFlag &= ~_attributeIconDrawFlagMask;
      }

      _lbx.Draw(_ptCanvas,
                DpToLpRectangle(visibleClipBounds),
                defaultDrawFlag,
                _defaultDrawFrameFlag);

      // lbxにハンドルのサイズを指示
      // ハンドルの大きさがもとから小さいサイズだと潰れて描画されるので
      // 適切なハンドルサイズを指示
      _lbx.HandleSize = new Size((int)(DefaultHandleSize.Width / scale),
                                 (int)(DefaultHandleSize.Height / scale));

      // 描画時ObjectのHandleを描画する方法がわからないのでDrawHandleを呼ぶ
      // 複数Objectが選択されてる時はMultipleSelection用のDraw処理を呼んで、単体の時は単体用のDraw処理を呼ぶっぽい
      if (_lbxObjectHandler.SelectedCells.Count == 0)
      {
        // Object handles are drawn only while no table cells are selected; selected cells are
        // framed by DrawCells instead.
        _lbxObjectHandler.SelectedObjects.ToList().ForEach(DrawSelectedObjectHandle);
      }

      // Fired while the native canvas is attached and the HDC is still taken from graphic; the
      // canvas is detached and the HDC released right after, and GDI+ drawing on graphic resumes
      // only after that.
      CanvasAttachedRender?.Invoke(this, new CanvasRenderEventArgs(graphic));

      // 操作確認用の仮Drawをおこなう
      _ptCanvas.Detach();

      // Graphics自体のDiscardは呼び出し側で対応して→Graphics
      // PtCanvasで残ってるGraphicsの破棄を実施する→LibLbx3.PtCanvasMF_Attach(detach=0)
      // 単にgraphics等をDisposeしてしまうとpaintイベント中じゃないときにCanvasを使った瞬間アクセス違反を起こす
      // Graphics自体を捨てないとgraphics.ReleaseHdcでアクセス違反を起こす
      // ハンドルサイズを1200にした場合、DrawHandle()でgraphic.ReleaseHdcが排他アクセスしてるっぽくまたアクセス違反
      graphic.ReleaseHdc();

      // ラベルサイズインジケーターの描画
      DrawLabelSizeIndicator(graphic, offsetX, offsetY);

      // セルを軽く囲む矩形。
      DrawCells(graphic, offsetX, offsetY);

      // Fired after ReleaseHdc, so subscribers can draw on graphic with GDI+.
      CanvasUnattachedRender?.Invoke(this, new CanvasRenderEventArgs(graphic));

      /* Resize時にはLbxShowRenderer上でResize後(or中)の情報を解析し、
       * オブジェクトが入った状態の矩形を描画する */
      if (_resizingArgs != null)
      {
        // Only one of the resize, tape-length and cutline overlays is drawn per frame, in that
        // priority. ResizedSize is converted to pixels and shifted like the other overlays.
        var r = LpToDpRectangle(_resizingArgs.ResizedSize);
        r.Offset(TopLeftMargin - offsetX, TopLeftMargin - offsetY);
        // Any shape type not listed falls to default and gets a plain rectangle.
        switch (_resizingArgs.ShapeType)
        {
          case ObjectResizeShapeType.Rectangle:
          default:
            graphic.DrawRectangle(ResizingBorderPen, r);
            break;
          case ObjectResizeShapeType.Ellipse:
            graphic.DrawEllipse(ResizingBorderPen, r);
            break;
          case ObjectResizeShapeType.RoundRectangle:
            {
              // 角丸矩形だった場合はオブジェクトを囲むように描画する
              var originalRect = LpToDpRectangle(_resizingArgs.OriginalSize);
              originalRect.Offset(TopLeftMargin - offsetX, TopLeftMargin - offsetY);

              // 角丸には横半径と縦半径がある。PtObjectに保存されるのは縦半径
              // オブジェクトを囲む前の角丸は、オブジェクトにローテーションがかかっていない場合は横半径4倍と縦半径４倍で同じだが
              // オブジェクトにローテーションがかかっている場合は変えてしまうのでデフォルトの比率で大きさが変えるようにする
              var resizedRect = r;
              // Corner diameters are twice the gap between the resized and original top-left
              // corners; an original Left of 100 and a resized Left of 110 give a width of 20.
              var roundSize = new Size((resizedRect.Left - originalRect.Left) * 2, (resizedRect.Top - originalRect.Top) * 2);
              // A zero gap on either axis leaves no arc to draw, so the original bounds are
              // outlined instead.
              if (roundSize.Width == 0 || roundSize.Height == 0)
              {
                // 角丸矩形のサイズが0x4の場合は角丸矩形が認められないのでリサイズ時はBoundsで囲んだ矩形を表示する
                graphic.DrawRectangle(ResizingBorderPen, originalRect);
              }
              else
              {
                // The path runs clockwise from the top-left arc; each arc sits in a corner of the
                // original rectangle, and each straight edge spans the resized extent along an
                // original side.
                System.Drawing.Drawing2D.GraphicsPath path = new();
                path.AddArc(originalRect.Left, originalRect.Top, roundSize.Width, roundSize.Height, 180, 90);
                path.AddLine(resizedRect.Left, originalRect.Top, resizedRect.Right, originalRect.Top);
                path.AddArc(originalRect.Right - roundSize.Width, originalRect.Top, roundSize.Width, roundSize.Height, 270, 90);
                path.AddLine(originalRect.Right, resizedRect.Top, originalRect.Right, resizedRect.Bottom);
                path.AddArc(originalRect.Right - roundSize.Width, originalRect.Bottom - roundSize.Height, roundSize.Width, roundSize.Height, 0, 90);
                path.AddLine(resizedRect.Right, originalRect.Bottom, resizedRect.Left, originalRect.Bottom);
                path.AddArc(originalRect.Left, originalRect.Bottom - roundSize.Height, roundSize.Width, roundSize.Height, 90, 90);
                path.AddLine(originalRect.Left, resizedRect.Bottom, originalRect.Left, resizedRect.Top);
                graphic.DrawPath(ResizingBorderPen, path);
              }
              break;
            }
          case ObjectResizeShapeType.Line:
            // Drawn corner to corner across the bounds, top-left to bottom-right.
            graphic.DrawLine(ResizingBorderPen, r.Left, r.Top, r.Right, r.Bottom);
            break;
        }
      }
      else if (_tapeLengthResizingArgs != null &&
               _tapeLengthResizingArgs.CurrentTapeState != TapeState.None)
      {
        // Shifted by the scroll offset only, without TopLeftMargin, unlike the other overlays.
        var r = _tapeLengthResizingArgs.ResizedSize;
        r.Offset(-offsetX, -offsetY);

        // Selecting uses the solid light blue pen and resizing uses the dashed gray pen; any other
        // state draws nothing.
        switch (_tapeLengthResizingArgs.CurrentTapeState)
        {
          case TapeState.SelectingTapeLength:
            graphic.DrawRectangle(SelectingTapeLengthPen, r);
            break;
          case TapeState.ResizingTapeLength:
            graphic.DrawRectangle(ResizingBorderPen, r);
            break;
        }
      }
      else if (_cutlineMovingArgs != null &&
               _cutlineMovingArgs.CurrentCutlineState != CutlineState.None)
      {
        // Used directly as a pixel coordinate, with no LP-to-DP conversion or offset.
        int pos = _cutlineMovingArgs.MovedPosition;

        if (_cutlineMovingArgs.CurrentCutlineState == CutlineState.MovingCutline)
        {
          // コアと描画量が揃わなかったため、ひとまず描画量を直接参照して描画する
          Rectangle rect = Rectangle.Empty;
          _lbx.GetSheetRect(ref rect);
          Rectangle showRect = LpToDpRectangle(rect);
          // In portrait the cut line is horizontal at pos across the sheet width; otherwise it is
          // vertical across the sheet height. Both start at TopLeftMargin.
          if (_lbx.IsPortrait)
          {
            graphic.DrawLine(ResizingBorderPen, TopLeftMargin, pos, TopLeftMargin + showRect.Width, pos);
          }
          else
          {
            graphic.DrawLine(ResizingBorderPen, pos, TopLeftMargin, pos, TopLeftMargin + showRect.Height);
          }
        }
      }

      if (_lbxObjectHandler.DraggingAreaToSelectObjects.HasValue)
      {
        // Already in pixels, so only the margin and scroll shift apply; it is drawn last so it
        // sits on top.
        var r = _lbxObjectHandler.DraggingAreaToSelectObjects.Value;
        r.Offset(TopLeftMargin - offsetX, TopLeftMargin - offsetY);
        graphic.FillRectangle(_selectingFillRectColor, r);
        graphic.DrawRectangle(_selectingBorderPen, r);
      }

      if (_lbxObjectHandler.DraggingAreaToInsertText.HasValue)
      {
        // The text-insertion drag shows only a border, with no fill.
        var r = _lbxObjectHandler.DraggingAreaToInsertText.Value;
        r.Offset(TopLeftMargin - offsetX, TopLeftMargin - offsetY);
        graphic.DrawRectangle(_selectingBorderPen, r);
      }
    }

    /// <summary>
    /// ラベルサイズのインジケーターを描画する
    /// </summary>
    /// <param name="graphic"></param>
    /// <param name="offsetX"></param>
    /// <param name="offsetY"></param>
    private void DrawLabelSizeIndicator(Graphics graphic, int offsetX, int offsetY)
    {
      if (LbxViewSettings?.LabelInfoIndicatorString == null)
      {
        return;
      }

      // 1回文字列描画したいけど、座標を毎回取得したいのでループを回す
      // offset x, yは左上64オフセット分の描画を合わせる。その他オフセットはプレビューでディスプレイ縮小・拡大で画像が動かないアンカー
      // ラベル切り出し線とかからオフセットするので
      Rectangle printableArea = Rectangle.Empty;
      // The sheet rectangle in logical units; only its centre is used, to place the hiding band.
      _lbxObjectHandler.Lbx.GetSheetRect(ref printableArea);

      // An object above the sheet (negative Y, portrait) or left of it (negative X, landscape)
      // that overlaps the central band suppresses the indicator, because the indicator is drawn in
      // that margin.
      var ptObjects = _lbxObjectHandler.Lbx.GetPtObjects();
      if (ptObjects != null)
      {
        if (_lbxObjectHandler.Lbx.IsPortrait)
        {
          foreach (IPtObj obj in ptObjects)
          {
            // プレビュー上のラベルの中心の/- _
            /*       それ以外の部分のオブジェクトがラベル中心線に入ってきたら非表示
             *       |       |
             *  ________    _______
             * /        \  /       \
             * \________/  \_______/
             *       |  |  |
             *       |  |  |
             *       |  |  |
             *       |       |
             *       |       |
             *  ________    _______
             * /        \  /       \
             * \________/  \_______/
            */
            int lowerPointX = printableArea.Right / 2 - _labelSizeIndicatorWidthForHiding / 2;
            int upperPointX = printableArea.Right / 2 + _labelSizeIndicatorWidthForHiding / 2;
            if (obj.Position.Y < 0 &&
                obj.Position.X < upperPointX &&
                obj.Position.Right > lowerPointX)
            {
              return;
            }
          }
        }
        else
        {
          foreach (IPtObj obj in ptObjects)
          {
            int lowerPointY = printableArea.Bottom / 2 - _labelSizeIndicatorWidthForHiding / 2;
            int upperPointY = printableArea.Bottom / 2 + _labelSizeIndicatorWidthForHiding / 2;
            if (obj.Position.X < 0 &&
                obj.Position.Y < upperPointY &&
                obj.Position.Bottom > lowerPointY)
            {
              return;
            }
          }
        }
      }


      // Disposed when the method returns; it subscribes to the handler and is updated before
      // LabelLength and LabelWidth are read.
      using var labelSizeProperty = new LbxLabelSizeProperty();

      labelSizeProperty.SubscribeSelectedObjectChanged(_lbxObjectHandler);
      labelSizeProperty.UpdateProperties();

      // ラベルサイズインジケーターの描画位置を決める
      var indicatorPoint = RectangleF.Empty;

      if (_lbxObjectHandler.Lbx.IsPortrait)
      {
        // The label length in millimetres is converted to pixels at the X DPI and the zoom, and
        // the text is centred at half that distance from the sheet's left edge.
        var labelWidth = UnitConverter.ToWinDIPFromMm(labelSizeProperty.LabelLength, CurrentScreenDpi.X) * RenderScale;
        indicatorPoint.X = (float)(TopLeftMargin - offsetX + labelWidth / 2);
        // With Far line alignment the text's bottom sits at Height, 4 px short of the margin.
        indicatorPoint.Height = TopLeftMargin - _indicatorMargin;
      }
      else
      {
        // ラベル入力は縦・横方向別れてるが、内部キャンバスの仕様上、縦・横別れてない
        // L/R方向に回転させて描画するので、幅を対象とする
        var labelHeight = UnitConverter.ToWinDIPFromMm(labelSizeProperty.LabelWidth, CurrentScreenDpi.X) * RenderScale;
        // After RotateTransform(-90), a point (x, y) lands at device (y, -x), so X is negated to
        // put the centre at device Y = TopLeftMargin - offsetY + labelHeight/2, with the text
        // running upward along the left margin.
        indicatorPoint.X = -(float)(TopLeftMargin - offsetY + labelHeight / 2);
        indicatorPoint.Height = TopLeftMargin - _indicatorMargin;
        graphic.RotateTransform(-90);
      }
      // Y starts at 0, so the box spans -offset to TopLeftMargin - 4 - offset on the margin axis:
      // offsetY in portrait, offsetX in landscape, which is device X after rotation.
      indicatorPoint.Y -= _lbxObjectHandler.Lbx.IsPortrait ? offsetY : offsetX;

      var font = new Font(_fontFamily, _fontSize, FontStyle.Bold);
      var format = new StringFormat()
      {
        Alignment = StringAlignment.Center,
        LineAlignment = StringAlignment.Far,
      };

      // アンチエイリアス機能の利用を避け、レンダリングすると文字がぶれる対策
      graphic.TextRenderingHint = TextRenderingHint.SystemDefault;

      // テキストを描画
      graphic.DrawString(LbxViewSettings.LabelInfoIndicatorString,
                         font,
                         new SolidBrush(Color.Gray),
                         indicatorPoint,
                         format);
      // Rotating by +90 cancels the earlier -90, so DrawCells starts from the transform that was
      // in place before the indicator.
      if (!_lbxObjectHandler.Lbx.IsPortrait)
      {
        graphic.RotateTransform(90);
      }
    }

    /// <summary>
    /// オート%のプレースホルダー枠を描画する
    /// </summary>
    /// <param name="offsetX"></param>
    /// <param name="offsetY"></param>
    private void DrawLabelPlaceholder(IPtCanvas canvas, int offsetX, int offsetY)
    {
      // The placeholder is drawn only for auto-length labels.
      if (!_lbxObjectHandler.Lbx.IsAutoLength)
      {
        // 常時表示対象だが、自動長さのフラグが立ってないときは描画しない。
        return;
      }

      Rectangle rect = Rectangle.Empty;
      if (!_lbxObjectHandler.Lbx.GetSheetRect(ref rect))
      {
        return;
      }

      // Only the size is used after conversion; the position is pinned below to the sheet's
      // on-screen origin.
      rect = LpToDpRectangle(rect);

      rect.X = TopLeftMargin - offsetX;
      rect.Y = TopLeftMargin - offsetY;

      // Filled through the native canvas, so the library draws over it.
      canvas.FillRect(rect, _autoLengthBackGroundColor);
    }

    private void DrawCells(Graphics graphic, int offsetX, int offsetY)
    {
      // Returned in logical units and converted per rectangle below.
      var rects = _lbxObjectHandler.GetSelectedCellRectangles();
      if (rects == null || rects.Count == 0)
      {
        return;
      }
      // One translation replaces offsetting each rectangle; ResetTransform afterwards sets the
      // matrix back to identity.
      graphic.TranslateTransform(TopLeftMargin - offsetX, TopLeftMargin - offsetY);

      // Each cell is inflated by 3 px on every side, so the frame sits just outside the cell.
      graphic.DrawRectangles(_cellBorderPen,
                             rects.Select(LpToDpRectangleF)
                                  .Select(rect => RectangleF.Inflate(rect, 3f, 3f))
                                  .ToArray());

      graphic.ResetTransform();
    }

    public event EventHandler<CanvasRenderEventArgs> CanvasAttachedRender;
    public event EventHandler<CanvasRenderEventArgs> CanvasUnattachedRender;
    public void Dispose()
    {
      // Runs the unsubscribe action registered in the constructor.
      _disposables.Dispose();
    }
  }
  #region // 描画イベントのイベント引数クラス
  /// <summary>
  /// Carries the Graphics being painted; one Render call passes the same instance to both
  /// CanvasAttachedRender and CanvasUnattachedRender.
  /// </summary>
  public class CanvasRenderEventArgs : EventArgs
  {
    public Graphics Graphics { get; } // 渡されたPenとBrushを使って描くためのEventArgsクラスも用意

    public CanvasRenderEventArgs(Graphics graphics)
    {
      Graphics = graphics;
    }
  }
  #endregion
}
