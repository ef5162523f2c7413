/*
 * Renders an LBX label into a frozen WPF preview bitmap and maps the positions of given objects
 * into that bitmap's pixel space so highlight rectangles can be drawn over it. Generate takes the
 * first cutline rectangle as the label area. CreateBitmapImage renders that area, converts it to
 * grayscale and makes it transparent. Each object's Position is then scaled by the ratio of image
 * pixels to label units.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using LibLbx;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

public static class LabelPreviewImageGenerator
{
    /// <summary>
    /// CutlineRect（カットライン調整後の全体矩形）からラベル画像を生成し、
    /// 画像ピクセル座標に変換した対象矩形情報を返す一時的モデル。
    /// 失敗時は Image=null / Overlays=空。
    /// </summary>
    /// <param name="lbx">対象 LBX</param>
    /// <param name="objs">ハイライト対象（null はスキップ）</param>
    public static (BitmapImage? Image, IReadOnlyList<OverlayRect> Overlays) Generate(ILbx lbx, IReadOnlyList<IPtObj?> objs)
    {
        Rectangle labelRect = lbx.GetCutlineRects(false).FirstOrDefault();
        // An absent or zero-sized cutline rectangle yields no image, which also keeps the scale
        // division below from running on a zero width or height.
        if (labelRect == default || labelRect.Width == 0 || labelRect.Height == 0)
        {
            return (null, Array.Empty<OverlayRect>());
        }

        BitmapImage previewImage = CreateBitmapImage(lbx, labelRect);

        // 画像はピクセル座標系: img_x = (x - sheetRect.X) * image.Width / sheetRect.Width   (Y 同様)
        double scaleX = (double)previewImage.PixelWidth / labelRect.Width;
        double scaleY = (double)previewImage.PixelHeight / labelRect.Height;

        List<OverlayRect> overlayRects = new(objs.Count);
        foreach (IPtObj? obj in objs)
        {
            if (obj == null)
            {
                // A null object still gets an all-zero entry, so overlay indices keep matching the
                // input list.
                overlayRects.Add(default);
                continue;
            }

            Rectangle r = obj.Position;
            overlayRects.Add(new OverlayRect(
                (r.X - labelRect.X) * scaleX,
                (r.Y - labelRect.Y) * scaleY,
                r.Width * scaleX,
                r.Height * scaleY));
        }

        return (previewImage, overlayRects);
    }

    private static BitmapImage CreateBitmapImage(ILbx lbx, Rectangle sheetRect)
    {
        using MemoryStream previewImageStream = lbx.GetPrintingImage(sheetRect, true);
        using MemoryStream? grayBitmapStream = SaveBitmapUtil.MakeGrayscale(lbx.IsMonoMode, previewImageStream);
        using MemoryStream transparentBitmapStream = SaveBitmapUtil.MakeTransparent(grayBitmapStream);

        BitmapImage previewImage = SaveBitmapUtil.GenerateBitmapPreview(transparentBitmapStream, System.Windows.Media.Imaging.Rotation.Rotate0);
        // Freezing makes the bitmap read-only and usable from threads other than the one that
        // created it.
        previewImage.Freeze();
        return previewImage;
    }
}

public readonly record struct OverlayRect(double Left, double Top, double Width, double Height);
