/*
 * Reports the main window's DPI as pixels per inch divided by the WPF scale on each axis, and
 * returns 96 by 96 whenever reading it throws, for instance when Application.Current is null.
 */
using System.Windows;
using System.Windows.Media;

namespace LbxViewBase.Wpf.Models;

public class Dpi
{
    public int X;
    public int Y;
}

public static class ScaleHelper
{
    public static Dpi CurrentScreenDpi()
    {
        try
        {
            var dpiScale = CurrentDisplayDpi();
            return new Dpi
            {
                X = (int)(dpiScale.PixelsPerInchX / dpiScale.DpiScaleX),
                Y = (int)(dpiScale.PixelsPerInchY / dpiScale.DpiScaleY)
            };
        }
        catch
        {
            return new Dpi { X = 96, Y = 96 };
        }
    }

    private static DpiScale CurrentDisplayDpi() => VisualTreeHelper.GetDpi(Application.Current.MainWindow);
}
