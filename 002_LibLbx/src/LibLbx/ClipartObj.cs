using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** ClipartObj **********/
  internal sealed class ClipartObj : PtObj, IClipartObj
  {
    /// <summary>
    /// Native pointer to the engine's clipart object.
    /// </summary>
    internal unsafe lbxcore.IClipartObj* clipart;
  }
}
