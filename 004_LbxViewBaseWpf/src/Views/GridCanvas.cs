/*
 * Draws a grid of thin lines inside a label rectangle on a canvas. Spacing and label size are
 * given in millimetres, converted to DIPs, and then multiplied by the zoom and the screen DPI
 * ratio. Every property is registered with AffectsRender, so any change leads to a fresh OnRender.
 * Rendering stops early when the grid is hidden, a size or the zoom is not positive, a scaled step
 * is under 3, or the inset clip area is empty. Otherwise it pushes a clip and a guideline set,
 * draws vertical then horizontal lines, and pops both.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// グリッドを描画する表示専用 Canvas
///
///  - 交点は最左上を (開始余白X, 開始余白Y) とし、間隔 = グリッド間隔 × ズーム倍率
///  - 線はラベル領域の内側に限って描画する。線の太さは 0.5 DIP
/// </summary>
internal class GridCanvas : Canvas
{
    #region DependencyProperty

    public static readonly DependencyProperty IsGridVisibleProperty =
        DependencyProperty.Register(nameof(IsGridVisible), typeof(bool), typeof(GridCanvas),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty GridIntervalMmProperty =
        DependencyProperty.Register(nameof(GridIntervalMm), typeof(double), typeof(GridCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ScaleProperty =
        DependencyProperty.Register(nameof(Scale), typeof(double), typeof(GridCanvas),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty StartMarginXProperty =
        DependencyProperty.Register(nameof(StartMarginX), typeof(double), typeof(GridCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty StartMarginYProperty =
        DependencyProperty.Register(nameof(StartMarginY), typeof(double), typeof(GridCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty LabelLengthMmProperty =
        DependencyProperty.Register(nameof(LabelLengthMm), typeof(double), typeof(GridCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty LabelWidthMmProperty =
        DependencyProperty.Register(nameof(LabelWidthMm), typeof(double), typeof(GridCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// This default brush is one shared instance, used by every GridCanvas that does not set its
    /// own color.
    /// </summary>
    public static readonly DependencyProperty GridLineColorProperty =
        DependencyProperty.Register(nameof(GridLineColor), typeof(Brush), typeof(GridCanvas),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xCC, 0xCC, 0xCC)),
                FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>グリッド線を表示するか</summary>
    public bool IsGridVisible
    {
        get { return (bool)GetValue(IsGridVisibleProperty); }
        set { SetValue(IsGridVisibleProperty, value); }
    }

    /// <summary>グリッド間隔 (mm)。0 以下は描画なし</summary>
    public double GridIntervalMm
    {
        get { return (double)GetValue(GridIntervalMmProperty); }
        set { SetValue(GridIntervalMmProperty, value); }
    }

    /// <summary>ズーム倍率 (1.0 = 100%)</summary>
    public double Scale
    {
        get { return (double)GetValue(ScaleProperty); }
        set { SetValue(ScaleProperty, value); }
    }

    /// <summary>開始余白X (DIP、Canvas 左端からラベル左端まで)</summary>
    public double StartMarginX
    {
        get { return (double)GetValue(StartMarginXProperty); }
        set { SetValue(StartMarginXProperty, value); }
    }

    /// <summary>開始余白Y (DIP、Canvas 上端からラベル上端まで)</summary>
    public double StartMarginY
    {
        get { return (double)GetValue(StartMarginYProperty); }
        set { SetValue(StartMarginYProperty, value); }
    }

    /// <summary>ラベル長 (mm)。0 以下は描画なし</summary>
    public double LabelLengthMm
    {
        get { return (double)GetValue(LabelLengthMmProperty); }
        set { SetValue(LabelLengthMmProperty, value); }
    }

    /// <summary>ラベル幅 (mm)。0 以下は描画なし</summary>
    public double LabelWidthMm
    {
        get { return (double)GetValue(LabelWidthMmProperty); }
        set { SetValue(LabelWidthMmProperty, value); }
    }

    /// <summary>グリッド線の色 (既定値 #CCCCCC)</summary>
    public Brush GridLineColor
    {
        get { return (Brush)GetValue(GridLineColorProperty); }
        set { SetValue(GridLineColorProperty, value); }
    }

    #endregion

    /// <summary>
    /// 表示倍率を考慮した1DIPあたりの DPI スケール
    /// </summary>
    private static double DisplayScaleX => ScaleHelper.CurrentScreenDpi().X / 96.0;

    /// <summary>
    /// Ratio of the Y value from ScaleHelper.CurrentScreenDpi to 96; for example 144 gives 1.5.
    /// </summary>
    private static double DisplayScaleY => ScaleHelper.CurrentScreenDpi().Y / 96.0;

    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);
        // 非表示／未設定の場合は描画しない
        if (!this.IsGridVisible || this.GridIntervalMm <= 0 || this.Scale <= 0)
        {
            return;
        }

        if (this.LabelLengthMm <= 0 || this.LabelWidthMm <= 0)
        {
            return;
        }

        var dpRatioX = DisplayScaleX;
        var dpRatioY = DisplayScaleY;

        double gridIntervalDip = UnitConverter.ToWinDIPFromMm(this.GridIntervalMm);
        // The step is computed separately per axis because the DPI ratios may differ. For example,
        // if ToWinDIPFromMm returns 20, a Scale of 1.5 and a ratio of 1.25 give a step of 20 × 1.5
        // × 1.25 = 37.5.
        double gridIntervalDipScaledX = gridIntervalDip * this.Scale * dpRatioX;
        double gridIntervalDipScaledY = gridIntervalDip * this.Scale * dpRatioY;

        // Both axes are checked, and if either step is below 3 the whole grid is skipped, not just
        // one direction.
        if (gridIntervalDipScaledX < 3 || gridIntervalDipScaledY < 3) // 描画負荷軽減のため、3px未満は描画しない
        {
            return;
        }

        double labelLengthDip = UnitConverter.ToWinDIPFromMm(this.LabelLengthMm) * this.Scale * dpRatioX;
        double labelWidthDip = UnitConverter.ToWinDIPFromMm(this.LabelWidthMm) * this.Scale * dpRatioY;
        // The margins are used as given, unlike the label size, which is scaled by zoom and DPI.
        double startX = this.StartMarginX;
        double startY = this.StartMarginY;
        double endX = startX + labelLengthDip;
        double endY = startY + labelWidthDip;

        // A new pen is built on every render; freezing it marks it as unchangeable for WPF's
        // rendering.
        var pen = new Pen(this.GridLineColor, 0.5);
        pen.Freeze();

        // 線がラベル枠線の内側に収まるよう、クリップ領域を内側に 1 DIP 寄せる
        var clipRect = new Rect(startX, startY, labelLengthDip, labelWidthDip);
        // Shrinking by 1 on every side makes the clip 2 smaller in width and height. A label under
        // 2 across therefore turns the rect Empty, and the method returns.
        clipRect.Inflate(-1, -1);
        if (clipRect.IsEmpty)
        {
            return;
        }

        var clipGeometry = new RectangleGeometry(clipRect);
        // Every line drawn until the matching Pop is trimmed to the inset label area.
        dc.PushClip(clipGeometry);

        var guidelines = new GuidelineSet();
        // The first line is one step past the start, so none falls on the left edge. The `<=` test
        // can place a line on the right edge, but the inset clip hides it. Example: start 10, step
        // 30, end 100 gives guidelines at 40, 70 and 100.
        for (double x = startX + gridIntervalDipScaledX; x <= endX; x += gridIntervalDipScaledX)
        {
            guidelines.GuidelinesX.Add(x);
        }

        for (double y = startY + gridIntervalDipScaledY; y <= endY; y += gridIntervalDipScaledY)
        {
            guidelines.GuidelinesY.Add(y);
        }

        // GuidelineSet を使用して線の描画位置を調整する
        dc.PushGuidelineSet(guidelines);

        // This loop repeats the guideline sequence, so each drawn line lies on a guideline and is
        // snapped to device pixels.
        for (double x = startX + gridIntervalDipScaledX; x <= endX; x += gridIntervalDipScaledX)
        {
            dc.DrawLine(pen, new Point(x, startY), new Point(x, endY));
        }

        for (double y = startY + gridIntervalDipScaledY; y <= endY; y += gridIntervalDipScaledY)
        {
            dc.DrawLine(pen, new Point(startX, y), new Point(endX, y));
        }

        // Pops run in reverse order of the pushes: first the guideline set, then the clip.
        dc.Pop();
        dc.Pop();
    }
}
