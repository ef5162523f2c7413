/*
 * A module-load exception that carries two failures: the primary one as InnerException and a later
 * one, raised while handling the first, as NestedException. The nested exception is written to
 * serialized data and read back under the name "NestedException", so GetObjectData and the
 * serialization constructor must keep that key in step. ToString prints both failures in labelled
 * sections.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;
using System.Runtime.CompilerServices;

namespace ModuleRuntime
{
  [Serializable()]
  internal class ModuleLoadExceptionHandlerException : ModuleLoadException
  {
    private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
    private System.Exception m_nestedException;

    protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      this.m_nestedException = (System.Exception) info.GetValue("NestedException", typeof (System.Exception));
      // Keeps the instance reachable until this point in the constructor.
      GC.KeepAlive(this);
    }

    public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
      : base(message, innerException)
    {
      this.NestedException = nestedException;
    }

    public System.Exception NestedException
    {
      get
      {
        return this.m_nestedException;
      }
      set
      {
        this.m_nestedException = value;
      }
    }

    public override string ToString()
    {
      // A missing inner or nested exception prints as an empty section instead of a null.
      string innerText = null;
      if (this.InnerException != null)
        innerText = this.InnerException.ToString();
      if (innerText == null)
        innerText = string.Empty;
      string nestedText = null;
      if (this.NestedException != null)
        nestedText = this.NestedException.ToString();
      if (nestedText == null)
        nestedText = string.Empty;
      // formatString takes the type, message, primary exception, then nested exception.
      string text = string.Format(formatString, new object[4]
      {
        this.GetType(),
        this.Message == null ? string.Empty : this.Message,
        innerText,
        nestedText
      });
      GC.KeepAlive(this);
      return text;
    }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      // Stored with its declared type so the serialization constructor can read it back with
      // GetValue.
      info.AddValue("NestedException", this.m_nestedException, typeof (System.Exception));
      GC.KeepAlive(this);
    }
  }
}
