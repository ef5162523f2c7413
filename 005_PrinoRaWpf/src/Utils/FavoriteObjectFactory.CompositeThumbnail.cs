/*
 * Combines several objects into one PNG thumbnail. Each position is normalized and all are unioned
 * into one bounding box, which is scaled so its longer side reaches the target size. Each object's
 * own thumbnail is then drawn at its offset inside that box on a DrawingVisual, and the visual is
 * rendered to a bitmap and encoded.
 */
using LibLbx;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Utils
{
    internal static partial class FavoriteObjectFactory
    {
        /// <summary>
        /// 複数オブジェクトを1枚に合成したサムネイル PNG を Base64 文字列で返します。
        /// Each object's own thumbnail is drawn at its place within the union of the positions, scaled
        /// so that the longer side is <see cref="CompositeThumbnailTargetPixels"/>.
        /// </summary>
        private static string? GenerateCompositeThumbnail(IPtObj[] objs)
        {
            // Positions can have negative width or height, and the union needs positive sizes.
            var rects = objs.Select(o => NormalizeRect(o.Position)).ToArray();
            // Aggregate without a seed throws on an empty array, so objs must not be empty.
            var bounds = rects.Aggregate(System.Drawing.Rectangle.Union);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return null;
            }

            double scale = CompositeThumbnailTargetPixels / Math.Max(bounds.Width, bounds.Height);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                for (int i = 0; i < objs.Length; i++)
                {
                    // A floor of one pixel keeps very thin objects drawable.
                    var width = Math.Max(1, rects[i].Width * scale);
                    var height = Math.Max(1, rects[i].Height * scale);
                    using var stream = ObjectThumbnailRenderer.CreateThumbnailStream(objs[i], width, height);
                    if (stream is null)
                    {
                        continue;
                    }
                    var image = SaveBitmapUtil.GenerateBitmapPreview(stream);
                    if (image is null || image.PixelWidth == 0)
                    {
                        continue;
                    }
                    // Offsets are measured from the box's top-left corner, so the leftmost and
                    // topmost objects start at zero.
                    dc.DrawImage(image, new Rect((rects[i].X - bounds.X) * scale, (rects[i].Y - bounds.Y) * scale, width, height));
                }
            }

            // Rounding up keeps a fractional last pixel from being clipped, and 96 DPI makes one
            // unit equal one pixel.
            var target = new RenderTargetBitmap(
                Math.Max(1, (int)Math.Ceiling(bounds.Width * scale)),
                Math.Max(1, (int)Math.Ceiling(bounds.Height * scale)),
                96, 96, PixelFormats.Pbgra32);
            target.Render(visual);
            return EncodePng(BitmapFrame.Create(target));
        }

        /// <summary>
        /// A rectangle at X=10 with Width=-4 becomes X=6 with Width=4.
        /// </summary>
        private static System.Drawing.Rectangle NormalizeRect(System.Drawing.Rectangle r) =>
            new(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Abs(r.Width), Math.Abs(r.Height));
    }
}
