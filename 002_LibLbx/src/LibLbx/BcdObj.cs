using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class BcdObj : PtObj, IBarcodeObj
  {
    /// <summary>
    /// Native pointer to the engine's barcode object.
    /// </summary>
    internal unsafe lbxcore.IBcdObj* barcode;
  }
}
