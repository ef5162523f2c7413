// Stands in for the native label engine's lbxcore layer (the C++ document, object and canvas
// classes 002's wrappers point at): an in-memory label document with layout sheets and objects,
// saved to and loaded from a plain JSON file, and drawn as boxes into a software buffer.
// Positions are in LBX units, 720 per inch.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lbxcore
{
    /// <summary>A label document: its printer, layout sheets with their objects, and settings.</summary>
    public class ILbx
    {
        public const string Format = "LbxEngine document 1";
        public string Header;
        public string PrinterName = "";
        public string ModelName = "";
        public uint PrinterId;
        public uint StoredPrinterId;
        public string Generator = "";
        public bool IsAutoResize, IsRtlMode, IsBarcodeRealDraw, IsMonoMode;
        public int ShowMode;
        public byte MulticolorMediaId;
        public int CurrentSheet;
        public int NextId = 1;
        public int RevNum;
        public string Created = "", LastSave = "", LastPrint = "";
        public List<ILayoutSheet> Sheets = new List<ILayoutSheet>();
        /// <summary>Values the engine keeps for its caller and does not read (summary, database settings).</summary>
        public SortedDictionary<string, string> Values = new SortedDictionary<string, string>();
        [JsonIgnore] public bool Modified;

        [JsonIgnore] public ILayoutSheet Sheet => Sheets[CurrentSheet];

        public static ILbx Create(string printerName, uint modelId)
        {
            var doc = new ILbx { Header = Format, Created = DateTime.Now.ToString("s") };
            var printer = printsdk.Catalogue.FindPrinter(printerName) ?? printsdk.Catalogue.Printers.FirstOrDefault(p => printerName == "" && printsdk.Catalogue.FindModel(p.Model)?.Id == modelId);
            doc.ChangePrinter(printer?.Name ?? printerName, modelId);
            doc.Sheets.Add(new ILayoutSheet { Name = "1" });
            doc.SetMedia(doc.Sheet, doc.Model?.Papers.FirstOrDefault()?.Id ?? 0);
            return doc;
        }

        [JsonIgnore] public printsdk.ModelData Model => printsdk.Catalogue.FindModel(ModelName);

        public bool ChangePrinter(string name, uint id)
        {
            var printer = printsdk.Catalogue.FindPrinter(name);
            var model = printer != null ? printsdk.Catalogue.FindModel(printer.Model) : printsdk.Catalogue.Models.FirstOrDefault(m => m.Id == id);
            PrinterName = printer?.Name ?? name ?? "";
            ModelName = model?.Name ?? "";
            PrinterId = model?.Id ?? id;
            foreach (var sheet in Sheets)
            {
                if (model != null && model.Papers.All(p => p.Id != sheet.MediaId)) SetMedia(sheet, model.Papers.First().Id);
                sheet.Resolution = model?.Resolutions.FirstOrDefault() ?? new Size(180, 180);
            }
            Modified = true;
            return model != null;
        }

        /// <summary>Puts the sheet on a paper of the model: width, length limits and minimum margins.</summary>
        public bool SetMedia(ILayoutSheet sheet, int mediaId)
        {
            var paper = Model?.Papers.FirstOrDefault(p => p.Id == mediaId);
            sheet.MediaId = mediaId;
            sheet.Resolution = Model?.Resolutions.FirstOrDefault() ?? new Size(180, 180);
            if (paper == null) return false;
            sheet.PaperWidth = paper.Width;
            sheet.MinLength = paper.MinLength;
            sheet.MaxLength = paper.MaxLength;
            sheet.IsAuto = paper.Length == 0 && sheet.IsAuto;
            sheet.Length = paper.Length != 0 ? paper.Length : Math.Max(sheet.Length, paper.MinLength);
            sheet.MinMargin = paper.MinMargin;
            sheet.MinSideMargin = paper.SideMargin;
            sheet.Margin = sheet.IsPortrait ? new[] { paper.SideMargin, paper.MinMargin, paper.SideMargin, paper.MinMargin } : new[] { paper.MinMargin, paper.SideMargin, paper.MinMargin, paper.SideMargin };
            Modified = true;
            return true;
        }

        public int NewId() => NextId++;

        public IPtObj Add(string type, Rectangle rect, IList<IPtObj> into, int index)
        {
            var obj = IPtObj.New(type);
            obj.Id = NewId();
            obj.Position = rect;
            if (obj is ITableObj t) t.Layout();
            into.Insert(index < 0 || index > into.Count ? into.Count : index, obj);
            Modified = true;
            return obj;
        }

        /// <summary>The list the object lies in (a sheet, a group or a table cell) and its owner.</summary>
        public List<IPtObj> ListOf(IPtObj obj)
        {
            foreach (var sheet in Sheets)
            {
                var list = Find(sheet.Objects, obj);
                if (list != null) return list;
            }
            return null;
        }

        static List<IPtObj> Find(List<IPtObj> list, IPtObj obj)
        {
            if (list.Contains(obj)) return list;
            foreach (var o in list)
            {
                var found = Find(o.Children, obj);
                if (found == null && o is ITableObj t)
                    foreach (var c in t.Cells.Where(c => c.Object != null))
                        if ((found = Find(c.Object.Children, obj)) != null) break;
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Every object of every sheet, members of groups and objects in cells included.</summary>
        public IEnumerable<IPtObj> AllObjects() => Sheets.SelectMany(s => Flatten(s.Objects));

        static IEnumerable<IPtObj> Flatten(IEnumerable<IPtObj> list)
        {
            foreach (var o in list)
            {
                yield return o;
                var inner = o is ITableObj t ? o.Children.Concat(t.Cells.Where(c => c.Object != null).Select(c => c.Object)) : o.Children;
                foreach (var i in Flatten(inner)) yield return i;
            }
        }

        public void Remove(IPtObj obj)
        {
            ListOf(obj)?.Remove(obj);
            foreach (var t in AllObjects().OfType<ITableObj>().ToList())
                foreach (var c in t.Cells.Where(c => c.Object == obj)) c.Object = null;
            Modified = true;
        }

        /// <summary>Moves the objects in their list: to the front or back, or one step.</summary>
        public bool MoveZOrder(int type, IList<IPtObj> selection, bool apply)
        {
            var list = selection.Count > 0 ? ListOf(selection[0]) : null;
            if (list == null) return false;
            var before = list.ToArray();
            var picked = list.Where(selection.Contains).ToList();
            switch (type)
            {
                case 0: list.RemoveAll(selection.Contains); list.AddRange(picked); break;
                case 3: list.RemoveAll(selection.Contains); list.InsertRange(0, picked); break;
                case 1:
                    for (int i = list.Count - 2; i >= 0; i--)
                        if (selection.Contains(list[i]) && !selection.Contains(list[i + 1])) (list[i], list[i + 1]) = (list[i + 1], list[i]);
                    break;
                case 2:
                    for (int i = 1; i < list.Count; i++)
                        if (selection.Contains(list[i]) && !selection.Contains(list[i - 1])) (list[i], list[i - 1]) = (list[i - 1], list[i]);
                    break;
            }
            bool changed = !before.SequenceEqual(list);
            if (!apply) { list.Clear(); list.AddRange(before); }
            else Modified |= changed;
            return changed;
        }

        public IPtObj ObjectAt(Point point, Func<IPtObj, bool> filter)
        {
            return Sheet.Objects.AsEnumerable().Reverse().FirstOrDefault(o => o.Position.Contains(point) && filter(o));
        }

        public static Rectangle Union(IEnumerable<IPtObj> objects)
        {
            Rectangle? r = null;
            foreach (var o in objects) r = r.HasValue ? Rectangle.Union(r.Value, o.Position) : o.Position;
            return r ?? Rectangle.Empty;
        }

        /// <summary>Writes the whole document to the file.</summary>
        public bool Save(string path)
        {
            RevNum++;
            LastSave = DateTime.Now.ToString("s");
            Generator = liblbx.Initialization.Application ?? "";
            File.WriteAllText(path, JsonSerializer.Serialize(this, Json.Options));
            Modified = false;
            return true;
        }

        /// <summary>Reads a document file; null where it is missing or not a document of this format.</summary>
        public static ILbx Load(string path)
        {
            try
            {
                var doc = JsonSerializer.Deserialize<ILbx>(File.ReadAllText(path), Json.Options);
                if (doc?.Header != Format || doc.Sheets.Count == 0) return null;
                doc.StoredPrinterId = doc.PrinterId;
                return doc;
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException || e is NotSupportedException)
            {
                return null;
            }
        }

        public byte[] Export(IEnumerable<IPtObj> objects) => JsonSerializer.SerializeToUtf8Bytes(objects.ToList(), Json.Options);

        /// <summary>Adds copies of exported objects to the current sheet, with new ids; null if the bytes are no export.</summary>
        public List<IPtObj> Import(byte[] data)
        {
            List<IPtObj> objects;
            try { objects = JsonSerializer.Deserialize<List<IPtObj>>(data, Json.Options); }
            catch (JsonException) { return null; }
            if (objects == null) return null;
            foreach (var o in objects) o.Renumber(this);
            Sheet.Objects.AddRange(objects);
            Modified = true;
            return objects;
        }

        /// <summary>Draws the current sheet: paper, printable frame and objects.</summary>
        public void Render(IPtCanvas canvas, bool frame)
        {
            var sheet = Sheet;
            canvas.Fill(sheet.SheetRect, IsMonoMode ? sheet.PaperColor : -1);
            if (frame) canvas.Frame(sheet.PrintableRect, unchecked((int)0xFF808080));
            foreach (var c in sheet.Cutlines(true))
                canvas.Fill(sheet.IsPortrait ? new Rectangle(0, c, sheet.SheetRect.Width, 1) : new Rectangle(c, 0, 1, sheet.SheetRect.Height), unchecked((int)0xFF808080));
            foreach (var o in sheet.Objects) o.Draw(canvas);
        }

        /// <summary>The sheet (or a part of it) drawn at the printer resolution.</summary>
        public Raster Rasterize(Rectangle rect, int backColor)
        {
            var res = Sheet.Resolution;
            var raster = new Raster(Math.Max(1, rect.Width * res.Width / 720), Math.Max(1, rect.Height * res.Height / 720), backColor);
            var canvas = new IPtCanvas { Target = raster, WindowOrg = rect.Location, WindowExt = new Size(720, 720), ViewportExt = res, Mode = 1 };
            Render(canvas, false);
            return raster;
        }
    }

    /// <summary>A layout sheet: media, size, margins, orientation, cutlines and its objects.</summary>
    public class ILayoutSheet
    {
        public string Name = "";
        public int MediaId;
        public int PaperWidth = 720, Length = 1440, MinLength = 180, MaxLength = 72000;
        public bool IsPortrait = true, IsAuto = true, IsBottomToTop;
        public int[] Margin = { 0, 0, 0, 0 };
        public int MinMargin, MinSideMargin;
        public int InkColor = unchecked((int)0xFF000000), PaperColor = -1;
        public Size Resolution = new Size(180, 180);
        public List<int> FreeCutlines = new List<int>();
        public int RegularCutline;
        public List<IPtObj> Objects = new List<IPtObj>();

        /// <summary>Length along the feed: fixed, or with auto length what the objects need.</summary>
        [JsonIgnore]
        public int CurrentLength
        {
            get
            {
                if (!IsAuto || Objects.Count == 0) return Length;
                var r = ILbx.Union(Objects);
                int need = (IsPortrait ? r.Bottom : r.Right) + Margin[IsPortrait ? 3 : 2];
                return Math.Min(MaxLength, Math.Max(MinLength, need));
            }
        }

        [JsonIgnore] public Rectangle SheetRect => IsPortrait ? new Rectangle(0, 0, PaperWidth, CurrentLength) : new Rectangle(0, 0, CurrentLength, PaperWidth);
        [JsonIgnore]
        public Rectangle PrintableRect
        {
            get
            {
                var s = SheetRect;
                return Rectangle.FromLTRB(Margin[0], Margin[1], Math.Max(Margin[0], s.Right - Margin[2]), Math.Max(Margin[1], s.Bottom - Margin[3]));
            }
        }

        /// <summary>Cut positions along the feed: the free ones, plus the regular ones if asked.</summary>
        public List<int> Cutlines(bool includeRegular)
        {
            var list = new List<int>(FreeCutlines);
            if (includeRegular && RegularCutline > 0)
                for (int p = RegularCutline; p < CurrentLength; p += RegularCutline) list.Add(p);
            return list.Distinct().OrderBy(p => p).ToList();
        }

        public ILayoutSheet CopyGeometry()
        {
            var copy = (ILayoutSheet)MemberwiseClone();
            copy.Margin = (int[])Margin.Clone();
            copy.FreeCutlines = new List<int>(FreeCutlines);
            copy.Objects = new List<IPtObj>();
            return copy;
        }
    }

    /// <summary>A label object. Property sets the engine does not interpret are kept as JSON by name.</summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "$kind")]
    [JsonDerivedType(typeof(IPtObj), "Obj")]
    [JsonDerivedType(typeof(ITextObj), "Text")]
    [JsonDerivedType(typeof(IBcdObj), "Barcode")]
    [JsonDerivedType(typeof(IGrpObj), "Group")]
    [JsonDerivedType(typeof(ITableObj), "Table")]
    [JsonDerivedType(typeof(ICableObj), "Cable")]
    [JsonDerivedType(typeof(IPolyObj), "Poly")]
    [JsonDerivedType(typeof(IArrangeObj), "Arrange")]
    [JsonDerivedType(typeof(IBitmapObj), "Bitmap")]
    [JsonDerivedType(typeof(IBkgrObj), "Background")]
    [JsonDerivedType(typeof(ICalendarObj), "Calendar")]
    [JsonDerivedType(typeof(IClipartObj), "Clipart")]
    [JsonDerivedType(typeof(IDateTimeObj), "DateTime")]
    [JsonDerivedType(typeof(IFrameObj), "Frame")]
    [JsonDerivedType(typeof(IRectObj), "Rect")]
    [JsonDerivedType(typeof(ISymbolObj), "Symbol")]
    [JsonDerivedType(typeof(IPictObj), "Pict")]
    [JsonDerivedType(typeof(IMontageObj), "Montage")]
    public class IPtObj
    {
        public int Id;
        public string Type = "";
        public Rectangle Position;
        public int Angle;
        public string Text = "";
        public string Name = "";
        public int LinkId, LinkState;
        public int PenColor = unchecked((int)0xFF000000), BrushColor = unchecked((int)0xFF000000), BackColor;
        public SortedDictionary<string, string> Props = new SortedDictionary<string, string>();
        public List<IPtObj> Children = new List<IPtObj>();
        /// <summary>The caller's wrapper of this object; not saved.</summary>
        [JsonIgnore] public object Tag;

        public static IPtObj New(string type)
        {
            IPtObj obj = type switch
            {
                "Text" => new ITextObj(),
                "Arrange" => new IArrangeObj(),
                "Barcode" => new IBcdObj(),
                "Group" => new IGrpObj(),
                "Table" => new ITableObj { Rows = 2, Columns = 2 },
                "Cable" or "CableLabel" => new ICableObj { Rows = 1, Columns = 1 },
                "Poly" or "Line" => new IPolyObj(),
                "Image" or "Bitmap" => new IBitmapObj(),
                "Background" => new IBkgrObj(),
                "Calendar" => new ICalendarObj(),
                "Clipart" => new IClipartObj(),
                "DateTime" => new IDateTimeObj(),
                "Frame" => new IFrameObj(),
                "Rect" or "Shape" => new IRectObj(),
                "Symbol" => new ISymbolObj(),
                "Pict" => new IPictObj(),
                "Montage" => new IMontageObj(),
                _ => new IPtObj(),
            };
            obj.Type = type;
            return obj;
        }

        public T Get<T>(string name) where T : class, new() => Props.TryGetValue(name, out var s) ? JsonSerializer.Deserialize<T>(s, Json.Options) : new T();
        public void Set<T>(string name, T value) => Props[name] = JsonSerializer.Serialize(value, Json.Options);

        public virtual void MoveBy(int dx, int dy)
        {
            Position.Offset(dx, dy);
            foreach (var c in Children) c.MoveBy(dx, dy);
        }

        /// <summary>Puts the object in a new box; the children follow in proportion.</summary>
        public virtual void MoveTo(Rectangle rect)
        {
            var old = Position;
            foreach (var c in Children)
            {
                var p = c.Position;
                int X(int x) => old.Width == 0 ? rect.X : rect.X + (int)((long)(x - old.X) * rect.Width / old.Width);
                int Y(int y) => old.Height == 0 ? rect.Y : rect.Y + (int)((long)(y - old.Y) * rect.Height / old.Height);
                c.MoveTo(Rectangle.FromLTRB(X(p.Left), Y(p.Top), X(p.Right), Y(p.Bottom)));
            }
            Position = rect;
        }

        public IPtObj Clone(ILbx doc)
        {
            var copy = JsonSerializer.Deserialize<IPtObj>(JsonSerializer.Serialize(this, Json.Options), Json.Options);
            copy.Renumber(doc);
            return copy;
        }

        public virtual void Renumber(ILbx doc)
        {
            Id = doc.NewId();
            foreach (var c in Children) c.Renumber(doc);
        }

        public virtual void Draw(IPtCanvas canvas)
        {
            if (BackColor != 0) canvas.Fill(Position, BackColor);
            canvas.Frame(Position, PenColor);
            foreach (var c in Children) c.Draw(canvas);
        }
    }

    /// <summary>Text with a caret and a selection; each line is drawn as a bar of its length.</summary>
    public class ITextObj : IPtObj
    {
        [JsonIgnore] public int Caret, SelStart, SelEnd;
        [JsonIgnore] public bool Editing, Unsettled;

        public void Insert(string text)
        {
            DeleteSelection();
            Caret = Math.Clamp(Caret, 0, Text.Length);
            Text = Text.Insert(Caret, text);
            Caret += text.Length;
            SelStart = SelEnd = Caret;
        }

        public bool DeleteSelection()
        {
            int s = Math.Clamp(Math.Min(SelStart, SelEnd), 0, Text.Length), e = Math.Clamp(Math.Max(SelStart, SelEnd), 0, Text.Length);
            if (s == e) return false;
            Text = Text.Remove(s, e - s);
            Caret = SelStart = SelEnd = s;
            return true;
        }

        /// <summary>Deletes count characters after the caret (before it where count is negative).</summary>
        public bool Delete(int count)
        {
            Caret = Math.Clamp(Caret, 0, Text.Length);
            int s = count < 0 ? Math.Max(0, Caret + count) : Caret, e = count < 0 ? Caret : Math.Min(Text.Length, Caret + count);
            if (s == e) return false;
            Text = Text.Remove(s, e - s);
            Caret = SelStart = SelEnd = s;
            return true;
        }

        public override void Draw(IPtCanvas canvas)
        {
            base.Draw(canvas);
            var lines = Text.Split('\r');
            int h = Position.Height / Math.Max(1, lines.Length);
            for (int i = 0; i < lines.Length; i++)
            {
                int w = Math.Min(Position.Width, lines[i].Length * h * 3 / 5);
                canvas.Fill(new Rectangle(Position.X, Position.Y + i * h + h / 4, w, Math.Max(1, h / 2)), BrushColor);
            }
        }
    }

    /// <summary>A barcode: protocol code and data, checked against what the protocol can encode.</summary>
    public class IBcdObj : IPtObj
    {
        public int Protocol;

        /// <summary>Whether the protocol (002's BarcodeProtocol codes) can encode the data.</summary>
        public static bool CheckData(int protocol, string data)
        {
            if (string.IsNullOrEmpty(data)) return false;
            bool Digits(params int[] lengths) => data.All(char.IsAsciiDigit) && (lengths.Length == 0 || lengths.Contains(data.Length));
            return protocol switch
            {
                0 => data.All(c => char.IsAsciiDigit(c) || (c >= 'A' && c <= 'Z') || " -.$/+%*".Contains(c)),
                1 => Digits() && data.Length % 2 == 0,
                2 => Digits(11, 12),
                3 => Digits(6, 7, 8),
                4 => Digits(12, 13),
                5 => Digits(7, 8),
                6 => data.All(c => char.IsAsciiDigit(c) || "-$:/.+ABCD".Contains(c)),
                7 or 8 => data.All(c => c < 128),
                9 or 22 => Digits(5, 9, 11, 20, 25, 29, 31),
                11 => Digits(14, 15),
                12 => Digits(17, 18),
                _ => true,
            };
        }

        public override void Draw(IPtCanvas canvas)
        {
            base.Draw(canvas);
            int x = Position.X, step = Math.Max(1, Position.Width / Math.Max(1, Text.Length * 8 + 1));
            foreach (byte b in Encoding.UTF8.GetBytes(Text))
                for (int i = 0; i < 8; i++, x += step)
                    if ((b >> i & 1) != 0) canvas.Fill(new Rectangle(x, Position.Y, step, Position.Height), BrushColor);
        }
    }

    /// <summary>A group; its members are its children.</summary>
    public class IGrpObj : IPtObj
    {
        public void Fit()
        {
            if (Children.Count > 0) Position = ILbx.Union(Children);
        }
    }

    /// <summary>A line or polyline through points.</summary>
    public class IPolyObj : IPtObj
    {
        public int Shape;
        public List<Point> Points = new List<Point>();

        public override void MoveBy(int dx, int dy)
        {
            base.MoveBy(dx, dy);
            for (int i = 0; i < Points.Count; i++) Points[i] = new Point(Points[i].X + dx, Points[i].Y + dy);
        }

        public void Add(Point point)
        {
            Points.Add(point);
            Position = Rectangle.FromLTRB(Points.Min(p => p.X), Points.Min(p => p.Y), Points.Max(p => p.X), Points.Max(p => p.Y));
        }
    }

    /// <summary>A table cell: its address, span, colours and the object in it.</summary>
    public class ITableCell
    {
        public Point Address;
        public Size Span = new Size(1, 1);
        public int Brush = unchecked((int)0xFF000000), Back;
        public string Draw = "";
        public IPtObj Object;
    }

    /// <summary>A grid of cells addressed from (1, 1); column widths and row heights in LBX units.</summary>
    public class ITableObj : IPtObj
    {
        public int Rows, Columns;
        public List<int> Widths = new List<int>(), Heights = new List<int>();
        public List<ITableCell> Cells = new List<ITableCell>();

        /// <summary>Fills in missing cells and spreads the widths and heights over the box.</summary>
        public void Layout()
        {
            while (Widths.Count < Columns) Widths.Add(0);
            while (Heights.Count < Rows) Heights.Add(0);
            Widths.RemoveRange(Columns, Widths.Count - Columns);
            Heights.RemoveRange(Rows, Heights.Count - Rows);
            for (int i = 0; i < Columns; i++) if (Widths[i] <= 0) Widths[i] = Math.Max(1, Position.Width / Columns);
            for (int i = 0; i < Rows; i++) if (Heights[i] <= 0) Heights[i] = Math.Max(1, Position.Height / Rows);
            Cells.RemoveAll(c => c.Address.X > Columns || c.Address.Y > Rows);
            for (int y = 1; y <= Rows; y++)
                for (int x = 1; x <= Columns; x++)
                    if (CellAt(new Point(x, y)) == null) Cells.Add(new ITableCell { Address = new Point(x, y) });
            Cells.Sort((a, b) => a.Address.Y != b.Address.Y ? a.Address.Y - b.Address.Y : a.Address.X - b.Address.X);
            Position.Size = new Size(Widths.Sum(), Heights.Sum());
        }

        /// <summary>The cell that covers the address, spans included.</summary>
        public ITableCell CellAt(Point adr) => Cells.FirstOrDefault(c => adr.X >= c.Address.X && adr.X < c.Address.X + c.Span.Width && adr.Y >= c.Address.Y && adr.Y < c.Address.Y + c.Span.Height);

        public Rectangle CellRect(ITableCell cell)
        {
            int x = Position.X + Widths.Take(cell.Address.X - 1).Sum(), y = Position.Y + Heights.Take(cell.Address.Y - 1).Sum();
            return new Rectangle(x, y, Widths.Skip(cell.Address.X - 1).Take(cell.Span.Width).Sum(), Heights.Skip(cell.Address.Y - 1).Take(cell.Span.Height).Sum());
        }

        public ITableCell CellAtPoint(Point point) => Cells.Where(c => CellAt(c.Address) == c).FirstOrDefault(c => CellRect(c).Contains(point));

        public override void MoveBy(int dx, int dy)
        {
            base.MoveBy(dx, dy);
            foreach (var c in Cells) c.Object?.MoveBy(dx, dy);
        }

        public override void MoveTo(Rectangle rect)
        {
            int w = Position.Width, h = Position.Height;
            for (int i = 0; i < Columns; i++) Widths[i] = w == 0 ? rect.Width / Columns : Widths[i] * rect.Width / w;
            for (int i = 0; i < Rows; i++) Heights[i] = h == 0 ? rect.Height / Rows : Heights[i] * rect.Height / h;
            Position = rect;
            Layout();
            Position.Location = rect.Location;
            foreach (var c in Cells.Where(c => c.Object != null)) c.Object.MoveTo(CellRect(c));
        }

        public override void Renumber(ILbx doc)
        {
            base.Renumber(doc);
            foreach (var c in Cells) c.Object?.Renumber(doc);
        }

        public override void Draw(IPtCanvas canvas)
        {
            base.Draw(canvas);
            foreach (var c in Cells.Where(c => CellAt(c.Address) == c))
            {
                if (c.Back != 0) canvas.Fill(CellRect(c), c.Back);
                canvas.Frame(CellRect(c), PenColor);
                c.Object?.Draw(canvas);
            }
        }
    }

    /// <summary>A cable label: a table of one or more cells with the cable's settings.</summary>
    public class ICableObj : ITableObj { }

    /// <summary>A rectangle, ellipse or rounded rectangle (Shape 1), whose corner radius runs across and down.</summary>
    public class IRectObj : IPtObj
    {
        public int Shape;
        public Size Radius;

        /// <summary>The corner radius as drawn: at most half the box.</summary>
        [JsonIgnore] public Size Corner => new Size(Math.Min(Radius.Width, Math.Abs(Position.Width) / 2), Math.Min(Radius.Height, Math.Abs(Position.Height) / 2));

        /// <summary>A rounded rectangle is drawn row by row; in the corners each row's ends are set in along a quarter ellipse.</summary>
        public override void Draw(IPtCanvas canvas)
        {
            var c = Corner;
            if (Shape != 1 || c.Width == 0 || c.Height == 0) { base.Draw(canvas); return; }
            var p = Position;
            var r = Rectangle.FromLTRB(Math.Min(p.Left, p.Right), Math.Min(p.Top, p.Bottom), Math.Max(p.Left, p.Right), Math.Max(p.Top, p.Bottom));
            int last = c.Width;
            for (int y = r.Top; y < r.Bottom; y++)
            {
                int d = Math.Max(Math.Max(r.Top + c.Height - y, y + 1 - r.Bottom + c.Height), 0);
                int i = c.Width - (int)(c.Width * Math.Sqrt(1 - Math.Pow(d / (double)c.Height, 2))), a = Math.Min(i, last), w = Math.Abs(i - last) + 1;
                if (BackColor != 0) canvas.Fill(new Rectangle(r.Left + i, y, r.Width - 2 * i, 1), BackColor);
                canvas.Fill(new Rectangle(r.Left + a, y, w, 1), PenColor);
                canvas.Fill(new Rectangle(r.Right - a - w, y, w, 1), PenColor);
                last = i;
            }
            canvas.Fill(new Rectangle(r.Left + c.Width, r.Top, r.Width - 2 * c.Width, 1), PenColor);
            canvas.Fill(new Rectangle(r.Left + c.Width, r.Bottom - 1, r.Width - 2 * c.Width, 1), PenColor);
        }
    }

    /// <summary>A picture; taking one, its box keeps its width and takes the picture's proportions.</summary>
    public class IBitmapObj : IPtObj
    {
        public void Import(byte[] picture)
        {
            var size = PictureSize(picture);
            if (size.Width > 0 && size.Height > 0) Position.Height = (int)((long)Position.Width * size.Height / size.Width);
        }

        /// <summary>The size in a PNG, GIF, BMP, ICO, JPEG, TIFF, EMF or placeable WMF header; empty for anything else.</summary>
        static Size PictureSize(byte[] d)
        {
            bool le = d.Length > 0 && d[0] != 'M';
            int U16(int at) => le ? d[at] | d[at + 1] << 8 : d[at] << 8 | d[at + 1];
            int I32(int at) => le ? U16(at) | U16(at + 2) << 16 : U16(at) << 16 | U16(at + 2);
            try
            {
                if (d[0] == 0x89 && d[1] == 'P') { le = false; return new Size(I32(16), I32(20)); }
                if (d[0] == 'G' && d[1] == 'I' && d[2] == 'F') return new Size(U16(6), U16(8));
                if (d[0] == 'B' && d[1] == 'M') return new Size(I32(18), Math.Abs(I32(22)));
                if (I32(0) == 0x10000) return new Size(d[6] == 0 ? 256 : d[6], d[7] == 0 ? 256 : d[7]);
                if (I32(0) == 1 && I32(40) == 0x464D4520) return new Size(I32(32) - I32(24), I32(36) - I32(28));
                if (I32(0) == unchecked((int)0x9AC6CDD7)) return new Size((short)U16(10) - (short)U16(6), (short)U16(12) - (short)U16(8));
                if ((d[0] == 'I' && d[1] == 'I' || d[0] == 'M' && d[1] == 'M') && U16(2) == 42)
                {
                    int ifd = I32(4), w = 0, h = 0;
                    for (int e = ifd + 2; e < ifd + 2 + 12 * U16(ifd); e += 12)
                    {
                        int value = U16(e + 2) == 3 ? U16(e + 8) : I32(e + 8);
                        if (U16(e) == 256) w = value;
                        if (U16(e) == 257) h = value;
                    }
                    return new Size(w, h);
                }
                le = false;
                for (int at = 2; d[0] == 0xFF && d[1] == 0xD8 && d[at] == 0xFF; at += 2 + U16(at + 2))
                    if (d[at + 1] >= 0xC0 && d[at + 1] <= 0xCF && d[at + 1] != 0xC4 && d[at + 1] != 0xC8 && d[at + 1] != 0xCC) return new Size(U16(at + 7), U16(at + 5));
            }
            catch (IndexOutOfRangeException) { }
            return Size.Empty;
        }
    }

    // Wrapper-facing names for the kinds that need no state of their own.
    public class IArrangeObj : ITextObj { }
    public class IBkgrObj : IPtObj { }
    public class ICalendarObj : IPtObj { }
    public class IClipartObj : IPtObj { }
    public class IDateTimeObj : IPtObj { }
    public class IFrameObj : IPtObj { }
    public class ISymbolObj : IPtObj { }
    public class IPictObj : IPtObj { }
    public class IMontageObj : IPtObj { }

    /// <summary>
    /// A drawing target: a software buffer with a Windows-style mapping from logical units to
    /// pixels (window origin and extent, viewport origin and extent).
    /// </summary>
    public class IPtCanvas
    {
        public IntPtr Hdc;
        public Raster Target;
        public int Mode;
        public Point WindowOrg, ViewportOrg;
        public Size WindowExt = new Size(1, 1), ViewportExt = new Size(1, 1);
        public Rectangle Caret;
        public string[] Fonts = new string[0];

        public Point ToDevice(Point p) => Mode == 0 ? new Point(p.X - WindowOrg.X + ViewportOrg.X, p.Y - WindowOrg.Y + ViewportOrg.Y)
            : new Point((int)((long)(p.X - WindowOrg.X) * ViewportExt.Width / WindowExt.Width) + ViewportOrg.X, (int)((long)(p.Y - WindowOrg.Y) * ViewportExt.Height / WindowExt.Height) + ViewportOrg.Y);

        public Rectangle ToDevice(Rectangle r)
        {
            Point a = ToDevice(r.Location), b = ToDevice(new Point(r.Right, r.Bottom));
            return Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(Math.Max(a.X, b.X), Math.Min(a.X, b.X) + 1), Math.Max(Math.Max(a.Y, b.Y), Math.Min(a.Y, b.Y) + 1));
        }

        /// <summary>A device attached without a size gets a buffer as large as the first drawing needs.</summary>
        Raster Buffer(Rectangle device) => Target ??= Hdc != IntPtr.Zero ? new Raster(Math.Max(1, device.Right), Math.Max(1, device.Bottom), 0) : null;

        public void Fill(Rectangle logical, int argb) => Buffer(ToDevice(logical))?.Fill(ToDevice(logical), argb);
        public void Frame(Rectangle logical, int argb) => Buffer(ToDevice(logical))?.Frame(ToDevice(logical), argb);
    }

    /// <summary>The JSON settings of the document file and of the property sets.</summary>
    public static class Json
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new ColorConverter(), new RectangleConverter(), new StreamConverter() },
        };

        class ColorConverter : JsonConverter<Color>
        {
            public override Color Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => Color.FromArgb(r.GetInt32());
            public override void Write(Utf8JsonWriter w, Color v, JsonSerializerOptions o) => w.WriteNumberValue(v.ToArgb());
        }

        class RectangleConverter : JsonConverter<Rectangle>
        {
            public override Rectangle Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o)
            {
                var a = r.GetString().Split(',').Select(int.Parse).ToArray();
                return new Rectangle(a[0], a[1], a[2], a[3]);
            }
            public override void Write(Utf8JsonWriter w, Rectangle v, JsonSerializerOptions o) => w.WriteStringValue($"{v.X},{v.Y},{v.Width},{v.Height}");
        }

        class StreamConverter : JsonConverter<MemoryStream>
        {
            public override MemoryStream Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => new MemoryStream(r.GetBytesFromBase64());
            public override void Write(Utf8JsonWriter w, MemoryStream v, JsonSerializerOptions o) => w.WriteBase64StringValue(v.ToArray());
        }
    }

    // Native layouts of the cable data; sizes as 002's Native() methods write them.
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct _DiecutFlagLabelData { }
    [StructLayout(LayoutKind.Sequential, Size = 5)] public struct _FacePlateData { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct _FlagData { }
    [StructLayout(LayoutKind.Sequential, Size = 2)] public struct _GeneralData { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct _HeatShrinkData { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct _PVCTubeData { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] public struct _PunchDownData { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] public struct _SelfLamiData { }
    [StructLayout(LayoutKind.Sequential, Size = 14)] public struct _WrapData { }
}
