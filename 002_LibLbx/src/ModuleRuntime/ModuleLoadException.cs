/*
 * A serializable exception for a module that failed to load, with the usual constructors.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace ModuleRuntime
{
  [Serializable()]
  internal class ModuleLoadException : System.Exception
  {
    /// <summary>
    /// Text for a second exception that occurs after the primary one has already made the load
    /// fail.
    /// </summary>
    public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

    protected ModuleLoadException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public ModuleLoadException(string message, System.Exception innerException)
      : base(message, innerException)
    {
    }

    public ModuleLoadException(string message)
      : base(message)
    {
    }
  }
}
