using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  public class RegisterdPrinter
  {
    /// <summary>
    /// Forwards the call to the native module to clear the registered printers.
    /// </summary>
    public static void Clear()
    {
      Module1.dxf();
    }
  }
}
