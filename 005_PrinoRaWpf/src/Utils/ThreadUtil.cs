/*
 * Runs an action on the UI dispatcher thread: directly if already there, otherwise through a
 * blocking Dispatcher.Invoke.
 */
using System.Windows;

namespace PrinoRa.Wpf.Utils;

public static class ThreadUtil
{
    public static void OnMainThread(Action action)
    {
        if (Application.Current.Dispatcher.CheckAccess())
        {
            action.Invoke();
        }
        else
        {
            Application.Current.Dispatcher.Invoke(() => { action.Invoke(); });
        }
    }
}
