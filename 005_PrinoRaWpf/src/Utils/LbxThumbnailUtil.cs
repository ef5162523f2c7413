/*
 * Works out how a label layout's thumbnail is rotated, scaled and decoded. The rotation from
 * GetThumbnailRotation tells GetPaperHeightLbxUnit which side of the sheet rectangle counts as
 * paper height. GetThumbnailScale scales very narrow or very tall paper, and
 * GetThumbnailDecodeScale caps decode size by a byte budget.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LibLbx;

namespace PrinoRa.Wpf.Utils;

public static class LbxThumbnailUtil
{
    public const double BaseScale = 0.25;

    private const double MinPaperHeightMm = 7d;
    private const double MaxPaperHeightMm = 110d;

    public static Rotation GetThumbnailRotation(ILbx? lbx)
    {
        if (lbx == null)
            return Rotation.Rotate0;

        var layoutSheet = lbx.GetLayoutSheet();
        if (layoutSheet == null)
            return Rotation.Rotate0;

        // Only portrait layouts on a model that PrinterUtil.IsPTPrinter accepts get rotated; every
        // other case stays at Rotate0.
        if (!layoutSheet.IsPortrait)
            return Rotation.Rotate0;

        if (!PrinterUtil.IsPTPrinter(lbx.CurrentModelName))
            return Rotation.Rotate0;

        return Rotation.Rotate270;
    }

    public static double GetThumbnailScale(double paperHeightMm)
    {
        // Narrow paper is enlarged: 3.5 mm gives 0.25 * (7 / 3.5) = 0.5. Zero or negative heights
        // fall through to BaseScale.
        if (0 < paperHeightMm && paperHeightMm < MinPaperHeightMm)
            return BaseScale * (MinPaperHeightMm / paperHeightMm);
        // Tall paper is shrunk: 220 mm gives 0.25 * (110 / 220) = 0.125.
        if (MaxPaperHeightMm <= paperHeightMm)
            return BaseScale * (MaxPaperHeightMm / paperHeightMm);
        
        return BaseScale;
    }

    public static double GetThumbnailDecodeScale(double displayScale, double dpiScale, long fullSizeBytes, long maxBytes)
    {
        var baseScale = Math.Min(displayScale * Math.Max(dpiScale, 1.0), 1.0);
        if (fullSizeBytes <= 0 || maxBytes <= 0)
            return baseScale;

        // Decoded bytes grow with the square of the scale. For example, displayScale 0.5 and
        // dpiScale 1.5 give 0.75, so 4,000,000 bytes estimate to 2,250,000.
        var estimatedBytes = fullSizeBytes * baseScale * baseScale;
        if (estimatedBytes <= maxBytes)
            return baseScale;

        // Over budget, the scale fits maxBytes exactly: a 1,000,000 budget gives sqrt(0.25) = 0.5.
        return Math.Sqrt(maxBytes / (double)fullSizeBytes);
    }

    public static int GetPaperHeightLbxUnit(
        System.Drawing.Rectangle sheetRect,
        Rotation thumbnailRotation)
    {
        if (thumbnailRotation == Rotation.Rotate90 ||
            thumbnailRotation == Rotation.Rotate270)
            return sheetRect.Width;

        return sheetRect.Height;
    }
}
