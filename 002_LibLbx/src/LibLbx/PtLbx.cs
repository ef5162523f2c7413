/*
 * Presents an engine document (lbxcore.ILbx, held in the field lbx) through the public ILbx
 * interface, passing most calls straight to the document or to its current sheet. Public IPtObj
 * values are turned into engine objects with PtObj.Native, and results are turned back with
 * PtObj.Wrap. Settings the engine model has no field for are stored as strings in lbx.Values, most
 * of them as JSON through GetValue and SetValue. The layout helpers (align, justify, resize,
 * rotate, link, cutlines, sheets) work out new rectangles in LBX units and apply them with MoveTo
 * or MoveBy, and many editing members set lbx.Modified. Load replaces lbx, so every later call
 * acts on the loaded document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace LibLbx
{
    /// <summary>
    /// A label document: the ILbx the factories hand out, doing its work through the engine's
    /// document. Positions are in LBX units, 720 per inch.
    /// </summary>
    public sealed class PtLbx : ILbx
    {
        /// <summary>
        /// The one engine document every member works on. It is not readonly because Load swaps in
        /// the newly read document, and Sheet and both Wrap helpers then follow the new one.
        /// </summary>
        internal lbxcore.ILbx lbx;

        internal PtLbx(lbxcore.ILbx document)
        {
            lbx = document;
        }

        /// <summary>
        /// Reads the engine's current sheet on each use, so changing lbx.CurrentSheet changes which
        /// sheet every other member edits.
        /// </summary>
        lbxcore.ILayoutSheet Sheet => lbx.Sheet;
        IPtObj Wrap(lbxcore.IPtObj obj) => PtObj.Wrap(obj, lbx);
        IPtObj[] Wrap(IEnumerable<lbxcore.IPtObj> objects) => PtObj.Wrap(objects, lbx);
        /// <summary>
        /// A null collection becomes an empty list, so methods that take a selection treat null as
        /// "no objects" rather than failing here.
        /// </summary>
        static List<lbxcore.IPtObj> Native(IEnumerable<IPtObj> objects) => (objects ?? new IPtObj[0]).Select(PtObj.Native).ToList();
        /// <summary>
        /// Null when no printer model is set or the model has no paper with this id; GetMediaName,
        /// MediaColorOf and CheckMedia rely on that null.
        /// </summary>
        printsdk.PaperData Paper(int id) => lbx.Model?.Papers.FirstOrDefault(p => p.Id == id);

        /// <summary>
        /// A value missing from lbx.Values gives defaultValue. A present one is parsed as JSON with
        /// the engine's options, so it must have been written by SetValue or in the same form.
        /// </summary>
        T GetValue<T>(string name, T defaultValue) => lbx.Values.TryGetValue(name, out var s) ? JsonSerializer.Deserialize<T>(s, lbxcore.Json.Options) : defaultValue;

        void SetValue<T>(string name, T value)
        {
            // Values are stored as JSON text so GetValue can read back any type with the same
            // serializer options.
            lbx.Values[name] = JsonSerializer.Serialize(value, lbxcore.Json.Options);
            // Any stored setting counts as an edit, so the document asks to be saved.
            lbx.Modified = true;
        }

        public void Draw(IPtCanvas canvas) => Draw(canvas, Sheet.SheetRect, 0, 0);
        public void Draw(IPtCanvas canvas, Rectangle rect) => Draw(canvas, rect, 0, 0);
        public void Draw(IPtCanvas canvas, Rectangle rect, uint flags) => Draw(canvas, rect, flags, 0);

        public void Draw(IPtCanvas canvas, Rectangle rect, uint flags, uint frameFlags)
        {
            // Only the Frame bit of frameFlags reaches the engine. For example, frameFlags with
            // that bit set makes the second argument true and the engine draws the frame.
            lbx.Render(PtCanvas.Native(canvas), (frameFlags & (uint)DrawFrameFlag.Frame) != 0);
        }

        /// <summary>Draws the object fitted into the rectangle.</summary>
        public void DrawSample(IPtCanvas canvas, IPtObj obj, Rectangle rect)
        {
            // The clone is made in this document and the move and draw are applied to it, not to
            // obj, so the sample is fitted into rect without calling MoveTo on the caller's
            // object.
            var copy = PtObj.Native(obj).Clone(lbx);
            copy.MoveTo(rect);
            copy.Draw(PtCanvas.Native(canvas));
        }

        public bool ChangePrinter(string name, uint id) => lbx.ChangePrinter(name, id);
        public int CurrentPrinterId => (int)lbx.PrinterId;
        public string CurrentPrinterName => lbx.PrinterName;
        public string CurrentModelName => lbx.ModelName;
        /// <summary>
        /// Each of these three lists is empty, not null, when no printer model is set.
        /// </summary>
        public Size[] GetCurrentPrinterResolutionList() => lbx.Model?.Resolutions.ToArray() ?? new Size[0];
        public int[] GetCurrentPrinterMediaIdList() => lbx.Model?.Papers.Select(p => p.Id).ToArray() ?? new int[0];
        public string[] GetCurrentPrinterMediaNameList(bool isInch) => lbx.Model?.Papers.Select(p => isInch ? p.InchName : p.MmName).ToArray() ?? new string[0];

        public string GetMediaName(bool isInch = false)
        {
            var paper = Paper(Sheet.MediaId);
            // An unknown media id gives an empty name; isInch picks the inch name, otherwise the
            // millimetre name.
            return paper == null ? "" : isInch ? paper.InchName : paper.MmName;
        }

        public int MediaId
        {
            get => Sheet.MediaId;
            // The engine's SetMedia applies the change, so any paper-dependent sheet settings
            // follow from the engine and not from this setter.
            set => lbx.SetMedia(Sheet, value);
        }

        public MediaColor CurrentMediaColor
        {
            get => MediaColorOf(Sheet.MediaId);
            set
            {
                // The sheet keeps both colours as ARGB integers; the getter turns them into BGR
                // through MediaColorOf.
                Sheet.InkColor = value.InkColor.ToArgb();
                Sheet.PaperColor = value.PaperColor.ToArgb();
                lbx.Modified = true;
            }
        }

        /// <summary>
        /// Takes the media name from mediaId, but the ink and paper colours always come from the
        /// current sheet, whatever id is asked for.
        /// </summary>
        MediaColor MediaColorOf(int mediaId)
        {
            // Swaps the red and blue bytes and drops alpha. For example, ARGB 0xFF123456 gives
            // 0x56 << 16 | 0x3400 | 0x12 = 0x563412.
            static uint Bgr(int argb) => (uint)((argb & 0xFF) << 16 | (argb & 0xFF00) | (argb >> 16 & 0xFF));
            // Only the name and the two colours are filled; the other four strings are empty.
            return new MediaColor(Paper(mediaId)?.MmName ?? "", Bgr(Sheet.InkColor), Bgr(Sheet.PaperColor), "", "", "", "");
        }

        /// <summary>A media the printer does not take is replaced by its first one.</summary>
        public MediaColor CheckMedia(ref int mediaId)
        {
            // The id is left as it is when the printer has no model or no papers. For example, id
            // 99 on a model whose papers are 3 and 5 becomes 3, and the caller sees 3 through ref.
            if (Paper(mediaId) == null && lbx.Model?.Papers.Count > 0) mediaId = lbx.Model.Papers[0].Id;
            return MediaColorOf(mediaId);
        }

        public bool GetSheetRect(ref Rectangle sheet) => GetSheetRect(ref sheet, false);

        public bool GetSheetRect(ref Rectangle sheet, bool isReal)
        {
            // The sheet rectangle is returned whatever isReal is, and the call always reports
            // success.
            sheet = Sheet.SheetRect;
            return true;
        }

        public bool GetPrintableRect(ref Rectangle printable) => GetPrintableRect(ref printable, false);

        public bool GetPrintableRect(ref Rectangle printable, bool isReal)
        {
            // As with GetSheetRect, the printable rectangle comes from the current sheet, and true
            // is always returned.
            printable = Sheet.PrintableRect;
            return true;
        }

        /// <summary>0 if the rectangle lies within check_rect; else it is moved inside and 1 returned.</summary>
        public int GetWithinRect(ref Rectangle rect, Rectangle check_rect)
        {
            // Only the position changes, never the size. For example, check (0,0,100,50) and rect
            // (90,10,20,10) give X = max(0, min(90, 80)) = 80, so the rect ends at the right edge.
            if (check_rect.Contains(rect)) return 0;
            // A rect wider than check_rect gets X = check_rect.Left, because the Min gives a value
            // left of Left and the Max lifts it back; it still overflows on the right.
            rect.X = Math.Max(check_rect.Left, Math.Min(rect.X, check_rect.Right - rect.Width));
            rect.Y = Math.Max(check_rect.Top, Math.Min(rect.Y, check_rect.Bottom - rect.Height));
            return 1;
        }

        /// <summary>
        /// Each call builds a new LayoutSheet over the current sheet and this document.
        /// </summary>
        public ILayoutSheet GetLayoutSheet() => new LayoutSheet(Sheet, lbx);

        public bool Load(string path) => Load(path, ILbx.SerializeOperation.None);

        /// <summary>False, with the document unchanged, where the file is missing or no label.</summary>
        public bool Load(string path, ILbx.SerializeOperation serializeOperation)
        {
            // The engine returns null for a file it cannot read as a label, and the current
            // document is then kept.
            var document = lbxcore.ILbx.Load(path);
            if (document == null) return false;
            // The current printer and colours are copied onto the loaded document before lbx is
            // replaced, because once lbx points at the new document Sheet and lbx.PrinterName read
            // from it instead.
            if ((serializeOperation & ILbx.SerializeOperation.CurrentPrinter) != 0) document.ChangePrinter(lbx.PrinterName, lbx.PrinterId);
            if ((serializeOperation & ILbx.SerializeOperation.CurrentMonoColor) != 0)
                foreach (var sheet in document.Sheets) { sheet.InkColor = Sheet.InkColor; sheet.PaperColor = Sheet.PaperColor; }
            var oldPrintable = document.Sheet.PrintableRect;
            lbx = document;
            if ((serializeOperation & ILbx.SerializeOperation.FitLayout) != 0) FitPageSize(oldPrintable);
            // A freshly loaded document counts as unchanged, even after the printer, colour or
            // layout changes the flags asked for.
            lbx.Modified = false;
            return true;
        }

        public bool Save(string path)
        {
            try
            {
                // Only I/O and access errors become false; any other exception from the engine's
                // Save reaches the caller.
                return lbx.Save(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public IPtObj[] GetPtObjects() => Wrap(Sheet.Objects);
        /// <summary>
        /// The predicate accepts every object, so the engine's own choice among the objects at the
        /// point decides.
        /// </summary>
        public IPtObj ObjectAt(Point point) => Wrap(lbx.ObjectAt(point, o => true));
        public IPtObj ObjectAt(Point point, string className) => Wrap(lbx.ObjectAt(point, o => o.Type == className));

        /// <summary>Prefers a selected object at the point, else the topmost.</summary>
        public IPtObj ObjectAt(Point point, IPtObj[] selection)
        {
            var selected = Native(selection);
            // The first search accepts only selected objects; when none is at the point, the
            // second search falls back to any object.
            return Wrap(lbx.ObjectAt(point, selected.Contains) ?? lbx.ObjectAt(point, o => true));
        }

        /// <summary>The object at the point behind (or, with isNext false, in front of) the selected one.</summary>
        public IPtObj ObjectAtNext(Point point, IPtObj[] selection, bool isNext)
        {
            // Objects later in the list lie in front, so reversing puts the topmost hit first. For
            // example, with A in front of B in front of C, hits is [A, B, C].
            var hits = Sheet.Objects.Where(o => o.Position.Contains(point)).Reverse().ToList();
            if (hits.Count == 0) return null;
            // -1 when no selected object is at the point.
            int at = hits.FindIndex(Native(selection).Contains);
            // The double modulo wraps in both directions. With hits [A, B, C] and B selected,
            // isNext gives 2 (C); isNext false from A gives -1, and ((-1 % 3) + 3) % 3 = 2 (C).
            // With nothing selected the index is 0, the topmost hit, whatever isNext is.
            return Wrap(hits[((at < 0 ? 0 : at + (isNext ? 1 : -1)) % hits.Count + hits.Count) % hits.Count]);
        }

        public IPtObj AddNewObject(ObjectType type) => AddNewObject(type, Rectangle.Empty, true, true);

        /// <summary>
        /// An empty rectangle takes the initial position for the type; adjust keeps the object on
        /// the printable area. It goes to the front, or to the back if not isAddedLast.
        /// </summary>
        public IPtObj AddNewObject(ObjectType type, Rectangle rect, bool adjust = true, bool isAddedLast = true)
        {
            // Index Count appends to the end of the list, the front; index 0 puts the object
            // first, at the back.
            return Add(type, rect, adjust, isAddedLast ? Sheet.Objects.Count : 0);
        }

        public IPtObj AddNewObject(ObjectType type, Rectangle rect, bool adjust, IPtObj posObj)
        {
            // The new object goes right after posObj, one step in front of it. A posObj not on the
            // current sheet gives IndexOf -1, so the index is 0, the back.
            int index = posObj == null ? Sheet.Objects.Count : Sheet.Objects.IndexOf(PtObj.Native(posObj)) + 1;
            return Add(type, rect, adjust, index);
        }

        IPtObj Add(ObjectType type, Rectangle rect, bool adjust, int index)
        {
            // The initial position is chosen first, so adjust also keeps that default rectangle
            // inside the printable area.
            if (rect.IsEmpty) rect = GetInitialObjectPosition(type);
            if (adjust) GetWithinRect(ref rect, Sheet.PrintableRect);
            // The engine is given the enum's name as the object type.
            var obj = lbx.Add(type.ToString(), rect, Sheet.Objects, index);
            return Wrap(obj);
        }

        public void Remove(IPtObj obj) => lbx.Remove(PtObj.Native(obj));

        /// <summary>
        /// The union of the objects' positions; an empty or null selection is passed on as an empty
        /// list.
        /// </summary>
        public Rectangle GetObjectsRect(IPtObj[] objects) => lbxcore.ILbx.Union(Native(objects));

        /// <summary>
        /// Adds num to the numbered digits in the text of each numbered object, padded to the width
        /// they were numbered with, so going back gives them again.
        /// </summary>
        public void IncreaseNumbering(int num)
        {
            // Only objects that carry a Numbering property take part; the value is stored with
            // surrounding double quotes, which are trimmed off.
            foreach (var obj in lbx.AllObjects().Where(o => o.Props.ContainsKey("Numbering")))
            {
                var digits = obj.Props["Numbering"].Trim('"');
                // The last occurrence of the digits in the text is the one replaced, so earlier
                // equal digits stay as they are.
                int at = obj.Text.LastIndexOf(digits, StringComparison.Ordinal);
                if (digits.Length == 0 || at < 0) continue;
                // Without a NumberingWidth property the current digit count is the width. For
                // example, "007" gives width 3.
                int width = obj.Props.TryGetValue("NumberingWidth", out var kept) ? int.Parse(kept) : digits.Length;
                // A result below zero becomes 0. With "007" and num 5 the result is "012"; with
                // num -20 it is "000". A longer number is not cut, so "999" plus 1 gives "1000".
                var next = Math.Max(0, long.Parse(digits) + num).ToString().PadLeft(width, '0');
                obj.Text = obj.Text.Substring(0, at) + next + obj.Text.Substring(at + digits.Length);
                // The property is rewritten with the new digits so the next call finds them in the
                // text.
                obj.Props["Numbering"] = $"\"{next}\"";
            }
        }

        public bool IsAutoResize { get => lbx.IsAutoResize; set => lbx.IsAutoResize = value; }
        public bool IsRtlMode { get => lbx.IsRtlMode; set => lbx.IsRtlMode = value; }
        public bool IsBarcodeRealDraw { get => lbx.IsBarcodeRealDraw; set => lbx.IsBarcodeRealDraw = value; }
        public bool IsMonoMode { get => lbx.IsMonoMode; set => lbx.IsMonoMode = value; }
        /// <summary>
        /// ShowMode is held by the engine as an int and cast both ways.
        /// </summary>
        public ShowMode ShowMode { get => (ShowMode)lbx.ShowMode; set => lbx.ShowMode = (int)value; }

        /// <summary>Null for a printer without multicolor media; else one entry per media.</summary>
        public MulticolorMediaInfo[]? EnumMulticolorMediaInfo()
        {
            // Compares with true so that a missing model gives null as well.
            if (lbx.Model?.Multicolor != true) return null;
            // Id is the paper's position in the model's list, cast to byte, and not the paper's
            // own id; LongName joins the millimetre and inch names with a space.
            return lbx.Model.Papers.Select((p, i) => new MulticolorMediaInfo { Id = (byte)i, ShortName = p.MmName, LongName = p.MmName + " " + p.InchName }).ToArray();
        }

        public void LayoutAlign(LayoutAlign align, IPtObj[] selection) => LayoutAlign(align, selection, false);

        /// <summary>Aligns to the selection's bounds, or to the printable area for one object or when asked.</summary>
        public void LayoutAlign(LayoutAlign align, IPtObj[] selection, bool isBasedPrintableArea)
        {
            var objects = Native(selection);
            // With a single object, the selection's bounds would be the object itself, so it is
            // aligned to the printable area instead.
            var area = isBasedPrintableArea || objects.Count == 1 ? Sheet.PrintableRect : lbxcore.ILbx.Union(objects);
            foreach (var o in objects)
            {
                var p = o.Position;
                // Each case moves the object's edge or centre onto the area's. For example,
                // HorizontalCenter with area Left 100 and Width 400 and object Left 150 and Width
                // 100 gives dx = 100 + 150 - 150 = 100, so the object's centre lands at 300, the
                // area's centre. A vertical alignment gives dx 0.
                int dx = align switch { global::LibLbx.LayoutAlign.Left => area.Left - p.Left, global::LibLbx.LayoutAlign.Right => area.Right - p.Right, global::LibLbx.LayoutAlign.HorizontalCenter => area.Left + (area.Width - p.Width) / 2 - p.Left, _ => 0 };
                // Same as dx on the vertical axis; a horizontal alignment gives dy 0.
                int dy = align switch { global::LibLbx.LayoutAlign.Top => area.Top - p.Top, global::LibLbx.LayoutAlign.Bottom => area.Bottom - p.Bottom, global::LibLbx.LayoutAlign.VerticalCenter => area.Top + (area.Height - p.Height) / 2 - p.Top, _ => 0 };
                o.MoveBy(dx, dy);
            }
            lbx.Modified = true;
        }

        public void LayoutAlignJustify(bool isVertical, IPtObj[] selection) => LayoutAlignJustify(isVertical, selection, false);

        /// <summary>Spreads the objects with equal gaps over their bounds (or the printable area).</summary>
        public void LayoutAlignJustify(bool isVertical, IPtObj[] selection, bool isBasedPrintableArea)
        {
            // Sorting by position keeps the objects in their visual order along the axis while
            // they are spread.
            var objects = Native(selection).OrderBy(o => isVertical ? o.Position.Y : o.Position.X).ToList();
            if (objects.Count == 0) return;
            var area = isBasedPrintableArea ? Sheet.PrintableRect : lbxcore.ILbx.Union(objects);
            int total = objects.Sum(o => isVertical ? o.Position.Height : o.Position.Width);
            // Integer division drops any remainder. For example, area width 1000 with widths 100,
            // 200 and 100 gives gap (1000 - 400) / 2 = 300. A single object gets gap 0 and moves
            // to the area's start.
            int gap = objects.Count > 1 ? ((isVertical ? area.Height : area.Width) - total) / (objects.Count - 1) : 0;
            int at = isVertical ? area.Top : area.Left;
            foreach (var o in objects)
            {
                // Moves only along the axis; the other coordinate is kept.
                o.MoveBy(isVertical ? 0 : at - o.Position.X, isVertical ? at - o.Position.Y : 0);
                // The moved object's size advances the cursor, so each object starts one gap after
                // the previous one ends.
                at += (isVertical ? o.Position.Height : o.Position.Width) + gap;
            }
            lbx.Modified = true;
        }

        public void LayoutResizeMaximize(bool isKeepAspectRatio, IPtObj[] selection)
        {
            var area = Sheet.PrintableRect;
            foreach (var o in Native(selection))
            {
                var p = o.Position;
                // Without keeping the aspect ratio, or for a zero-sized object, the object takes
                // the whole printable area.
                if (!isKeepAspectRatio || p.Width == 0 || p.Height == 0) { o.MoveTo(area); continue; }
                // The smaller ratio makes the object fit both ways. For example, area 1000×500 and
                // object 200×200 give scale min(5, 2.5) = 2.5, so 500×500, placed at area.X + 250
                // and centred.
                double scale = Math.Min(area.Width / (double)p.Width, area.Height / (double)p.Height);
                var size = new Size((int)(p.Width * scale), (int)(p.Height * scale));
                o.MoveTo(new Rectangle(area.X + (area.Width - size.Width) / 2, area.Y + (area.Height - size.Height) / 2, size.Width, size.Height));
            }
            lbx.Modified = true;
        }

        /// <summary>Makes each object a tenth larger or smaller about its top-left corner.</summary>
        public void LayoutResize(bool isLarge, IPtObj[] selection)
        {
            foreach (var o in Native(selection))
            {
                var p = o.Position;
                // Integer arithmetic truncates. A width of 100 grows to 110 and shrinks back to
                // 100, but a width of 5 stays 5 both ways.
                o.MoveTo(new Rectangle(p.X, p.Y, isLarge ? p.Width * 11 / 10 : p.Width * 10 / 11, isLarge ? p.Height * 11 / 10 : p.Height * 10 / 11));
            }
            lbx.Modified = true;
        }

        /// <summary>Turns each object a quarter about its centre.</summary>
        public void LayoutRotate(bool isTurnedLeft, IPtObj[] selection)
        {
            foreach (var o in Native(selection))
            {
                var p = o.Position;
                // Swaps width and height while keeping the centre. For example, (0,0,100,40)
                // becomes (30,-30,40,100), and both have their centre at (50,20).
                o.MoveTo(new Rectangle(p.X + (p.Width - p.Height) / 2, p.Y + (p.Height - p.Width) / 2, p.Height, p.Width));
                // A right turn adds 270, which is the same as subtracting 90 modulo 360. For
                // example, 300 turned left gives 390 % 360 = 30.
                o.Angle = ((o.Angle + (isTurnedLeft ? 90 : 270)) % 360);
            }
            lbx.Modified = true;
        }

        /// <summary>Adds an object of the type linked after the parent, on its right.</summary>
        public IPtObj InsertLinkObj(IPtObj parentObj, ObjectType type)
        {
            var parent = PtObj.Native(parentObj);
            // A parent that is not yet linked gets a new link id and the Parent state; an existing
            // link is joined, not replaced.
            if (parent.LinkId == 0) { parent.LinkId = lbx.NewId(); parent.LinkState = (int)LinkStatus.Parent; }
            var p = parent.Position;
            // The child goes into the list that holds the parent, or the sheet's list when the
            // engine returns none for it, right after the parent and with the parent's size.
            var list = lbx.ListOf(parent) ?? Sheet.Objects;
            var obj = lbx.Add(type.ToString(), new Rectangle(p.Right, p.Y, p.Width, p.Height), list, list.IndexOf(parent) + 1);
            obj.LinkId = parent.LinkId;
            obj.LinkState = (int)LinkStatus.Child;
            return Wrap(obj);
        }

        /// <summary>Links the objects: the first is the parent, the others its children.</summary>
        public void LayoutLink(IPtObj[] selection)
        {
            var objects = Native(selection);
            // Fewer than two objects cannot form a link, so nothing changes and the document is
            // not marked modified.
            if (objects.Count < 2) return;
            int id = lbx.NewId();
            // The first object of the selection, by reference, becomes the parent, and all of them
            // share one new id.
            foreach (var o in objects) { o.LinkId = id; o.LinkState = (int)(o == objects[0] ? LinkStatus.Parent : LinkStatus.Child); }
            lbx.Modified = true;
        }

        public void LayoutUnLink(IPtObj[] selection)
        {
            // Only the selected objects are cleared; other members of the same link keep its id.
            foreach (var o in Native(selection)) { o.LinkId = 0; o.LinkState = (int)LinkStatus.None; }
            lbx.Modified = true;
        }

        /// <summary>
        /// The same engine call is used to ask and to act; the last argument is false when asking
        /// and true in MoveZOrder.
        /// </summary>
        public bool CanMoveZOrder(MoveZOrderType type, IPtObj[] selection) => lbx.MoveZOrder((int)type, Native(selection), false);
        public void MoveZOrder(MoveZOrderType type, IPtObj[] selection) => lbx.MoveZOrder((int)type, Native(selection), true);

        /// <summary>
        /// Only the length along the feed is taken: the height in portrait, the width in landscape.
        /// </summary>
        public bool ChangeSheetRect(Rectangle rect) => ChangeLength(Sheet.IsPortrait ? rect.Height : rect.Width);

        /// <summary>Fixes the length; false if it is out of the paper's limits.</summary>
        public bool ChangeLength(int length)
        {
            // Both limits are inclusive. A length that is set turns automatic length off, so the
            // sheet keeps it.
            if (length < Sheet.MinLength || length > Sheet.MaxLength) return false;
            Sheet.Length = length;
            Sheet.IsAuto = false;
            lbx.Modified = true;
            return true;
        }

        public bool ChangeWidth(int width)
        {
            // The width must be more than twice the margin across it, which is Margin[0] in
            // portrait and Margin[1] in landscape. For example, a margin of 100 needs a width
            // above 200.
            if (width <= Sheet.Margin[Sheet.IsPortrait ? 0 : 1] * 2) return false;
            Sheet.PaperWidth = width;
            lbx.Modified = true;
            return true;
        }

        /// <summary>Sets the margins at both ends along the feed (or, with isVertical, across it).</summary>
        public bool ChangeMargin(int margin, bool isVertical)
        {
            var layout = new LayoutSheet(Sheet, lbx);
            // Picks which pair of margins to set: indices 0 and 2 when the orientation matches
            // isVertical, otherwise 1 and 3, each with its own min and max from LayoutSheet.
            bool alongX = Sheet.IsPortrait == isVertical;
            if (margin < (alongX ? layout.MinLeftMargin : layout.MinTopMargin) || margin > (alongX ? layout.MaxLeftMargin : layout.MaxTopMargin)) return false;
            if (alongX) Sheet.Margin[0] = Sheet.Margin[2] = margin;
            else Sheet.Margin[1] = Sheet.Margin[3] = margin;
            lbx.Modified = true;
            return true;
        }

        /// <summary>Takes over another sheet's media, length, margins and orientation.</summary>
        public bool ChangePage(ILayoutSheet sheet)
        {
            // CopyFrom works on a new LayoutSheet over the current sheet, and true is returned
            // whatever it does.
            GetLayoutSheet().CopyFrom(sheet);
            return true;
        }

        public bool IsAutoLength
        {
            get => Sheet.IsAuto;
            set { Sheet.IsAuto = value; lbx.Modified = true; }
        }

        /// <summary>The margins turn with the label: the feed margins are top and bottom in portrait, left and right in landscape.</summary>
        public bool IsPortrait
        {
            get => Sheet.IsPortrait;
            // The margins are swapped in pairs only when the orientation really changes. For
            // example, [10,20,30,40] becomes [20,10,40,30]. Setting the same value keeps them but
            // still marks the document modified.
            set { if (Sheet.IsPortrait != value) Sheet.Margin = new[] { Sheet.Margin[1], Sheet.Margin[0], Sheet.Margin[3], Sheet.Margin[2] }; Sheet.IsPortrait = value; lbx.Modified = true; }
        }

        public byte MulticolorMediaId { get => lbx.MulticolorMediaId; set => lbx.MulticolorMediaId = value; }

        public Size HandleSize
        {
            // The default is 60×60 LBX units, a twelfth of an inch on each side.
            get => GetValue("HandleSize", new Size(60, 60));
            set => SetValue("HandleSize", value);
        }

        public void SetHandleStyle(bool isCircle, int penWidth, Color penColorBlue, Color brushColorBlue, Color penColorYellow, Color brushColorYellow)
            => SetHandleStyle(isCircle, penWidth, penColorBlue, brushColorBlue, penColorYellow, brushColorYellow, false, false);

        public void SetHandleStyle(bool isCircle, int penWidth, Color penColorBlue, Color brushColorBlue, Color penColorYellow, Color brushColorYellow, bool hideBlue)
            => SetHandleStyle(isCircle, penWidth, penColorBlue, brushColorBlue, penColorYellow, brushColorYellow, hideBlue, false);

        public void SetHandleStyle(bool isCircle, int penWidth, Color penColorBlue, Color brushColorBlue, Color penColorYellow, Color brushColorYellow, bool hideBlue, bool hideYellow)
        {
            // Stored as comma-separated text rather than through SetValue, so it is not JSON and
            // does not mark the document modified.
            lbx.Values["HandleStyle"] = string.Join(",", isCircle, penWidth, penColorBlue.ToArgb(), brushColorBlue.ToArgb(), penColorYellow.ToArgb(), brushColorYellow.ToArgb(), hideBlue, hideYellow);
        }

        public void SetObjectFrameStyle(PenStyle lineStyle, int lineWidth, Color lineColor)
        {
            // Same plain comma form as the handle style: the pen style number, the width and the
            // ARGB colour.
            lbx.Values["ObjectFrameStyle"] = string.Join(",", (int)lineStyle, lineWidth, lineColor.ToArgb());
        }

        public bool IsModified { get => lbx.Modified; set => lbx.Modified = value; }

        /// <summary>True where an object uses a font that is not installed.</summary>
        public bool IsChangeToInstalledFont
        {
            get
            {
                // Symbol fonts are included, so an object using one counts as installed.
                var installed = GetFontList(true);
                // Only objects with a Font property are checked, through the engine's typed
                // getter.
                return lbx.AllObjects().Any(o => o.Props.ContainsKey("Font") && !installed.Contains(o.Get<FontProperty>("Font").FontName));
            }
        }

        public string[] GetSymbolFontList() => printsdk.Catalogue.Fonts.Where(f => f.Symbol).Select(f => f.Name).ToArray();
        public string[] GetFontList(bool isIncludingSymbol) => printsdk.Catalogue.Fonts.Where(f => isIncludingSymbol || !f.Symbol).Select(f => f.Name).ToArray();
        /// <summary>
        /// A font entry whose Styles is null gives an empty list.
        /// </summary>
        public string[] GetFontStyleList(string fontName) => printsdk.Catalogue.Fonts.FirstOrDefault(f => f.Name == fontName).Styles ?? new string[0];

        /// <summary>The style's number in the font's list, -1 if the font has no such style.</summary>
        public int GetFontData(string fontName, string style) => Array.IndexOf(GetFontStyleList(fontName), style);

        /// <summary>
        /// Spaces are removed and the style is added after a dash unless it is Regular or empty.
        /// For example, "Big Sans" with "Bold Italic" gives "BigSans-BoldItalic".
        /// </summary>
        public string GetFontPostName(string strFontName, string strStyle) => strFontName.Replace(" ", "") + (strStyle == "Regular" || string.IsNullOrEmpty(strStyle) ? "" : "-" + strStyle.Replace(" ", ""));
        public BcdProtocol[] GetBcdProtocolList() => (BcdProtocol[])Enum.GetValues(typeof(BcdProtocol));
        /// <summary>
        /// The first background object in the current sheet's list.
        /// </summary>
        public IPtObj GetBackgroundObj() => Wrap(Sheet.Objects.OfType<lbxcore.IBkgrObj>().FirstOrDefault());

        /// <summary>The kinds of object on the sheet.</summary>
        public string[] GetClassList() => Sheet.Objects.Select(o => o.Type).Distinct().ToArray();

        /// <summary>
        /// The bytes are the form ImportObjects reads back.
        /// </summary>
        public byte[] ExportObjects(IPtObj[] objectList) => lbx.Export(Native(objectList));

        /// <summary>Adds copies of exported objects to the sheet; false if the bytes are no export.</summary>
        public bool ImportObjects(byte[] stream, ref IPtObj[] objectList)
        {
            // A null stream gives false without calling the engine.
            var objects = stream == null ? null : lbx.Import(stream);
            if (objects == null) return false;
            objectList = Wrap(objects);
            return true;
        }

        /// <summary>The printable area's top-left corner, as high as the area (at most half an inch) and twice as wide.</summary>
        public Rectangle GetInitialObjectPosition(ObjectType type)
        {
            // Example: printable area (0,0,2000,300) gives h = 300 and w = 600; a barcode or table
            // gets four times the height, w = 1200. Both sizes are at least 1, even for an empty
            // area.
            var area = Sheet.PrintableRect;
            int h = Math.Max(1, Math.Min(area.Height, 360));
            int w = type == ObjectType.Barcode || type == ObjectType.Table ? Math.Min(area.Width, h * 4) : Math.Min(area.Width, h * 2);
            return new Rectangle(area.X, area.Y, Math.Max(1, w), h);
        }

        /// <summary>
        /// A missing key gives 0 through GetValueOrDefault.
        /// </summary>
        public int PatternCount => printsdk.Catalogue.Parts.GetValueOrDefault("pattern:all");
        public int TextureCount => printsdk.Catalogue.Parts.GetValueOrDefault("texture:all");

        /// <summary>Textures and patterns are drawn as stripes spaced by their number.</summary>
        public void DrawTexture(IPtCanvas canvas, Rectangle rect, int id, bool isMono) => DrawStripes(canvas, rect, id + 2, isMono);
        /// <summary>
        /// Patterns use a step one smaller than textures with the same id.
        /// </summary>
        public void DrawPattern(IPtCanvas canvas, Rectangle rect, int id, bool isMono) => DrawStripes(canvas, rect, id + 1, isMono);

        /// <summary>
        /// The step sets both the spacing and the stripe width. For example, pattern 0 (step 1)
        /// gives 3-unit stripes every 10 units, and texture 0 (step 2) gives 6-unit stripes every
        /// 20.
        /// </summary>
        void DrawStripes(IPtCanvas canvas, Rectangle rect, int step, bool isMono)
        {
            var c = PtCanvas.Native(canvas);
            // Mono draws in the sheet's ink colour, otherwise in a fixed dark grey.
            int color = isMono ? Sheet.InkColor : unchecked((int)0xFF404040);
            for (int x = rect.Left; x < rect.Right; x += step * 10) c.Fill(new Rectangle(x, rect.Top, Math.Max(1, step * 3), rect.Height), color);
        }

        /// <summary>
        /// Each month has its own key, for example "Holiday3". An unset month reads as 31 days,
        /// none of them a holiday.
        /// </summary>
        public void SetCalendarHoliday(uint month, bool[] days) => SetValue("Holiday" + month, days);
        public bool[] GetCalendarHoliday(uint month) => GetValue("Holiday" + month, new bool[31]);

        /// <summary>The fonts new text takes (single-byte and multi-byte scripts); text objects read them as plain names.</summary>
        public string DefaultFontSB { get => lbx.Values.GetValueOrDefault("DefaultFontSB", "Arial"); set => lbx.Values["DefaultFontSB"] = value ?? ""; }
        /// <summary>
        /// Kept as plain text and not JSON, so it is not read through GetValue. An absent value
        /// reads as "Arial", and null is stored as an empty string; the setter does not mark the
        /// document modified.
        /// </summary>
        public string DefaultFontMB { get => lbx.Values.GetValueOrDefault("DefaultFontMB", "Arial"); set => lbx.Values["DefaultFontMB"] = value ?? ""; }

        /// <summary>Adds an empty sheet like the current one after it and makes it current.</summary>
        public void LayoutSheetAdd()
        {
            // The new sheet copies the current sheet's geometry, without its objects.
            var sheet = Sheet.CopyGeometry();
            // The name is the new sheet count. For example, adding to 2 sheets gives "3", wherever
            // the new sheet is placed.
            sheet.Name = (lbx.Sheets.Count + 1).ToString();
            // Inserting after the current sheet and then stepping CurrentSheet forward makes the
            // new sheet current.
            lbx.Sheets.Insert(lbx.CurrentSheet + 1, sheet);
            lbx.CurrentSheet++;
            lbx.Modified = true;
        }

        public void LayoutSheetDelete()
        {
            // The last remaining sheet is never deleted.
            if (lbx.Sheets.Count < 2) return;
            lbx.Sheets.RemoveAt(lbx.CurrentSheet);
            // Deleting the last of 3 sheets (index 2) leaves index 1 current; otherwise the
            // following sheet moves up into the same index.
            lbx.CurrentSheet = Math.Min(lbx.CurrentSheet, lbx.Sheets.Count - 1);
            lbx.Modified = true;
        }

        /// <summary>Moves the current sheet to the index.</summary>
        public void LayoutSheetMoveTo(uint index)
        {
            // The sheet is held before removal, because Sheet reads whichever sheet is current.
            var sheet = Sheet;
            lbx.Sheets.RemoveAt(lbx.CurrentSheet);
            // The index is clamped to the count after removal. For example, moving one of 3 sheets
            // to index 10 puts it at 2, the end.
            lbx.CurrentSheet = (int)Math.Min(index, (uint)lbx.Sheets.Count);
            lbx.Sheets.Insert(lbx.CurrentSheet, sheet);
            lbx.Modified = true;
        }

        public uint CurrentLayoutSheetIndex
        {
            get => (uint)lbx.CurrentSheet;
            // Values past the end choose the last sheet.
            set => lbx.CurrentSheet = (int)Math.Min(value, (uint)lbx.Sheets.Count - 1);
        }

        public string CurrentLayoutSheetName
        {
            get => Sheet.Name;
            set { Sheet.Name = value ?? ""; lbx.Modified = true; }
        }

        public string[] GetLayoutSheetNameList() => lbx.Sheets.Select(s => s.Name).ToArray();

        /// <summary>
        /// The database settings are stored as JSON values, each read with its own default when
        /// unset.
        /// </summary>
        public string DatabaseFileName { get => GetValue("DatabaseFileName", ""); set => SetValue("DatabaseFileName", value); }
        public DatabaseType DatabaseType { get => GetValue("DatabaseType", default(DatabaseType)); set => SetValue("DatabaseType", value); }
        public string DatabaseTableName { get => GetValue("DatabaseTableName", ""); set => SetValue("DatabaseTableName", value); }
        public DatabaseSourceType DatabaseSourceType { get => GetValue("DatabaseSourceType", default(DatabaseSourceType)); set => SetValue("DatabaseSourceType", value); }
        public int DatabaseRecordNo { get => GetValue("DatabaseRecordNo", 0); set => SetValue("DatabaseRecordNo", value); }
        public bool IsFieldNameFromDatabaseTopLine { get => GetValue("IsFieldNameFromDatabaseTopLine", true); set => SetValue("IsFieldNameFromDatabaseTopLine", value); }
        public DatabaseField[] GetDatabaseFields() => GetValue("DatabaseFields", new DatabaseField[0]);
        public void SetDatabaseFields(DatabaseField[] listField) => SetValue("DatabaseFields", listField ?? new DatabaseField[0]);
        public DatabaseMergeFieldStyle[] GetDatabaseMergeFieldStyles() => GetValue("DatabaseMergeFieldStyles", new DatabaseMergeFieldStyle[0]);

        /// <summary>False where two styles share a name.</summary>
        public bool SetDatabaseMergeFieldStyles(DatabaseMergeFieldStyle[] listMergeStyle)
        {
            listMergeStyle ??= new DatabaseMergeFieldStyle[0];
            // Names are compared exactly, so any repeated name rejects the whole list; null is
            // stored as an empty list.
            if (listMergeStyle.Select(s => s.Name).Distinct().Count() != listMergeStyle.Length) return false;
            SetValue("DatabaseMergeFieldStyles", listMergeStyle);
            return true;
        }

        public int[] GetDatabaseCellWidths() => GetValue("DatabaseCellWidths", new int[0]);

        public bool SetDatabaseCellWidths(int[] listCellWidths)
        {
            // Null or any negative width is rejected and the stored widths stay as they were.
            if (listCellWidths == null || listCellWidths.Any(w => w < 0)) return false;
            SetValue("DatabaseCellWidths", listCellWidths);
            return true;
        }

        public uint StoredPrinterID => lbx.StoredPrinterId;

        public bool FitPageSize(Rectangle oldPrintableArea) => FitPageSize(oldPrintableArea, true);

        /// <summary>Moves and scales the objects from the old printable area into the current one.</summary>
        public bool FitPageSize(Rectangle oldPrintableArea, bool IsProportional)
        {
            var area = Sheet.PrintableRect;
            // An empty old area cannot be scaled from, so false is returned and nothing moves.
            if (oldPrintableArea.Width <= 0 || oldPrintableArea.Height <= 0) return false;
            double sx = area.Width / (double)oldPrintableArea.Width, sy = area.Height / (double)oldPrintableArea.Height;
            // Proportional fitting uses the smaller ratio on both axes. For example, old 1000×500
            // and new 2000×500 give sx 2 and sy 1, so both become 1.
            if (IsProportional) sx = sy = Math.Min(sx, sy);
            foreach (var o in Sheet.Objects)
            {
                var p = o.Position;
                // Each object keeps its offset from the area's corner, scaled. With sx 2 and sy 1
                // and both corners at 0, (100,100,200,100) becomes (200,100,400,100).
                o.MoveTo(new Rectangle(area.X + (int)((p.X - oldPrintableArea.X) * sx), area.Y + (int)((p.Y - oldPrintableArea.Y) * sy), (int)(p.Width * sx), (int)(p.Height * sy)));
            }
            lbx.Modified = true;
            return true;
        }

        public void LinkObjRefresh() => UpdateLinkObjAll();

        /// <summary>Lines up each link's children after its parent, left to right at the parent's height.</summary>
        public void UpdateLinkObjAll()
        {
            // Objects are grouped by link id across the whole document.
            foreach (var link in lbx.AllObjects().Where(o => o.LinkId != 0).GroupBy(o => o.LinkId))
            {
                // The object in the Parent state anchors the row; without one, the first object of
                // the group does.
                var parent = link.FirstOrDefault(o => o.LinkState == (int)LinkStatus.Parent) ?? link.First();
                int x = parent.Position.Right;
                foreach (var child in link.Where(o => o != parent))
                {
                    // Each child is placed at the previous object's right edge, level with the
                    // parent.
                    child.MoveBy(x - child.Position.X, parent.Position.Y - child.Position.Y);
                    // The cursor follows each child's new right edge, so the children sit edge to
                    // edge.
                    x = child.Position.Right;
                }
            }
        }

        public string LbxVersion => lbx.Header;
        public string Generator => lbx.Generator;

        public bool GetPrintingBitmapSize(ref Size bitmapSize) => GetPrintingBitmapSize(ref bitmapSize, false, Sheet.SheetRect);
        public bool GetPrintingBitmapSize(ref Size bitmapSize, bool isPreview) => GetPrintingBitmapSize(ref bitmapSize, isPreview, Sheet.SheetRect);

        public bool GetPrintingBitmapSize(ref Size bitmapSize, bool isPreview, Rectangle rect)
        {
            // Sizes scale from 720 units per inch to the sheet's resolution. For example, a width
            // of 7200 (10 inches) at 180 dpi gives 1800 pixels, with at least 1 pixel each way.
            var res = Sheet.Resolution;
            bitmapSize = new Size(Math.Max(1, rect.Width * res.Width / 720), Math.Max(1, rect.Height * res.Height / 720));
            return true;
        }

        /// <summary>Writes the user's clipart categories and files, one "category|file" a line.</summary>
        public bool ExportClipartUserData(string strPath)
        {
            // A category without files is still written, as "category|", so import can create it
            // empty.
            File.WriteAllLines(strPath, ClipartObj.userCategories.SelectMany(c => c.Value.Count == 0 ? new[] { c.Key + "|" } : c.Value.Select(f => c.Key + "|" + f)));
            return true;
        }

        public bool ImportClipartUserData(string strPath)
        {
            if (!File.Exists(strPath)) return false;
            // Lines that do not split into exactly two parts are skipped.
            foreach (var line in File.ReadAllLines(strPath).Select(l => l.Split('|')).Where(l => l.Length == 2))
            {
                // Unknown categories are created, and known ones are added to, so importing merges
                // with the existing data.
                if (!ClipartObj.userCategories.TryGetValue(line[0], out var files)) ClipartObj.userCategories[line[0]] = files = new List<string>();
                // An empty file part only creates the category. A file already listed is added
                // again.
                if (line[1] != "") files.Add(line[1]);
            }
            return true;
        }

        public MemoryStream GetPrintingImage() => GetPrintingImage(Sheet.SheetRect);
        public MemoryStream GetPrintingImage(Rectangle rect) => GetPrintingImage(rect, false);
        public MemoryStream GetPrintingImage(Rectangle rect, bool isPreview) => GetPrintingImage(rect, isPreview, Color.White);

        /// <summary>A PNG of the part of the sheet at the printer resolution; a preview shows the back colour around the paper.</summary>
        public MemoryStream GetPrintingImage(Rectangle rect, bool isPreview, Color previewBackColor)
        {
            // -1 is passed as the background colour when not previewing.
            return new MemoryStream(lbx.Rasterize(rect, isPreview ? previewBackColor.ToArgb() : -1).ToPng());
        }

        public bool ExportPaf(string path, string generator, string author, string title, int lcid, uint flag, bool isUnicode, string databaseFileName)
        {
            // The summary is read, changed and written back as one JSON value, so its other fields
            // are kept.
            var info = GetSummaryInformation();
            info.AppName = generator;
            info.Author = author;
            info.Title = title;
            SetSummaryInformation(info);
            // A null database name leaves the stored one as it is, as the shorter overloads do.
            if (databaseFileName != null) DatabaseFileName = databaseFileName;
            return Save(path);
        }

        public bool ExportPaf(string path, string generator, string author, string title, int lcid, uint flag, bool isUnicode) => ExportPaf(path, generator, author, title, lcid, flag, isUnicode, null);
        public bool ExportPaf(string path, string generator, string author, string title, int lcid, uint flag) => ExportPaf(path, generator, author, title, lcid, flag, true, null);

        public SummaryInformation GetSummaryInformation() => GetValue("Summary", new SummaryInformation());
        public void SetSummaryInformation(SummaryInformation info) => SetValue("Summary", info);

        public StatisticsInformation GetStatisticsInformation()
        {
            // The page count is the sheet count as text; the edit time is empty.
            return new StatisticsInformation { SavedBy = lbx.Generator, RevNum = lbx.RevNum.ToString(), CreateDate = lbx.Created, LastSave = lbx.LastSave, LastPrint = lbx.LastPrint, NumPages = lbx.Sheets.Count.ToString(), EditTime = "" };
        }

        /// <summary>False where the position is taken or not strictly inside the sheet.</summary>
        public bool AddFreeCutline(int pos)
        {
            // The position must lie strictly between 0 and the current length and must not be
            // taken already.
            if (pos <= 0 || pos >= Sheet.CurrentLength || Sheet.FreeCutlines.Contains(pos)) return false;
            Sheet.FreeCutlines.Add(pos);
            // The list is kept sorted after each addition.
            Sheet.FreeCutlines.Sort();
            lbx.Modified = true;
            return true;
        }

        /// <summary>Removes the free cutline nearest the position (the canvas asks with the clicked one).</summary>
        public bool RemoveFreeCutline(int pos)
        {
            // The closest cutline is removed. On a tie, MinBy takes the first in the sorted list:
            // with [100,300] and pos 200, 100 goes. An empty list gives false.
            bool removed = Sheet.FreeCutlines.Count > 0 && Sheet.FreeCutlines.Remove(Sheet.FreeCutlines.MinBy(c => Math.Abs(c - pos)));
            // The document is marked modified only when a cutline was removed.
            lbx.Modified |= removed;
            return removed;
        }

        /// <summary>
        /// The move needs org to exist and dst to be free; the conditions are checked left to
        /// right.
        /// </summary>
        public bool MoveFreeCutline(int dst, int org) => Sheet.FreeCutlines.Contains(org) && !Sheet.FreeCutlines.Contains(dst) && RemoveFreeCutline(org) && AddFreeCutline(dst);

        public int[] GetFreeCutlines(bool bReal) => Sheet.FreeCutlines.ToArray();
        public int[] GetFreeCutlines() => GetFreeCutlines(false);

        public void SetRegularCutline(int interval)
        {
            // A negative interval is stored as 0.
            Sheet.RegularCutline = Math.Max(0, interval);
            lbx.Modified = true;
        }

        public int GetRegularCutline() => Sheet.RegularCutline;
        public int[] GetCutlines(bool bReal) => Sheet.Cutlines(true).ToArray();
        public int[] GetCutlines() => GetCutlines(false);

        /// <summary>The pieces the cutlines divide the sheet (or its printable area) into.</summary>
        public Rectangle[] GetCutlineRects(bool printable)
        {
            var area = printable ? Sheet.PrintableRect : Sheet.SheetRect;
            var cuts = Sheet.Cutlines(true);
            // Cuts run across the feed: positions count from the top in portrait and from the left
            // in landscape.
            int start = Sheet.IsPortrait ? area.Top : area.Left, end = Sheet.IsPortrait ? area.Bottom : area.Right;
            // Cuts outside the area are dropped. For example, area 0 to 1000 with cuts
            // [300,700,1200] gives bounds [0,300,700,1000].
            var bounds = new[] { start }.Concat(cuts.Where(c => c > start && c < end)).Concat(new[] { end }).ToList();
            // Each pair of neighbouring bounds makes one piece, so the bounds above give three
            // rectangles spanning the area across the feed.
            return bounds.Zip(bounds.Skip(1), (a, b) => Sheet.IsPortrait ? Rectangle.FromLTRB(area.Left, a, area.Right, b) : Rectangle.FromLTRB(a, area.Top, b, area.Bottom)).ToArray();
        }

        /// <summary>The range a cutline may lie in: a piece is never shorter than the paper's minimum.</summary>
        public Tuple<int, int> GetCutlineMinMax() => Tuple.Create(Sheet.MinLength, Math.Max(Sheet.MinLength, Sheet.CurrentLength - Sheet.MinLength));

        public ILayoutSheet CreateTempLayoutSheet(ILayoutSheet baseSheet, int mediaID, int nLength, Rectangle margin, bool IsPortrait, bool IsBottomToTop, bool IsAuto)
        {
            // The temporary sheet copies the base sheet's geometry, and the settings below change
            // only that copy.
            var sheet = ((LayoutSheet)baseSheet).sheet.CopyGeometry();
            lbx.SetMedia(sheet, mediaID);
            sheet.Length = nLength;
            // The margin rectangle's four fields are stored in margin order, with Width and Height
            // used as the third and fourth margins.
            sheet.Margin = new[] { margin.Left, margin.Top, margin.Width, margin.Height };
            sheet.IsPortrait = IsPortrait;
            sheet.IsBottomToTop = IsBottomToTop;
            sheet.IsAuto = IsAuto;
            return new LayoutSheet(sheet, lbx);
        }

        public void Dispose()
        {
        }
    }
}
