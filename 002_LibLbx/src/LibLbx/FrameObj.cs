using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class FrameObj : PtObj, IFrameObj
  {
    /// <summary>
    /// Native pointer to the engine's frame object.
    /// </summary>
    internal unsafe lbxcore.IFrameObj* frame;
  }
}
