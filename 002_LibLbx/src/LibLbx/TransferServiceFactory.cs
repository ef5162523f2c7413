using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /// <summary>
  /// Declares no members.
  /// </summary>
  public class TransferServiceFactory
  {
  }
}
