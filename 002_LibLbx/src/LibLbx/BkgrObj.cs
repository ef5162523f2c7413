/*
 * Wraps the engine's background object. Its settings go in and out as one BackgroundProperty under
 * the key "Background", and setting them marks the object modified; both getters read that same
 * stored property.
 */
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** BkgrObj *********/
  internal sealed class BkgrObj : PtObj, IBackgroundObj
  {
    internal lbxcore.IBkgrObj bkgr;

    public BkgrObj(lbxcore.IBkgrObj bkgrObj)
      : base(bkgrObj)
    {
      bkgr = bkgrObj;
    }

    public void SetBackgroundProperty(BackgroundProperty properties)
    {
      bkgr.Set("Background", properties);
      Modified();
    }

    public BackgroundProperty GetBackgroundProperty()
    {
      return GetBackgroundProperty(true);
    }

    public BackgroundProperty GetBackgroundProperty(bool isContainingImageData)
    {
      return bkgr.Get<BackgroundProperty>("Background");
    }
  }
}
