/*
 * Supplies screen size, OS bitness and display scale from WPF system parameters and the main
 * window's DPI.
 */
using PrinoRa.Wpf.Utils;
using System;
using System.Windows;
using System.Windows.Media;
using System.Drawing;

namespace PrinoRa.Wpf.Services
{
    public class SystemParameterService : ISystemParameterService
    {
        public System.Windows.Size PrimaryScreenSize()
        {
            var width = SystemParameters.PrimaryScreenWidth;
            var height = SystemParameters.PrimaryScreenHeight;
            return new System.Windows.Size(width, height);
        }

        public bool Is64BitOS() => Environment.Is64BitOperatingSystem;


        public double DisplayScale()
        {
            double scale = 0;
            // scale stays 0 unless the delegate has run before the return. DpiScaleY is the DPI
            // divided by 96, so 144 DPI gives 1.5.
            ThreadUtil.OnMainThread(() =>
            {
                var dpiScale = VisualTreeHelper.GetDpi(Application.Current.MainWindow);
                scale = dpiScale.DpiScaleY;
            });

            return scale;
        }
    }
}
