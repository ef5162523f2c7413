using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** CableObj **********/
  internal sealed class CableObj : PtObj, ICableObj
  {
    internal unsafe lbxcore.ICableObj* cable;
    /// <summary>
    /// A second native view of the same cable, as a table; AsTableObj exposes it through the
    /// interface.
    /// </summary>
    private unsafe lbxcore.ITableObj* table;
  }
}
