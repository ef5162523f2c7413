using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class DateTimeObj : PtObj, IDateTimeObj
  {
    /// <summary>
    /// Native pointer to the engine's date/time object.
    /// </summary>
    internal unsafe lbxcore.IDateTimeObj* datetime;
  }
}
