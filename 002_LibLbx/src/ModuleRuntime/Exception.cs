/*
 * An internal exception type that shares its name with System.Exception, so an unqualified
 * Exception inside this namespace means this class. It adds only the usual constructors; the
 * protected one rebuilds an instance during deserialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Runtime.Versioning;

namespace ModuleRuntime
{
  [Serializable()]
  internal class Exception : System.Exception
  {
    protected Exception(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public Exception(string message, System.Exception innerException)
      : base(message, innerException)
    {
    }

    public Exception(string message)
      : base(message)
    {
    }
  }
}
