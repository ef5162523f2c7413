using System;
using System.Drawing;
using System.IO;

namespace LibLbx
{
    /// <summary>Label files drawn into images.</summary>
    public static class Imaging
    {
        /// <summary>
        /// The sheet of the label file drawn through the canvas's mapping onto the back colour, as a PNG stream.
        /// </summary>
        public static MemoryStream LbxToStream(string lbxPath, DrawFlag drawFlag, IPtCanvas canvas, Color backColor)
        {
            using var lbx = LbxFactory.CreateFromPath(lbxPath);
            var sheet = Rectangle.Empty;
            lbx.GetSheetRect(ref sheet, true);
            var device = PtCanvas.Native(canvas).ToDevice(sheet);
            canvas.Attach(IntPtr.Zero, new RectangleF(0, 0, device.Right, device.Bottom), backColor);
            lbx.Draw(canvas, sheet, (uint)drawFlag);
            return new MemoryStream(PtCanvas.Native(canvas).Target.ToPng());
        }
    }
}
