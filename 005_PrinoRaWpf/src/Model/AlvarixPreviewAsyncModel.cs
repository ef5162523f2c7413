/*
 * Immutable record holding five preview bitmaps, one for each print and cut combination its
 * properties name.
 */
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Model;


public record AlvarixPreviewAsyncModel(BitmapSource PrintonlyPreview, BitmapSource CutonlyPreview, BitmapSource HalfcutonlyPreview, BitmapSource PrintcutPreview, BitmapSource PrintHalfcutPreview);
