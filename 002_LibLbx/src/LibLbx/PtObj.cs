/*
 * Wraps engine label objects in library objects and forwards the public IPtObj calls to the engine
 * object each one holds. A wrapper stores itself in its engine object's Tag, so Wrap hands back
 * the same wrapper for the same engine object and only builds a new one, chosen by the object's
 * kind, on first use. Wrap also attaches the document, and setters and moves then flag that
 * document modified through Modified. Handle numbers 1 to 8 name the corners and edge midpoints
 * row by row (1 to 3 top, 4 and 5 middle, 6 to 8 bottom), and GetHandle, Resized, HitTest and
 * GetShiftPoint all share that numbering. Property bags are read and written by name through the
 * engine's Get and Set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace LibLbx
{
    /// <summary>
    /// Base of the object wrappers: each wraps one engine object, and one wrapper stands for one
    /// engine object, so callers may compare them by reference.
    /// </summary>
    internal class PtObj : IPtObj
    {
        /// <summary>
        /// The engine object every member reads and writes; set once by the constructor.
        /// </summary>
        internal lbxcore.IPtObj ptobj;
        /// <summary>
        /// The owning document, set by Wrap and null until then, so Modified does nothing for a
        /// wrapper built directly.
        /// </summary>
        internal lbxcore.ILbx lbx;

        public PtObj(lbxcore.IPtObj ptObj)
        {
            ptobj = ptObj;
            // This back-link lets Wrap find this wrapper again instead of building a second one
            // for the same engine object.
            ptobj.Tag = this;
        }

        /// <summary>The wrapper of an engine object, made on first use by the object's kind.</summary>
        internal static PtObj Wrap(lbxcore.IPtObj obj, lbxcore.ILbx doc)
        {
            if (obj == null) return null;
            // Tag is checked first, so only the first call builds a wrapper; switch arms are tried
            // in order, so an engine object matching several interfaces gets the first listed
            // kind, and one matching none gets UnknownPtObj.
            var wrapper = obj.Tag as PtObj ?? obj switch
            {
                lbxcore.IArrangeObj o => new ArrangeObj(o),
                lbxcore.ITextObj o => new TextObj(o),
                lbxcore.IBcdObj o => new BcdObj(o),
                lbxcore.IGrpObj o => new GrpObj(o),
                lbxcore.ICableObj o => new CableObj(o),
                lbxcore.ITableObj o => new TableObj(o),
                lbxcore.IPolyObj o => new PolyObj(o),
                lbxcore.IBitmapObj o => new BitmapObj(o),
                lbxcore.IBkgrObj o => new BkgrObj(o),
                lbxcore.ICalendarObj o => new CalendarObj(o),
                lbxcore.IClipartObj o => new ClipartObj(o),
                lbxcore.IDateTimeObj o => new DateTimeObj(o),
                lbxcore.IFrameObj o => new FrameObj(o),
                lbxcore.IRectObj o => new RectObj(o),
                lbxcore.ISymbolObj o => new SymbolObj(o),
                lbxcore.IPictObj o => new PictObj(o),
                lbxcore.IMontageObj o => new MontageObj(o),
                _ => new UnknownPtObj(obj),
            };
            // Set on every call, including for an existing wrapper, so the document passed last is
            // the one Modified flags.
            wrapper.lbx = doc;
            return wrapper;
        }

        /// <summary>
        /// ToArray runs the wrapping at once; null entries stay null in the array.
        /// </summary>
        internal static IPtObj[] Wrap(IEnumerable<lbxcore.IPtObj> objects, lbxcore.ILbx doc) => objects.Select(o => (IPtObj)Wrap(o, doc)).ToArray();

        /// <summary>
        /// The cast needs a wrapper made by this library; any other IPtObj implementation throws
        /// InvalidCastException.
        /// </summary>
        internal static lbxcore.IPtObj Native(IPtObj obj) => ((PtObj)obj).ptobj;

        public Rectangle Position => ptobj.Position;

        public string ObjectName
        {
            get => ptobj.Name;
            set { ptobj.Name = value ?? ""; Modified(); }
        }

        public virtual string Text
        {
            get => ptobj.Text;
            set { ptobj.Text = value ?? ""; Modified(); }
        }

        public LinkStatus LinkState => (LinkStatus)ptobj.LinkState;
        public int LinkId => ptobj.LinkId;
        /// <summary>
        /// True when the stored merge field style is anything but the empty string.
        /// </summary>
        public bool IsDbMerge => GetDbMergeProperty().MergeFieldStyle != "";
        /// <summary>
        /// Only the presence of the "Numbering" key counts, whatever value it holds.
        /// </summary>
        public bool IsNumbering => ptobj.Props.ContainsKey("Numbering");
        /// <summary>
        /// Each read fetches the whole Extra bag just to check the lock flag.
        /// </summary>
        public bool CanMove => !GetExtraProperty().LockMove;
        public bool CanEdit => !GetExtraProperty().LockEdit;

        public Color PenColor
        {
            // The engine keeps colours as packed ARGB ints; FromArgb and ToArgb convert both ways,
            // alpha included.
            get => Color.FromArgb(ptobj.PenColor);
            set { ptobj.PenColor = value.ToArgb(); Modified(); }
        }

        public Color BrushColor
        {
            get => Color.FromArgb(ptobj.BrushColor);
            set { ptobj.BrushColor = value.ToArgb(); Modified(); }
        }

        public Color BackgroundColor
        {
            get => Color.FromArgb(ptobj.BackColor);
            set { ptobj.BackColor = value.ToArgb(); Modified(); }
        }

        protected void Modified()
        {
            // Only raises the document's flag; nothing here clears it.
            if (lbx != null) lbx.Modified = true;
        }

        /// <summary>Moves by the offset; true when the object's position changed.</summary>
        public bool MoveTo(int dx, int dy)
        {
            // Position is a Rectangle value, so this keeps the old box for the comparison below.
            var before = ptobj.Position;
            ptobj.MoveBy(dx, dy);
            // The document is flagged even when the move leaves the box where it was.
            Modified();
            return ptobj.Position != before;
        }

        public void MoveTo(Rectangle rect)
        {
            ptobj.MoveTo(rect);
            Modified();
        }

        /// <summary>Callers pass the rounded-corner handle here; only a rounded rectangle takes it (RectObj), other boxes stay.</summary>
        public virtual void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point)
        {
            // This handle is dropped here so that only an override (RectObj) acts on it; every
            // other handle resizes with Select mode and no ctrl.
            if (handle != HandleNumber.CenterPointForRoundedCorners) MoveHandleTo(canvas, handle, point, SelectMode.Select, false);
        }

        public virtual void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point, SelectMode mode, bool isCtrlDown)
        {
            // Subclasses that override Resized-based moving (TableObj) still reach this for
            // ordinary box handles.
            MoveTo(Resized(handle, point, isCtrlDown));
        }

        /// <summary>
        /// The box with the handle dragged to the point; with ctrl the opposite side moves too. The
        /// Center handle, by which a new shape is dragged out, spans the box from its location.
        /// </summary>
        protected Rectangle Resized(HandleNumber handle, Point point, bool isCtrlDown)
        {
            var r = Position;
            int l = r.Left, t = r.Top, rt = r.Right, b = r.Bottom;
            int h = (int)handle;
            // Dragging out from (10,10) to (50,30) gives a 40 by 20 box at (10,10); the size is
            // the point's offset from the location and is not normalised here.
            if (handle == HandleNumber.Center) return new Rectangle(r.X, r.Y, point.X - r.X, point.Y - r.Y);
            // cx and cy are twice the centre, so the mirrored edge is cx minus the dragged one:
            // box 0 to 100, left handle to 10 with ctrl gives right edge 90.
            int cx = r.Left + r.Right, cy = r.Top + r.Bottom;
            if (h == 1 || h == 4 || h == 6) { l = point.X; if (isCtrlDown) rt = cx - l; }
            if (h == 3 || h == 5 || h == 8) { rt = point.X; if (isCtrlDown) l = cx - rt; }
            if (h == 1 || h == 2 || h == 3) { t = point.Y; if (isCtrlDown) b = cy - t; }
            if (h == 6 || h == 7 || h == 8) { b = point.Y; if (isCtrlDown) t = cy - b; }
            // Min and Max normalise the box, so dragging an edge past the opposite one flips it
            // instead of giving a negative size.
            return Rectangle.FromLTRB(Math.Min(l, rt), Math.Min(t, b), Math.Max(l, rt), Math.Max(t, b));
        }

        public virtual Point GetHandle(HandleNumber handle)
        {
            var r = Position;
            int h = (int)handle;
            // Handles 2 and 7 take the horizontal middle, 4 and 5 the vertical middle; any other
            // number, such as 9, gives the centre. Box (0,0,100,50), handle 5 gives (100,25).
            int x = h == 1 || h == 4 || h == 6 ? r.Left : h == 3 || h == 5 || h == 8 ? r.Right : r.Left + r.Width / 2;
            int y = h == 1 || h == 2 || h == 3 ? r.Top : h == 6 || h == 7 || h == 8 ? r.Bottom : r.Top + r.Height / 2;
            return new Point(x, y);
        }

        /// <summary>The point moved so that dragging the corner handle keeps the box's aspect ratio.</summary>
        public Point GetShiftPoint(HandleNumber handle, Point point, SelectMode mode, Rectangle rect)
        {
            int h = (int)handle;
            // Edge handles, other numbers and a box with no width or height return the point
            // unchanged, which also keeps the divisions below from dividing by zero.
            if (rect.Width == 0 || rect.Height == 0 || (h != 1 && h != 3 && h != 6 && h != 8)) return point;
            // The anchor is the corner opposite the dragged one, which stays fixed while the box
            // scales.
            var anchor = new Point(h == 1 || h == 6 ? rect.Right : rect.Left, h == 1 || h == 3 ? rect.Bottom : rect.Top);
            // The larger of the two ratios wins: box 100 by 50 anchored at (0,0), point (60,40)
            // gives ratios 0.6 and 0.8, scale 0.8, result (80,40).
            double scale = Math.Max(Math.Abs(point.X - anchor.X) / (double)rect.Width, Math.Abs(point.Y - anchor.Y) / (double)rect.Height);
            // A zero offset counts as positive, so a point level with the anchor still scales
            // toward the right or bottom.
            return new Point(anchor.X + Math.Sign(point.X - anchor.X == 0 ? 1 : point.X - anchor.X) * (int)(rect.Width * scale),
                anchor.Y + Math.Sign(point.Y - anchor.Y == 0 ? 1 : point.Y - anchor.Y) * (int)(rect.Height * scale));
        }

        /// <summary>The handle (1 to 8) under the point, 9 inside the box, 0 elsewhere.</summary>
        public virtual int HitTest(Point point, IPtCanvas canvas, Size handleSize)
        {
            // Handles are tried in order and the first match wins, so on a box smaller than a
            // handle the lower number takes the hit.
            for (int h = 1; h <= 8; h++)
            {
                var p = GetHandle((HandleNumber)h);
                if (Math.Abs(point.X - p.X) <= handleSize.Width / 2 && Math.Abs(point.Y - p.Y) <= handleSize.Height / 2) return h;
            }
            // Handles are tested before the box, so a point on a corner handle reports the handle,
            // not the inside.
            return Position.Contains(point) ? (int)HandleNumber.Center : 0;
        }

        public void Draw(IPtCanvas canvas, DrawFlag flags)
        {
            ptobj.Draw(PtCanvas.Native(canvas));
        }

        public void DrawHandle(IPtCanvas canvas, SelectMode mode)
        {
            var c = PtCanvas.Native(canvas);
            // A round-cornered rectangle also gets handle 9, the corner-radius handle placed by
            // RectObj's GetHandle.
            for (int h = 1; h <= (this is IRectObj { Shape: RectShape.Round } ? 9 : 8); h++)
            {
                var p = GetHandle((HandleNumber)h);
                // Each handle is framed as a 40 by 40 square centred on its point, in a fixed
                // colour.
                c.Frame(new Rectangle(p.X - 20, p.Y - 20, 40, 40), unchecked((int)0xFF0078D7));
            }
        }

        public void DrawTrackerHandle(IPtCanvas canvas, HandleNumber handle, Point point, SelectMode mode, ref Rectangle rect, bool isCtrlDown)
        {
            // The box goes back to the caller through ref; the object itself is not moved here,
            // only its outline drawn in a fixed colour.
            rect = Resized(handle, point, isCtrlDown);
            PtCanvas.Native(canvas).Frame(rect, unchecked((int)0xFF808080));
        }

        /// <summary>A PNG of the object alone, at the printer resolution of its document.</summary>
        public Stream GetImageStream(DrawFlag flags)
        {
            // Without a document the image falls back to 180 by 180.
            var res = lbx?.Sheet.Resolution ?? new Size(180, 180);
            var r = Position;
            // 720 logical units span Resolution pixels, so a box 1440 wide at 180 gives 360
            // pixels; Max keeps each side at least one pixel.
            var raster = new lbxcore.Raster(Math.Max(1, r.Width * res.Width / 720), Math.Max(1, r.Height * res.Height / 720), 0);
            // The window origin at the box's location draws the object at the raster's top-left,
            // scaled by the viewport to window ratio.
            ptobj.Draw(new lbxcore.IPtCanvas { Target = raster, Mode = (int)IPtCanvas.MappingMode.Anisotropic, WindowOrg = r.Location, WindowExt = new Size(720, 720), ViewportExt = res });
            return new MemoryStream(raster.ToPng());
        }

        /// <summary>A copy with new ids that is in no document until added to one.</summary>
        public IPtObj Clone()
        {
            // Going through Wrap gives the copy the wrapper class for its kind and attaches this
            // object's document.
            return Wrap(ptobj.Clone(lbx), lbx);
        }

        public DbMergeProperty GetDbMergeProperty() => ptobj.Get<DbMergeProperty>("DbMerge");

        public void SetDbMergeProperty(DbMergeProperty properties)
        {
            ptobj.Set("DbMerge", properties);
            Modified();
        }

        public DrawProperty GetDrawProperty() => ptobj.Get<DrawProperty>("Draw");

        public void SetDrawProperty(DrawProperty properties)
        {
            ptobj.Set("Draw", properties);
            Modified();
        }

        public ExtraProperty GetExtraProperty()
        {
            var extra = ptobj.Get<ExtraProperty>("Extra");
            // The name is kept on the engine object, not in the Extra bag, so it is copied in on
            // each read.
            extra.ObjectName = ptobj.Name;
            return extra;
        }

        public void SetExtraProperty(ExtraProperty properties)
        {
            // The name is written before the bag, and a null name is stored as the empty string.
            ptobj.Name = properties.ObjectName ?? "";
            ptobj.Set("Extra", properties);
            Modified();
        }

        /// <summary>
        /// Built fresh from the engine's position and angle on each read rather than stored as a
        /// bag.
        /// </summary>
        public PosProperty GetPosProperty() => new PosProperty { Pos = ptobj.Position, Angle = ptobj.Angle };

        public void SetPosProperty(PosProperty properties)
        {
            // Moving and rotating go through the engine directly, the position first and then the
            // angle.
            ptobj.MoveTo(properties.Pos);
            ptobj.Angle = properties.Angle;
            Modified();
        }

        // Font and text settings shared by text, date-time and cable objects.
        internal FontProperty Font
        {
            get
            {
                var font = ptobj.Get<FontProperty>("Font");
                // A missing font name comes from the document's "DefaultFontSB" value, else Arial,
                // which is also used without a document; the defaults fill only the returned value
                // and are stored only if it is written back.
                font.FontName ??= lbx?.Values.GetValueOrDefault("DefaultFontSB") ?? "Arial";
                font.FontStyle ??= "Regular";
                return font;
            }
            set { ptobj.Set("Font", value); Modified(); }
        }

        internal void ChangeFont(Action<FontProperty> change)
        {
            // Read, change, write back: the write through the Font setter stores the change and
            // flags the document.
            var font = Font;
            change(font);
            Font = font;
        }

        internal TextProperty TextProp
        {
            get => ptobj.Get<TextProperty>("TextProperty");
            set { ptobj.Set("TextProperty", value); Modified(); }
        }

        internal void ChangeText(Action<TextProperty> change)
        {
            // Same read-change-write pattern as ChangeFont, over the "TextProperty" bag.
            var text = TextProp;
            change(text);
            TextProp = text;
        }
    }
}
