/*
 * Runs a long operation passed in as an Action. Scheduling and progress display are left to the
 * implementation.
 */
using System;

namespace LbxViewBase.Wpf.Services
{
    public interface IHeavyProcessService
    {
        void DoHeavyProcess(Action action);
    }
}
