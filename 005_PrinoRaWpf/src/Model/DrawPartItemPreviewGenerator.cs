/*
 * Renders a caller-supplied drawing step into a GDI+ bitmap through a canvas attached to the
 * bitmap's device context, then turns the result into a frozen WPF BitmapSource. A single static
 * lock serializes every call, so only one rendering runs at a time.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using LibLbx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// 描画オブジェクトをビットマップに描画する処理の実装クラス
/// </summary>
public static class DrawPartItemPreviewGenerator
{
    public delegate IPtCanvas DrawPartProcess(IPtCanvas canvas);

    // GetHbitmap によって内部的に割り当てられたメモリを解放する目的でインポートする
    // ＊＊＊NOTE＊＊＊ これはWindowsの機能であるため、現状はWindowsでしか動作しない。
    [System.Runtime.InteropServices.DllImport("gdi32.dll")]
    public static extern bool DeleteObject(nint hObject);
        
    private static readonly object Locker = new();

    public static BitmapSource GeneratePreviewImage(in Bitmap bitmap, DrawPartProcess drawPartProcess)
    {
        lock (Locker)
        {
            using var g = Graphics.FromImage(bitmap);
            using var canvas = PtCanvasFactory.Create();
            canvas.Attach(g.GetHdc());
            drawPartProcess(canvas);
            canvas.Detach();
            g.ReleaseHdc();

            // The GDI bitmap handle is only needed to build the BitmapSource, so DeleteObject
            // releases it afterwards; freezing makes the image read-only so it can be used from
            // other threads.
            var hBitmap = bitmap.GetHbitmap();
            var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            bitmapSource.Freeze();

            DeleteObject(hBitmap);

            return bitmapSource;
        }
    }
}
