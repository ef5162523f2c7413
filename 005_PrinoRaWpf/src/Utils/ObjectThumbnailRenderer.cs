/*
 * Renders a print object into a PNG thumbnail stream sized to fit a box given in
 * device-independent units. An object with negative extents is moved to a normalized rectangle for
 * the call and moved back afterwards. Polygon and rectangle objects are drawn onto a transparent
 * bitmap through a canvas that maps 720 logical units to a computed pixel viewport. The pen is
 * widened when it would vanish, and the margin grows until nothing touches the bitmap border.
 * Every other object supplies its own image stream. The public viewport, margin and pen helpers
 * expose the same arithmetic, including the shared 2.5 pen scaling, to other code.
 */
using LibLbx;
using LbxViewBase.Wpf.Models;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DrawingColor = System.Drawing.Color;
using DrawingSize = System.Drawing.Size;
using Math = System.Math;

namespace PrinoRa.Wpf.Utils;

public static class ObjectThumbnailRenderer
{
    public const double OrderThumbnailBoxDip = 52;
    public const double FavoriteThumbnailBoxDip = 60;
    private const double MinLineThicknessDip = 1;
    private const double PointsPerInch = 72;
    private const double PenWidthUnitsPerPoint = 4;
    private const double SmallArrowLengthPenWidthRatio = 2.25;
    private const double MediumArrowLengthPenWidthRatio = 3.75;
    private const double LargeArrowLengthPenWidthRatio = 4.25;
    private const double SmallArrowHalfWidthPenWidthRatio = 1;
    private const double MediumArrowHalfWidthPenWidthRatio = 1.5;
    private const double LargeArrowHalfWidthPenWidthRatio = 2;

    /// <summary>
    /// These draw flags go both to the canvas draw and to the object's own image stream, so both
    /// thumbnail paths use the same flags.
    /// </summary>
    private static readonly uint _thumbnailDrawFlag = 263184u;
    public static uint ThumbnailDrawFlag => _thumbnailDrawFlag;
    
    public static Stream? CreateThumbnailStream(IPtObj? obj, double boxWidthDip, double boxHeightDip)
    {
        return CreateThumbnailStream(obj, boxWidthDip, boxHeightDip, out _);
    }
    
    /// <summary>
    /// marginLp reports, in the object's logical units, how much border was added around the shape.
    /// It stays 0 for a null object and for objects that render their own image.
    /// </summary>
    public static Stream? CreateThumbnailStream(IPtObj? obj, double boxWidthDip, double boxHeightDip, out double marginLp)
    {
        marginLp = 0;
        if (obj is null) return null;
        var originalPosition = obj.Position;
        var normalizedPosition = Normalize(originalPosition);
        var moved = normalizedPosition != originalPosition;
        // Drawing reads the object's current position, so an inverted rectangle is flipped first.
        // The finally block moves it back even if rendering throws, so the caller's object keeps
        // its original position.
        if (moved) obj.MoveTo(normalizedPosition);
        try
        {
            return obj switch
            {
                IPolyObj or IRectObj => CreateShapeThumbnailStream(obj, normalizedPosition, boxWidthDip, boxHeightDip, out marginLp),
                _ => obj.GetImageStream((DrawFlag)_thumbnailDrawFlag),
            };
        }
        finally
        {
            if (moved) obj.MoveTo(originalPosition);
        }
    }

