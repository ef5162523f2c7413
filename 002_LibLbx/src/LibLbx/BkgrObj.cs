using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** BkgrObj *********/
  internal sealed class BkgrObj : PtObj, IBackgroundObj
  {
    /// <summary>
    /// Native pointer to the engine's background object.
    /// </summary>
    internal unsafe lbxcore.IBkgrObj* bkgr;
  }
}
