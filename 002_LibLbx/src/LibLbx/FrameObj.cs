/*
 * Wraps the engine's frame object. Its settings live under "Frame", and each size it reports or
 * draws follows one border width worked out from the category and index.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class FrameObj : PtObj, IFrameObj
  {
    internal lbxcore.IFrameObj frame;

    public FrameObj(lbxcore.IFrameObj frameObj)
      : base(frameObj)
    {
      frame = frameObj;
    }

    public void SetFrameProperty(FrameProperty properties)
    {
      frame.Set("Frame", properties);
      Modified();
    }

    public FrameProperty GetFrameProperty() => frame.Get<FrameProperty>("Frame");

    /// <summary>
    /// The catalogue count under "frame:&lt;category number&gt;" less one, or -1 when that key is
    /// absent.
    /// </summary>
    public int GetMaxIndex(FrameCategory category) => printsdk.Catalogue.Parts.GetValueOrDefault("frame:" + (int)category) - 1;

    /// <summary>A part is drawn as its box with the border width the category and index give.</summary>
    public void DrawPart(IPtCanvas canvas, Rectangle rect, FrameCategory category, int index)
    {
      var c = PtCanvas.Native(canvas);
      int border = Border(category, index);
      c.Frame(rect, frame.PenColor);
      c.Frame(Rectangle.Inflate(rect, -border, -border), frame.PenColor);
    }

    public Rectangle GetInsideRect(bool isDetail)
    {
      var p = GetFrameProperty();
      // The stored Style serves as the index, and the inside rectangle is Position shrunk by the
      // border on every side.
      int border = Border(p.Category, p.Style);
      return Rectangle.Inflate(Position, -border, -border);
    }

    public Size GetBasicSize(FrameCategory category, int index) => new Size(4 * Border(category, index), 4 * Border(category, index));

    /// <summary>
    /// 36 per category step plus 6 per index: Thin (0) with index 0 gives 36, and Thick (1) with
    /// index 2 gives 84.
    /// </summary>
    static int Border(FrameCategory category, int index) => 36 * (1 + (int)category) + 6 * index;
  }
}
