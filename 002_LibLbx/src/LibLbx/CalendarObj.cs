/*
 * Wraps the engine's calendar object as an ICalendarObj, keeping a typed handle beside what PtObj
 * holds.
 */
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class CalendarObj : PtObj, ICalendarObj
  {
    internal lbxcore.ICalendarObj calendar;

    public CalendarObj(lbxcore.ICalendarObj calendarObj)
      : base(calendarObj)
    {
      calendar = calendarObj;
    }
  }
}