    /// <summary>
    /// The pen width change is applied to the object's draw property through SetDrawProperty and
    /// undone in finally, so the original width is set back on return or on an exception.
    /// </summary>
    private static Stream? CreateShapeThumbnailStream(IPtObj obj, Rectangle positionLp, double boxWidthDip, double boxHeightDip, out double marginLp)
    {
        var original = obj.GetDrawProperty();
        var originalPen = original?.PenWidth ?? 0;
        var changed = false;
        try
        {
            // The first viewport uses the original pen. If the pen is widened, the arrow margin
            // grows with it, so the viewport is computed again with the new width to keep the
            // shape inside the box.
            var viewport = CalculateShapeViewport(positionLp, boxWidthDip, boxHeightDip, original);
            var targetPen = original is null ? 0 : CalculateMinPenWidth(viewport, originalPen);
            changed = original is not null && targetPen != originalPen;
            if (changed)
            {
                original!.PenWidth = targetPen;
                obj.SetDrawProperty(original);
                viewport = CalculateShapeViewport(positionLp, boxWidthDip, boxHeightDip, original);
            }
            // This must run after SetDrawProperty because the margin reads the pen width back from
            // the object.
            var marginPx = CalculateArrowMarginPixels(obj, positionLp, viewport);
            var stream = DrawToCanvas(obj, positionLp, viewport, marginPx, out var actualMarginPx);
            // Converts the final pixel margin back to logical units; for example, 6 px at viewport
            // 26 gives 6 * 720 / 26 ≈ 166 units.
            marginLp = viewport > 0
                ? actualMarginPx * 720d / viewport
                : 0;
            return stream;
        }
        finally
        {
            if (changed)
            {
                original!.PenWidth = originalPen;
                obj.SetDrawProperty(original);
            }
        }
    }

    /// <summary>
    /// Redraws with a doubled margin while any drawn pixel reaches the bitmap border, for at most
    /// eight draws. The eighth result is returned even if it still touches the edge, so a starting
    /// margin of 3 px can grow to 384 px at most.
    /// </summary>
    private static Stream? DrawToCanvas(IPtObj obj, Rectangle positionLp, int viewport, int marginPx, out int actualMarginPx)
    {
        actualMarginPx = marginPx;
        const int maxMarginDoublings = 7;

        for (var i = 0; i < 8; i++)
        {
            using var bitmap = DrawToBitmap(obj, positionLp, viewport, actualMarginPx);
            if (!TouchesCanvasEdge(bitmap) || i == maxMarginDoublings)
            {
                // The stream is rewound so the PNG is read from the start; the caller owns the
                // stream.
                var result = new MemoryStream();
                bitmap.Save(result, ImageFormat.Png);
                result.Position = 0;
                return result;
            }
            actualMarginPx *= 2;
        }
        return null;
    }

    private static Bitmap DrawToBitmap(IPtObj obj, Rectangle positionLp, int viewport, int marginPx)
    {
        // The pixel size is the logical extent scaled by viewport/720, plus the margin on both
        // sides. For example, width 1440 at viewport 26 with margin 3 gives ceil(52) + 6 = 58.
        var pixelWidth = (int)Math.Ceiling(positionLp.Width * viewport / 720d) + marginPx * 2;
        var pixelHeight = (int)Math.Ceiling(positionLp.Height * viewport / 720d) + marginPx * 2;
        pixelWidth = Math.Max(1, pixelWidth);
        pixelHeight = Math.Max(1, pixelHeight);

        var bitmap = new Bitmap(pixelWidth, pixelHeight);
        try
        {
            using var graphics = Graphics.FromImage(bitmap);
            using var canvas = PtCanvasFactory.Create();
            nint hdc = graphics.GetHdc();
            try
            {
                canvas.Attach(hdc, new RectangleF(0, 0, pixelWidth, pixelHeight), DrawingColor.Transparent);
                try
                {
                    // Anisotropic mode with equal extents maps 720 logical units to viewport
                    // pixels on both axes.
                    canvas.SetMapMode(IPtCanvas.MappingMode.Anisotropic);
                    canvas.SetWindowExt(720, 720);
                    canvas.SetViewportExt(viewport, viewport);
                    // Shifts the origin so the shape's top-left corner lands at (marginPx,
                    // marginPx). For example, X = 100, viewport 26 and margin 3 give -3.61 + 3 =
                    // -0.61, which rounds to -1.
                    var viewportX = -positionLp.X * viewport / 720d + marginPx;
                    var viewportY = -positionLp.Y * viewport / 720d + marginPx;
                    canvas.SetViewportOrg((int)Math.Round(viewportX), (int)Math.Round(viewportY));
                    obj.Draw(canvas, (DrawFlag)_thumbnailDrawFlag);
                }
                finally
                {
                    // Detach runs before ReleaseHdc, so the canvas is off the device context
                    // before the context is handed back to Graphics.
                    canvas.Detach();
                }
            }
            finally
            {
                graphics.ReleaseHdc();
            }
            return bitmap;
        }
        catch
        {
            // On failure the bitmap is disposed before rethrowing; on success, ownership passes to
            // the caller.
            bitmap.Dispose();
            throw;
        }
    }

