/*
 * Runs registered cleanup handlers when the application domain unloads or the process exits. The
 * static constructor makes the single instance, which subscribes itself to both events. AddHandler
 * pushes handlers onto this stack, and on either event they run newest first, because a Stack
 * enumerates from its top. One static lock covers both pushing and running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Security.Permissions;
using System.Security;

namespace ModuleRuntime
{
  internal class ModuleUninitializer : Stack
  {
    private static object _lock = new object();
    internal static ModuleUninitializer _ModuleUninitializer;

    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler)
    {
      bool lockTaken = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        RuntimeHelpers.PrepareConstrainedRegions();
        // Entering inside try with lockTaken lets the finally block release the lock only if it
        // was actually taken.
        Monitor.Enter(ModuleUninitializer._lock, ref lockTaken);
        // Prepares the handler in advance so it can run within a constrained execution region at
        // unload.
        RuntimeHelpers.PrepareDelegate(handler);
        this.Push(handler);
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(ModuleUninitializer._lock);
      }
    }

    [SecurityCritical]
    static ModuleUninitializer()
    {
      ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
    }

    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
      EventHandler hEventHandler = new EventHandler(this.SingletonDomainUnload);
      AppDomain.CurrentDomain.DomainUnload += hEventHandler;
      AppDomain.CurrentDomain.ProcessExit += hEventHandler;
    }

    [PrePrepareMethod]
    [SecurityCritical]
    private void SingletonDomainUnload(object source, EventArgs arguments)
    {
      bool lockTaken = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        RuntimeHelpers.PrepareConstrainedRegions();
        Monitor.Enter(ModuleUninitializer._lock, ref lockTaken);
        IEnumerator enumerator = this.GetEnumerator();
        try
        {
          // Handlers stay on the stack after they run, and an exception from one handler stops the
          // rest from running.
          while (enumerator.MoveNext())
          {
            EventHandler current = (EventHandler) enumerator.Current;
            current(source, arguments);
          }
        }
        finally
        {
          IDisposable disposable = enumerator as IDisposable;
          if (disposable != null)
            disposable.Dispose();
        }
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(ModuleUninitializer._lock);
      }
    }
  }
}
