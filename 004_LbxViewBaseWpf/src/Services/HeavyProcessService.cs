using System;
using System.Windows.Input;

namespace LbxViewBase.Wpf.Services
{
    /// <summary>
    /// Runs the action at once on the calling thread, showing the wait cursor until it returns.
    /// Callers use the action's results right after the call, so nothing is deferred.
    /// </summary>
    public class HeavyProcessService : IHeavyProcessService
    {
        public void DoHeavyProcess(Action action)
        {
            // The cursor that was overriding before comes back afterwards, also when the action
            // throws.
            var previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                action();
            }
            finally
            {
                Mouse.OverrideCursor = previousCursor;
            }
        }
    }
}