    private static bool TouchesCanvasEdge(Bitmap bitmap)
    {
        // Pixel (0,0) is taken as the background. Any border pixel with a different ARGB value
        // counts as content reaching the edge. A 1x1 bitmap therefore never touches.
        var background = bitmap.GetPixel(0, 0).ToArgb();
        for (var x = 0; x < bitmap.Width; x++)
        {
            if (bitmap.GetPixel(x, 0).ToArgb() != background) return true;
            if (bitmap.GetPixel(x, bitmap.Height - 1).ToArgb() != background) return true;
        }
        for (var y = 0; y < bitmap.Height; y++)
        {
            if (bitmap.GetPixel(0, y).ToArgb() != background) return true;
            if (bitmap.GetPixel(bitmap.Width - 1, y).ToArgb() != background) return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the object's current position, or an empty rectangle for null, which returns 1 anyway.
    /// </summary>
    public static int CalculateArrowMarginPixels(IPtObj? obj, int viewport)
    {
        return CalculateArrowMarginPixels(obj, obj?.Position ?? Rectangle.Empty, viewport);
    }

    public static int CalculateArrowMarginPixels(IPtObj? obj, Rectangle positionLp, int viewport)
    {
        // Only polygon objects get an arrow-aware margin. Rectangles, objects without a draw
        // property and non-positive viewports get the 1 px minimum.
        if (obj is not IPolyObj || viewport <= 0) return 1;
        var prop = obj.GetDrawProperty();
        if (prop is null) return 1;

        var miterLimit = 2.5;
        // The pen width is scaled by 2.5, the same factor used by the viewport and minimum-pen
        // calculations.
        var penWidthLp = (prop.PenWidth * miterLimit);
        var marginLp = CalculateArrowMarginLp(positionLp, prop, penWidthLp);
        var marginPx = marginLp * viewport / 720d;
        // The result is rounded up and never below 1; for example, 81.25 units at viewport 26
        // gives ceil(2.93) = 3 px.
        return Math.Max(1, (int)Math.Ceiling(marginPx));
    }

    /// <summary>
    /// Takes the largest of three values: the scaled pen width, each arrow's half width, and how
    /// far each arrow's length exceeds the shape diagonal plus one pen width. Example: pen 25
    /// units, a large arrow (length 106.25, half width 50) and a 30 x 40 shape (diagonal 50) give
    /// max(25, 50, 56.25 + 25) = 81.25.
    /// </summary>
    private static double CalculateArrowMarginLp(Rectangle positionLp, DrawProperty property, double penWidthLp)
    {
        var diagonalLp = Math.Sqrt(positionLp.Width * positionLp.Width + positionLp.Height * positionLp.Height);
        var marginLp = penWidthLp;
        foreach (var edgeStyle in new[] { property.ArrowBgn, property.ArrowEnd })
        {
            var arrowLengthLp = penWidthLp * GetArrowLengthPenWidthRatio(edgeStyle);
            var arrowHalfWidthLp = penWidthLp * GetArrowHalfWidthPenWidthRatio(edgeStyle);
            var protrusionLp = Math.Max(0, arrowLengthLp - diagonalLp);
            marginLp = Math.Max(marginLp, Math.Max(arrowHalfWidthLp, protrusionLp + penWidthLp));
        }
        return marginLp;
    }

    /// <summary>
    /// 矢印の全長を、EdgeStyle ごとのペン幅に対する比率で返す
    /// </summary>
    private static double GetArrowLengthPenWidthRatio(EdgeStyle edgeStyle)
    {
        // Edge styles other than the three arrows give 0, so they add no length and no protrusion.
        return edgeStyle switch
        {
            EdgeStyle.Arrow1 => SmallArrowLengthPenWidthRatio,
            EdgeStyle.Arrow2 => MediumArrowLengthPenWidthRatio,
            EdgeStyle.Arrow3 => LargeArrowLengthPenWidthRatio,
            _ => 0
        };
    }

    /// <summary>
    /// 矢印の半幅を、EdgeStyle ごとのペン幅に対する比率で返す
    /// </summary>
    private static double GetArrowHalfWidthPenWidthRatio(EdgeStyle edgeStyle)
    {
        return edgeStyle switch
        {
            EdgeStyle.Arrow1 => SmallArrowHalfWidthPenWidthRatio,
            EdgeStyle.Arrow2 => MediumArrowHalfWidthPenWidthRatio,
            EdgeStyle.Arrow3 => LargeArrowHalfWidthPenWidthRatio,
            _ => 0
        };
    }

    public static int CalculateShapeViewport(Rectangle positionLp, double boxWidthDip, double boxHeightDip)
    {
        return CalculateShapeViewport(positionLp, boxWidthDip, boxHeightDip, null);
    }

    /// <summary>
    /// The viewport is the number of pixels per 720 logical units that fits the render size into
    /// the box on both axes. A property adds the arrow margin on every side. Example at 96 DPI: a
    /// 52 x 52 box and a 1440 x 720 shape give min(26, 52) = 26.
    /// </summary>
    public static int CalculateShapeViewport(Rectangle positionLp, double boxWidthDip, double boxHeightDip, DrawProperty? property)
    {
        var screenDpi = ScaleHelper.CurrentScreenDpi();
        var boxWidthPx = ToPixels(boxWidthDip, screenDpi.X);
        var boxHeightPx = ToPixels(boxHeightDip, screenDpi.Y);

        // Zero or negative extents are clamped to 1, so the division below stays finite.
        var renderWidthLp = Math.Max(1d, positionLp.Width);
        var renderHeightLp = Math.Max(1d, positionLp.Height);
        if (property is not null)
        {
            var miterLimit = 2.5;
            var marginLp = CalculateArrowMarginLp(positionLp, property, property.PenWidth * miterLimit);
            renderWidthLp += marginLp * 2;
            renderHeightLp += marginLp * 2;
        }

        var viewportForWidth = boxWidthPx * 720d / renderWidthLp;
        var viewportForHeight = boxHeightPx * 720d / renderHeightLp;
        return ToViewport(Math.Min(viewportForWidth, viewportForHeight));
    }

    /// <summary>
    /// 線幅が描画されなくならない最小値を返す
    /// 小さい図形はプレビュー座標では線幅が0に近くなるので小さい図形は線幅を強制的に広げる
    /// </summary>
    public static int CalculateMinPenWidth(int viewport, int originalPenWidth)
    {
        if (viewport <= 0)
        {
            return originalPenWidth;
        }

        var screenDpi = ScaleHelper.CurrentScreenDpi();
        var oneDipWidthPx = ToPixels(MinLineThicknessDip, screenDpi.X);
        var miterLimit = 2.5;
        // Finds the smallest pen whose 2.5-scaled width covers one DIP in pixels. For example, at
        // 96 DPI and viewport 26, ceil(720 / 65) = 12; a wider original pen is kept.
        var minPenUnits = (int)Math.Ceiling(oneDipWidthPx * 720d / (miterLimit * viewport));
        return Math.Max(originalPenWidth, minPenUnits);
    }
    
    private static double ToPixels(double dip, int screenDpi)
    {
        // For example, 52 DIP at 144 DPI gives 78 px.
        return dip * screenDpi / 96d;
    }

    private static int ToViewport(double value)
    {
        // Rounds to the nearest integer and clamps to at least 1, so later divisions by the
        // viewport never hit zero.
        return (int)Math.Max(1, Math.Round(value));
    }

    /// <summary>
    /// Flips inverted extents; for example, X 100 with Width -40 becomes Left 60, Right 100. A
    /// rectangle with non-negative size is returned unchanged.
    /// </summary>
    private static Rectangle Normalize(Rectangle rect)
    {
        if (rect.Width >= 0 && rect.Height >= 0)
        {
            return rect;
        }

        return Rectangle.FromLTRB(
            Math.Min(rect.Left, rect.Right),
            Math.Min(rect.Top, rect.Bottom),
            Math.Max(rect.Left, rect.Right),
            Math.Max(rect.Top, rect.Bottom));
    }
}
