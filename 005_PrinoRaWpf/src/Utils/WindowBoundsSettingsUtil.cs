/*
 * Saves and restores the size and maximised state of the home and edit windows through
 * IApplicationInfoService. Saving reads the active window, or the last window in the application's
 * list when none is active. Restoring applies the stored bounds to the last window in that list.
 * It clamps width and height to the work area and centres the window on its owner.
 */
using System.Windows;

using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Views;

namespace PrinoRa.Wpf.Utils;

public class WindowBoundsSettingsUtil
{
    public static void SaveWindowBounds(IApplicationInfoService service)
    {
        var windows = Application.Current?.Windows.OfType<Window>();
        var lastActiveWindow = windows?.FirstOrDefault(w => w.IsActive);
        lastActiveWindow ??= windows?.Last();

        if (lastActiveWindow == null)
        {
            return;
        }

        // Only size and the maximised flag are stored. Position is not, since restored windows are
        // centred on their owner.
        var info = new WindowBoundsInfo
        {
            Maximized = lastActiveWindow.WindowState == WindowState.Maximized,
            Width = lastActiveWindow.Width,
            Height = lastActiveWindow.Height,
        };

        // Windows that are neither HomeView nor MainView are not saved.
        if (lastActiveWindow is HomeView)
        {
            service.AddOrChangeHomeWindowBoundsInfo(info);
            return;
        }

        if (lastActiveWindow is MainView)
        {
            service.AddOrChangeEditWindowBoundsInfo(info);
        }
    }

    public static void RecoverWindowBounds(IApplicationInfoService service)
    {
        var lastOpenedWindow = Application.Current?.Windows.OfType<Window>().Last();

        WindowBoundsInfo? info = null;

        if (lastOpenedWindow is HomeView)
        {
            info = service.GetHomeWindowBoundsInfo();
        }
        else if (lastOpenedWindow is MainView)
        {
            info = service.GetEditWindowBoundsInfo();
        }

        if (info != null)
        {
            // Clamping keeps a size saved on a larger screen inside the current work area, so a
            // width of 2000 on a 1920-wide work area becomes 1920.
            if (info.Width > SystemParameters.WorkArea.Width)
            {
                info.Width = SystemParameters.WorkArea.Width;
            }
            if (info.Height > SystemParameters.WorkArea.Height)
            {
                info.Height = SystemParameters.WorkArea.Height;
            }
        }

        SetWindowBoundsInfo(lastOpenedWindow, info);
    }

    private static void SetWindowBoundsInfo(Window? window, WindowBoundsInfo? info)
    {
        if (window == null)
        {
            return;
        }

        // The startup location is set even without stored bounds. It only takes effect if this
        // runs before the window is shown.
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

        if (info == null)
        {
            return;
        }

        window.Width = info.Width;
        window.Height = info.Height;

        // Width and height are set before maximising, so they become the size the window returns
        // to when restored.
        if (info.Maximized)
        {
            window.WindowState = WindowState.Maximized;
        }
    }
}
