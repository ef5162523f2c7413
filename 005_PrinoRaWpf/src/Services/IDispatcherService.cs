/*
 * Contract for running an action on the WPF dispatcher at a chosen DispatcherPriority.
 */
using System.Windows.Threading;

namespace PrinoRa.Wpf.Services;
public interface IDispatcherService
{
    void DispatcherInvoke(Action action, DispatcherPriority priority);
}
