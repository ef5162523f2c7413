using System.Windows;
using System.Windows.Threading;

namespace PrinoRa.Wpf.Services;

public class DispatcherService : IDispatcherService
{
    /// <summary>
    /// Runs the action on the application's dispatcher and returns once it has run.
    /// </summary>
    public void DispatcherInvoke(Action action, DispatcherPriority priority)
    {
        Application.Current.Dispatcher.Invoke(action, priority);
    }
}
