using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  public class PtCanvasFactory
  {
    public static IPtCanvas Create()
    {
      return new PtCanvas(new lbxcore.IPtCanvas());
    }

    /// <summary>
    /// A canvas with the names of the fonts (or font files) it should draw with.
    /// </summary>
    public static IPtCanvas Create(string font1, string font2, string font3)
    {
      return new PtCanvas(new lbxcore.IPtCanvas { Fonts = new[] { font1, font2, font3 } });
    }
  }
}
