/*
 * Wraps the engine's arrange object as an IArrangeObj, adding only a typed handle to what PtObj
 * holds.
 */
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class ArrangeObj : PtObj, IArrangeObj
  {
    internal lbxcore.IArrangeObj arrange;

    public ArrangeObj(lbxcore.IArrangeObj arrangeObj)
      : base(arrangeObj)
    {
      arrange = arrangeObj;
    }
  }
}
