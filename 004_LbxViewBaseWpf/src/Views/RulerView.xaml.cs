/*
 * Draws ruler ticks and numbers on a canvas, horizontal or vertical, in millimetres or inches.
 * Render clears the children, paints a coloured band for the label length, then walks the drawing
 * length in equal steps, adding tick lines and numeric labels. Each step advances two counters
 * together: x in device-independent pixels, and count in ruler units by MinimumStep. The
 * scale-dependent interval properties decide, for each count, which of five tick lengths applies;
 * the first interval that divides count wins, and an interval of 0 switches that level off. Render
 * runs on Loaded, and Dispose detaches that handler.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;

namespace LbxViewBase.Wpf.Views;

/// <summary>
/// ルーラーの目盛り表示
/// </summary>
internal class RulerView : RulerCanvas, IDisposable
{
    // 線の長さ係数
    // 線の表示範囲（Canvasの境界線から何％の長さか）
    private const double FirstLineLengthScale = 0.48;

    // 線の長さ係数
    // 線の表示範囲（Canvasの境界線から何％の長さか）
    private const double SecondLineLengthScale = 0.40;

    // 線の長さ係数
    // 線の表示範囲（Canvasの境界線から何％の長さか）
    private const double ThirdLineLengthScale = 0.32;

    // 線の長さ係数
    // 線の表示範囲（Canvasの境界線から何％の長さか）
    private const double FourthLineLengthScale = 0.24;

    // 線の長さ係数
    // 線の表示範囲（Canvasの境界線から何％の長さか）
    private const double FifthLineLengthScale = 0.16;

    /// <summary>
    /// 線の太さ
    /// </summary>
    private const double LineWidth = 1.0;   // 1.0固定とする

    /// <summary>
    /// 表示フォントサイズ
    /// </summary>
    private const double DisplayFontSize = 10;

    /// <summary>
    /// 縦方向の表示と線の間隔
    /// </summary>
    private const double VerticalMarginDisplayAndLine = 2;

    /// <summary>
    /// 横方向の表示と線の間隔
    /// </summary>
    private const double HorizontalMarginDisplayAndLine = 2;

    /// <summary>目盛り5番目の線間隔</summary>
    private double FifthLineInterval
    {
        // Shortest ticks, chosen by unit and zoom band; for example inches at Scale 1.0 give 1/16,
        // while mm between 0.5 and 0.75 give 0, so no level-5 ticks are drawn.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 1.0 / 4.0;
            }
            else if (IsMm == false && scale < 0.75)
            {
                return 1.0 / 8.0;
            }
            else if (IsMm == false && scale < 1.0)
            {
                return 0;
            }
            else if (IsMm == false)
            {
                return 1.0 / 16.0;
            }
            else if (IsMm == true && scale < 0.5)
            {
                return 10.0;
            }
            else if (IsMm == true && scale < 0.75)
            {
                return 0;
            }
            else if (IsMm == true && scale < 1.5)
            {
                return 2.0;
            }
            else
            {
                return 1.0;
            }
        }
    }

    /// <summary>目盛り4番目の線間隔</summary>
    private double FourthLineInterval
    {
        // Level-4 ticks exist only for inches; for mm this returns 0, which Render treats as
        // switched off.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 1.0 / 2.0;
            }
            else if (IsMm == false && scale < 0.75)
            {
                return 1.0 / 4.0;
            }
            else if (IsMm == false)
            {
                return 1.0 / 8.0;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>目盛り3番目の線間隔</summary>
    private double ThirdLineInterval
    {
        // Mid-length ticks: at Scale 1.0 these fall every 1/4 inch or every 10 mm, and in mm at
        // Scale 1.5 or more, every 5 mm.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 1.0 / 1.0;
            }
            else if (IsMm == false && scale < 0.75)
            {
                return 1.0 / 2.0;
            }
            else if (IsMm == false)
            {
                return 1.0 / 4.0;
            }
            else if (IsMm == true && scale < 0.5)
            {
                return 50.0;
            }
            else if (IsMm == true && scale < 0.75)
            {
                return 10.0;
            }
            else if (IsMm == true && scale < 1.5)
            {
                return 10.0;
            }
            else
            {
                return 5.0;
            }
        }
    }

    /// <summary>目盛り2番目の線間隔</summary>
    private double SecondLineInterval
    {
        // Second-longest ticks exist only for inches: half-inch marks at Scale 1.0 or more, 1 inch
        // from 0.5 to below 0.75, and 2 inches below 0.5.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 2.0;
            }
            else if (IsMm == false && scale < 0.75)
            {
                return 1.0;
            }
            else if (IsMm == false)
            {
                return 1.0 / 2.0;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>目盛り1番目の線間隔</summary>
    private double FirstLineInterval
    {
        // Longest ticks; in every band these values equal DisplayStep, so numbers appear only
        // beside these marks.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 4.0;
            }
            else if (IsMm == false && scale < 0.75)
            {
                return 2.0;
            }
            else if (IsMm == false)
            {
                return 1.0;
            }
            else if (IsMm == true && scale < 0.5)
            {
                return 100.0;
            }
            else if (IsMm == true && scale < 1.5)
            {
                return 20.0;
            }
            else
            {
                return 10.0;
            }
        }
    }

    /// <summary>最小間隔</summary>
    private double MinimumStep
    {
        // Ruler-unit distance covered by one loop step in Render. Every non-zero interval in the
        // same band is a whole multiple of it, so count % interval can reach exactly 0. Inch
        // values are powers of two and mm values are integers, so the repeated additions stay
        // exact in double.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 1.0 / 4.0;
            }
            else if (IsMm == false && scale < 1.0)
            {
                return 1.0 / 8.0;
            }
            else if (IsMm == false)
            {
                return 1.0 / 16.0;
            }
            else if (IsMm == true && scale < 0.5)
            {
                return 10.0;
            }
            else if (IsMm == true && scale < 0.75)
            {
                return 10.0;
            }
            else if (IsMm == true && scale < 1.5)
            {
                return 2.0;
            }
            else
            {
                return 1.0;
            }
        }
    }

    /// <summary>最小間隔のDIP値</summary>
    private double DipMinimumStep
    {
        // MinimumStep converted to DIPs by UnitConverter; Render then multiplies it by Scale and
        // by the screen DPI ratio.
        get
        {
            if (IsMm == false)
            {
                // インチの場合 WinのDIPに単純変換
                var dipMinimumStepInch = UnitConverter.ToWinDIPFromInch(MinimumStep);
                return dipMinimumStepInch;
            }
            else
            {
                // mmの場合 WinのDIPに単純変換
                var dipMinimumStepMm = UnitConverter.ToWinDIPFromMm(MinimumStep);
                return dipMinimumStepMm;
            }
        }
    }

    /// <summary>表示ステップ</summary>
    private double DisplayStep
    {
        // Label spacing in ruler units; for example mm at Scale 1.0 labels 0, 20, 40 and so on.
        get
        {
            var scale = Scale;

            if (IsMm == false && scale < 0.5)
            {
                return 4.0;
            }
            else if (IsMm == false && scale < 0.75)
            {
                return 2.0;
            }
            else if (IsMm == false)
            {
                return 1.0;
            }
            else if (IsMm == true && scale < 0.5)
            {
                return 100.0;
            }
            else if (IsMm == true && scale < 1.5)
            {
                return 20.0;
            }
            else
            {
                return 10.0;
            }
        }
    }

    /// <summary>
    /// Holds the Loaded unhook registered in the constructor so that Dispose releases it.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];
    public RulerView()
    {
        // 描画イベントを設定する
        Loaded += OnLoaded;
        _disposables.Add(Disposable.Create(() =>
        {
            // 描画イベントを解除
            Loaded -= OnLoaded;
        }));
    }

    public void Dispose()
    {
         _disposables.Dispose();
    }

    /// <summary>
    /// Drawing waits for Loaded because Render sizes ticks from ActualWidth and ActualHeight, which
    /// WPF fills in during layout.
    /// </summary>
    public void OnLoaded(object sender, RoutedEventArgs e)
    {
        // 描画する
        Render();
    }

    /// <summary>
    /// 画面の横方向のスケール比
    /// </summary>
    private double DisplayScaleX => ScaleHelper.CurrentScreenDpi().X / 96.0;

    /// <summary>
    /// 画面の縦方向のスケール比
    /// </summary>
    private double DisplayScaleY => ScaleHelper.CurrentScreenDpi().Y / 96.0;

    /// <summary>
    /// 再描画する
    /// </summary>
    public override void Render()
    {
        // 描画をクリアする
        Children.Clear();

        // 設定値を元に、選択領域の高さや幅を計算する
        var displayLabelLength = IsVertical
            ? UnitConverter.ToWinDIPFromMm(LabelLength) * Scale * DisplayScaleY
            : UnitConverter.ToWinDIPFromMm(LabelLength) * Scale * DisplayScaleX;

        // まず、指定色で選択領域 を描く
        var displayLabelLengthRect = new Rectangle()
        {
            Fill = LabelLengthColor,
            Width = IsVertical ? ActualWidth : displayLabelLength,
            Height = IsVertical ? displayLabelLength : ActualHeight,
            Margin = IsVertical ? new Thickness(0, StartMargin, 0, 0) : new Thickness(StartMargin, 0, 0, 0),
        };
        // Added first so the ticks and numbers added later are drawn over it. Its length is
        // LabelLength in mm converted to DIPs, multiplied by Scale and by the DPI ratio (screen
        // DPI / 96), and it is offset by StartMargin like the ticks.
        Children.Add(displayLabelLengthRect);

        // 描画範囲
        var drawingLength = DrawingLength;

        // 最小間隔（適正なスケールに対して1/10とかにしている、こうすると計算が楽になる）
        var minimumStep = IsVertical ? DipMinimumStep * Scale * DisplayScaleY : DipMinimumStep * Scale * DisplayScaleX;

        // 描画する長さ（コントロールの幅または高さと同じだが毎回動的にしておく）
        var targetLength = IsVertical ? ActualWidth : ActualHeight;

        // 描画する
        var count = 0.0;
        // x runs in DIPs up to DrawingLength while count tracks the same position in ruler units.
        // For example, mm at Scale 1.0 steps count through 0, 2, 4 and so on, while x advances by
        // the DIP size of 2 mm times the scale factors.
        for (var x = 0.0; x < drawingLength; x += minimumStep)
        {
            double endPoint;
            // Checks run longest first, so a count that matches several intervals gets the longest
            // tick. For inches at Scale 1.0: count 1 is level 1, 0.5 is level 2, 0.25 is level 3,
            // 0.125 is level 4, and 0.1875 matches only 1/16, giving level 5.
            if (FirstLineInterval != 0 && (count % FirstLineInterval) == 0)
            {
                // Tick length is a share of the ruler's cross-axis size, falling from 48% for
                // level 1 to 16% for level 5.
                endPoint = targetLength * FirstLineLengthScale;
            }
            else if (SecondLineInterval != 0 && (count % SecondLineInterval) == 0)
            {
                endPoint = targetLength * SecondLineLengthScale;
            }
            else if (ThirdLineInterval != 0 && (count % ThirdLineInterval) == 0)
            {
                endPoint = targetLength * ThirdLineLengthScale;
            }
            else if (FourthLineInterval != 0 && (count % FourthLineInterval) == 0)
            {
                endPoint = targetLength * FourthLineLengthScale;
            }
            else if (FifthLineInterval != 0 && (count % FifthLineInterval) == 0)
            {
                endPoint = targetLength * FifthLineLengthScale;
            }
            else
            {
                // 最小公倍数以外は
                // パフォーマンス向上考慮しカウントして次のループ
                count += MinimumStep;
                // count has to advance here as well, because the for header only advances x;
                // without this the unit count would fall behind the pixel position.
                continue;
            }

            Line line;
            // Ticks rise from the bottom edge on a horizontal ruler and reach in from the right
            // edge on a vertical one, always ending on the edge at targetLength.
            if (!IsVertical)
            {
                line = new Line
                {
                    X1 = x + StartMargin,
                    Y1 = targetLength - endPoint,
                    X2 = x + StartMargin,
                    Y2 = targetLength,
                };
            }
            else
            {
                line = new Line
                {
                    X1 = targetLength - endPoint,
                    Y1 = x + StartMargin,
                    X2 = targetLength,
                    Y2 = x + StartMargin,
                };
            }
            line.StrokeThickness = LineWidth;
            line.Stroke = LineColor;
            // Snapping to device pixels keeps the 1-DIP lines sharp instead of spreading them
            // across two pixels.
            line.SnapsToDevicePixels = true;

            // 目印を描く
            Children.Add(line);

            // 単位の数値を描く
            if (DisplayStep != 0 && (count % DisplayStep) == 0)
            {
                // 表示ステップに等しい場合のみ単位の数値を描く
                var txt = new TextBlock()
                {
                    Text = $"{count}",
                    Foreground = ScaleDisplayColor,
                    FontSize = DisplayFontSize,
                };

                // Horizontal labels sit just right of their tick, 2 DIPs after it.
                if (IsVertical == false)
                {
                    txt.TextAlignment = TextAlignment.Left;
                    txt.SetValue(Canvas.LeftProperty, x + StartMargin + HorizontalMarginDisplayAndLine);
                }
                else
                {
                    txt.TextAlignment = TextAlignment.Right;
                    // Vertical labels are anchored 2 DIPs below their tick before they are
                    // rotated.
                    txt.SetValue(Canvas.TopProperty, x + StartMargin + VerticalMarginDisplayAndLine);

                    // 縦だったら回転
                    var textSize = ControlSizeUtil.CalculateTextSize(txt);
                    // The text is rotated 90 degrees counter-clockwise and then moved down by its
                    // unrotated width. Its start lands at y = width and its end at y = 0, so it
                    // fills the space from Canvas.Top downward and reads bottom to top.
                    var matrix = ((MatrixTransform)txt.RenderTransform).Matrix;
                    matrix.Rotate(-90);
                    matrix.Translate(0, textSize.Width);
                    txt.RenderTransform = new MatrixTransform(matrix);
                }

                // The label text is count itself, so at Scale 1.0 labels read 0, 1, 2 for inches
                // and 0, 20, 40 for mm.
                Children.Add(txt);

            }

            // カウントを増加させて次のループ
            count += MinimumStep;
        }
    }
}
