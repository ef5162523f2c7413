/*
 * Exposes construction of the internal LbxViewRenderer, returning it only through the
 * ILbxViewRenderer interface.
 */
using LibLbx;

namespace LbxViewBase.Wpf.Models
{
  public class LbxViewRendererFactory
  {
    public static ILbxViewRenderer Create(ILbx lbx, IPtCanvas canvas, ILbxObjectHandler lbxObjectHandler)
    {
      return new LbxViewRenderer(lbx, canvas, lbxObjectHandler);
    }
  }
}
