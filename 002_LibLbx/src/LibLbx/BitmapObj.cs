using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** BitmapObj ***********/
  internal sealed class BitmapObj : PtObj, IBitmapObj
  {
    /// <summary>
    /// Native pointer to the engine's bitmap object.
    /// </summary>
    internal unsafe lbxcore.IBitmapObj* bitmap;
  }
}
