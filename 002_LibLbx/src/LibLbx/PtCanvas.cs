/*
 * Wraps an engine canvas. Attach sets the device handle and, when given a rectangle, a fresh
 * raster for the engine to draw into. The Set… methods store mapping values in the Win32 manner,
 * each returning the value it replaces, and Dispose drops the raster.
 */
using System;
using System.Drawing;

namespace LibLbx
{
    /// <summary>
    /// A drawing target with a Windows-style mapping of logical units to device pixels. The engine
    /// draws into its own buffer for the device it is attached to.
    /// </summary>
    internal sealed class PtCanvas : IPtCanvas
    {
        internal lbxcore.IPtCanvas canvas;

        public PtCanvas(lbxcore.IPtCanvas ptCanvas)
        {
            canvas = ptCanvas;
        }

        /// <summary>The engine canvas; without a canvas the drawing goes nowhere.</summary>
        internal static lbxcore.IPtCanvas Native(IPtCanvas canvas) => (canvas as PtCanvas)?.canvas ?? new lbxcore.IPtCanvas();

        public bool Attach(IntPtr hdc, RectangleF rect, Color backgroundColor)
        {
            canvas.Hdc = hdc;
            // The size is rounded up and kept at least 1×1, and the origin is ignored: 10.2 by 0
            // becomes an 11×1 raster filled with the background.
            canvas.Target = new lbxcore.Raster(Math.Max(1, (int)Math.Ceiling(rect.Width)), Math.Max(1, (int)Math.Ceiling(rect.Height)), backgroundColor.ToArgb());
            return true;
        }

        public bool Attach(IntPtr hdc)
        {
            canvas.Hdc = hdc;
            canvas.Target = null;
            // Any earlier raster is dropped; the result is false only for a zero handle.
            return hdc != IntPtr.Zero;
        }

        public IntPtr Detach()
        {
            var hdc = canvas.Hdc;
            // Only the handle is cleared, and the raster stays attached.
            canvas.Hdc = IntPtr.Zero;
            return hdc;
        }

        public Size SetWindowExt(int cx, int cy)
        {
            var old = canvas.WindowExt;
            // A zero extent is stored as 1, so SetWindowExt(0, 5) keeps 1×5; viewport extents are
            // stored as given.
            canvas.WindowExt = new Size(cx == 0 ? 1 : cx, cy == 0 ? 1 : cy);
            return old;
        }

        public Point SetWindowOrg(int x, int y)
        {
            var old = canvas.WindowOrg;
            canvas.WindowOrg = new Point(x, y);
            return old;
        }

        public Size SetViewportExt(int cx, int cy)
        {
            var old = canvas.ViewportExt;
            canvas.ViewportExt = new Size(cx, cy);
            return old;
        }

        public Point SetViewportOrg(int x, int y)
        {
            var old = canvas.ViewportOrg;
            canvas.ViewportOrg = new Point(x, y);
            return old;
        }

        public IPtCanvas.MappingMode SetMapMode(IPtCanvas.MappingMode mapMode)
        {
            var old = (IPtCanvas.MappingMode)canvas.Mode;
            canvas.Mode = (int)mapMode;
            return old;
        }

        public Rectangle CaretRect => canvas.ToDevice(canvas.Caret);
        public Rectangle LpCaretRect => canvas.Caret;

        public bool FillRect(RectangleF rect, Color color)
        {
            // Each coordinate is rounded to the nearest integer, so (0.4, 2.6, 9.7, 3.2) fills (0,
            // 3, 10, 3); the result is always true.
            canvas.Fill(Rectangle.Round(rect), color.ToArgb());
            return true;
        }

        public void Dispose()
        {
            // The handle is left in place, and only the raster is dropped.
            canvas.Target = null;
        }
    }
}
