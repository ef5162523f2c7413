/*
 * Tests that drive the label library through its public factories, objects and printing calls, and
 * check the results by reading back text, boxes, cell addresses and the PNG pages and report files
 * a print or transfer writes. xUnit builds a new instance for each test, so the constructor gives
 * every test its own temporary folder and sets LBXENGINE_OUTPUT to its "out" subfolder before
 * Initialize runs; Dispose deletes that folder recursively. Most tests start from Label, a layout
 * with one text and one barcode, and many reopen a saved file so that they check what survives
 * saving.
 */
using System.Data;
using System.Drawing;
using System.IO.Compression;
using LibLbx;
using Xunit;

// 002 through its public API as 005 calls it, on the engine stand-in's catalogue printers; print
// and transfer output goes to a fresh folder named by LBXENGINE_OUTPUT.
public class LibLbxTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("liblbx").FullName;

    public LibLbxTests()
    {
        Environment.SetEnvironmentVariable("LBXENGINE_OUTPUT", Path.Combine(_dir, "out"));
        LibLbx.LibLbx.Initialize("en-US", "tests", "");
    }

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Builds a layout on the named printer with a text "Hello" in a default box and an EAN-13
    /// barcode at (100, 400, 800, 300). 4901234567894 has a valid check digit (the weighted sum of
    /// the first twelve digits is 126, and 10 − 6 gives 4), so only MistakesAreRefused triggers a
    /// digit error.
    /// </summary>
    private static ILbx Label(out ITextObj text, out IBarcodeObj barcode, string printer = "Label Printer 100")
    {
        var lbx = LbxFactory.Create(printer, 0);
        text = (ITextObj)lbx.AddNewObject(ObjectType.Text);
        text.Text = "Hello";
        barcode = (IBarcodeObj)lbx.AddNewObject(ObjectType.Barcode, new Rectangle(100, 400, 800, 300), false);
        barcode.SetBarcodeProperty(new BarcodeProperty { Protocol = BarcodeProtocol.EAN13, Data = "4901234567894" });
        return lbx;
    }

    [Fact]
    public void CreateEditSaveAndLoadRoundTrip()
    {
        var lbx = Label(out var text, out var barcode);
        text.SetFontName("Courier New");
        text.SetFontSize(200); // tenths of a point
        text.SetTextUnderLine(2); // the line kind: double
        Assert.Equal(new Size(600, 360), text.Position.Size); // auto length: the width follows text and font
        text.MoveTo(30, 20);
        var path = Path.Combine(_dir, "a.lbx");
        Assert.True(lbx.Save(path));

        var loaded = LbxFactory.CreateFromPath(path);
        var objs = loaded.GetPtObjects();
        // Compares the exported objects of the layout in memory with those of the loaded file, so
        // any property that saving drops shows up as a difference.
        Assert.Equal(lbx.ExportObjects(lbx.GetPtObjects()), loaded.ExportObjects(objs));
        var t = Assert.IsAssignableFrom<ITextObj>(objs[0]);
        Assert.Equal(("Hello", "Courier New", 200, 2, text.Position), (t.Text, t.GetFontProperty().FontName, t.GetFontProperty().FontSize, t.GetFontProperty().Underline, t.Position));
        Assert.Equal("4901234567894", ((IBarcodeObj)objs[1]).GetBarcodeProperty().Data);
        // Two calls to GetPtObjects must return the same instances, not fresh copies, because
        // callers keep references to the objects they edit.
        Assert.Same(objs[0], loaded.GetPtObjects()[0]);
    }

    [Fact]
    public void NumberingTheSelectedDigitsCountsThemUpAndCanBeTakenOff()
    {
        var lbx = Label(out var text, out _);
        text.Text = "No.007";
        (text.SelectionStart, text.SelectionEnd) = (3, 6);
        text.IsNumberingWithinSelection = true;
        Assert.True(text.IsNumbering && text.IsNumberingWithinSelection);
        lbx.IncreaseNumbering(5);
        Assert.Equal("No.012", text.Text);
        text.IsNumberingWithinSelection = false;
        Assert.False(text.IsNumbering);
    }

    // As 004's EditTextObjectHandler edits a clicked-in text: DeleteText(n, true) only asks,
    // DeleteText(n) deletes, ResizeBlock and SetCurrentFont follow each key, Enter arrives as "\r"
    // and a pasted line break as "\r\n".
    [Fact]
    public void BackspaceDeleteAndLineBreakWhileTyping()
    {
        var lbx = Label(out var text, out _);
        lbx.DefaultFontSB = "Arial";
        text.SetFontName("Courier New");
        text.SetTextControl(TextControl.TextWithFreePosition);
        // Key copies one keystroke: it asks first, deletes only when the answer is yes, then
        // resizes and resets the font. A negative count deletes before the caret and a positive
        // one deletes forwards or removes the selection.
        bool Key(int n) { bool can = text.DeleteText(n, true); if (can) text.DeleteText(n); text.ResizeBlock(true, true, 0); text.SetCurrentFont(); return can; }
        Assert.True(Key(-1));
        // The caret starts after the last character, so one backspace removes the "o".
        Assert.Equal("Hell", text.Text);
        (text.SelectionStart, text.SelectionEnd) = (1, 3);
        // Positions 1 to 3 of "Hell" select "el", which leaves "Hl". The font stays "Courier New"
        // and does not fall back to the DefaultFontSB of "Arial".
        Assert.True(Key(1));
        Assert.Equal(("Hl", "Courier New"), (text.Text, text.GetFontProperty().FontName));
        text.SetCaretPos(null, 0);
        // A backspace at position 0 has nothing to delete, so the ask returns false and the text
        // stays as it is.
        Assert.False(Key(-1));
        int oneLine = text.Position.Height;
        text.AddText("\r\n");
        text.ResizeBlock(true, true, 0);
        // The pasted "\r\n" is stored as a single "\r", and the second line doubles the box
        // height.
        Assert.Equal(("\rHl", 2 * oneLine), (text.Text, text.Position.Height));
        text.MoveCaret(null, InputKey.Up, false, false);
        Assert.Equal(0, text.GetCaretPos());
    }

    // A clicked-in text grows both ways, in the direction it runs, and turns its box when made
    // vertical; auto length then grows downwards. 004 passes tenths of a point.
    [Fact]
    public void TypedTextTakesItsSizeFromTenthsOfAPointAlongItsDirection()
    {
        var text = (ITextObj)LbxFactory.Create("Label Printer 100", 0).AddNewObject(ObjectType.Text);
        text.SetTextControl(TextControl.TextWithFreePosition);
        text.SetFontSize(240);
        text.AddText("Hello");
        text.ResizeBlock(true, true, 0);
        // The box is 720 by 288 at size 240: "Hello" takes 144 per character along the line, and
        // the height is two of those steps.
        Assert.Equal(new Size(720, 288), text.Position.Size);
        text.IsVertical = true;
        Assert.Equal(new Size(288, 720), text.Position.Size);
        text.SetCaretPos(null, 0);
        text.MoveCaret(null, InputKey.Down, false, false);
        Assert.Equal(1, text.GetCaretPos());
        text.SetTextControl(TextControl.AutoLen);
        text.AddText(" World!");
        // In AutoLen the box grows only down the vertical run: "Hello World!" has 12 characters,
        // and 12 × 144 gives 1728, while the width stays 288.
        Assert.Equal(new Size(288, 1728), text.Position.Size);
    }

    // A dragged frame (TextWithFrame) and a fixed frame keep their box; long text keeps its width.
    [Fact]
    public void FixedFrameKeepsItsBoxWhileTypedInto()
    {
        var text = (ITextObj)LbxFactory.Create("Label Printer 100", 0).AddNewObject(ObjectType.Text, new Rectangle(100, 100, 1500, 300), false);
        text.SetTextControl(TextControl.FixedFrame);
        text.AddText("AB");
        text.ResizeBlock(true, true, 0);
        Assert.Equal(new Rectangle(100, 100, 1500, 300), text.Position);
        text.SetTextControl(TextControl.AutoFixed);
        text.ResizeBlock(true, true, 0);
        // AutoFixed keeps the position and the width of 1500 but cuts the height from 300 down to
        // one line of 144.
        Assert.Equal(new Rectangle(100, 100, 1500, 144), text.Position);
    }

    // Under "Click on text: Edit" 004 starts editing where the body of a text not yet edited hits as Nowhere.
    [Fact]
    public void ClickOnTextBodyHitsNowhereBeforeEditing()
    {
        var lbx = Label(out var text, out _);
        // The centre of the text's box, which lies inside the body and away from the handles.
        var body = new Point(text.Position.X + text.Position.Width / 2, text.Position.Y + text.Position.Height / 2);
        Assert.Equal(0, text.HitTest(body, null, lbx.HandleSize));
    }

    [Fact]
    public void CombinedCharactersCanBeTakenOff()
    {
        Label(out var text, out _);
        (text.SelectionStart, text.SelectionEnd) = (0, 3);
        // Characters 0 to 3 are combined first. After ResetSelect the text reports them as Set,
        // and a second SetKumimoji(null) takes the combining off again.
        Assert.True(text.SetKumimoji(null));
        text.ResetSelect();
        Assert.Equal(KumiPossibility.Set, text.CanKumimoji);
        Assert.True(text.SetKumimoji(null));
        Assert.Equal(KumiPossibility.Unset, text.CanKumimoji);
    }

    [Fact]
    public void GroupUngroupAndZOrder()
    {
        var lbx = Label(out var text, out var barcode);
        var group = (IGroupObj)lbx.AddNewObject(ObjectType.Group, Rectangle.Empty, false);
        // Grouping takes the two objects out of the layout's list and puts the group in their
        // place, with a box that spans both of them.
        Assert.True(group.Group([text, barcode]));
        Assert.Equal([group], lbx.GetPtObjects());
        Assert.Equal(Rectangle.Union(text.Position, barcode.Position), group.Position);
        group.MoveTo(10, 10);
        Assert.Equal([text, barcode], group.UngroupAndDelete());
        Assert.Equal([text, barcode], lbx.GetPtObjects());
        // The barcode started at (100, 400), so moving the group shifted its members by (10, 10)
        // before they were ungrouped.
        Assert.Equal(new Point(110, 410), barcode.Position.Location);

        Assert.True(lbx.CanMoveZOrder(MoveZOrderType.AbsoluteBackground, [barcode]));
        lbx.MoveZOrder(MoveZOrderType.AbsoluteBackground, [barcode]);
        // GetPtObjects lists objects from back to front, so the object sent to the absolute
        // background comes first.
        Assert.Equal([barcode, text], lbx.GetPtObjects());
        // An object that is already at the back cannot move further back, so a relative move is
        // refused.
        Assert.False(lbx.CanMoveZOrder(MoveZOrderType.RelativeBackground, [barcode]));
    }

    // As 004 drags out a new shape by its Center handle; 004 makes negative sizes positive on release.
    [Fact]
    public void NewShapeSpansFromThePressPointToThePointer()
    {
        var shape = LbxFactory.Create("Label Printer 100", 0).AddNewObject(ObjectType.Shape, new Rectangle(100, 100, 1, 1), false, true);
        shape.MoveHandleTo(null, HandleNumber.Center, new Point(400, 250), SelectMode.Start, false);
        shape.MoveHandleTo(null, HandleNumber.CenterPointForRoundedCorners, new Point(120, 120));
        // The first call fixes the press point at (100, 100). The pointer at (400, 250) gives a
        // width of 300 and a height of 150, and moving the rounded-corner handle does not change
        // the box.
        Assert.Equal(new Rectangle(100, 100, 300, 150), shape.Position);
        shape.MoveHandleTo(null, HandleNumber.Center, new Point(50, 40), SelectMode.Start, false);
        // A pointer above and to the left of the press point gives negative sizes: 50 − 100 = −50
        // and 40 − 100 = −60.
        Assert.Equal(new Rectangle(100, 100, -50, -60), shape.Position);
    }

    // As PtTableObjectProperty.InsertCells: the row goes in at the selected cell, whose handle is
    // passed as index, and the new row is read back at addresses 1..Size.
    [Fact]
    public void NewTableFillsItsBoxAndTakesARowAtAMiddleCell()
    {
        var box = new Rectangle(100, 100, 900, 300);
        var table = (ITableObj)LbxFactory.Create("Label Printer 100", 0).AddNewObject(ObjectType.Table, box, false);
        table.SetTableProperty(new TableProperty { Size = new Size(3, 3), CanKeepSize = true });
        // The table keeps the box it was added with, so each cell of the 3×3 grid is 300 by 100.
        Assert.Equal(box, table.Position);
        var cell = table.GetCell(new Point(2, 2));
        table.InsertRow(table.AdrToHandle(cell.Address), new Rectangle(1, cell.Address.Y, 1, cell.Span.Height));
        // The new row goes in above row 2. This pushes the held cell down to (2, 3), makes the
        // table 3 columns by 4 rows, and adds 100 to the height.
        Assert.Equal((new Size(3, 4), new Point(2, 3), 400), (table.Size, cell.Address, table.Position.Height));
        // Every cell of the new row reads back its own address (x, 2), with no merging into the
        // row below it.
        Assert.All(Enumerable.Range(1, 3), x => Assert.Equal(new Point(x, 2), table.GetCell(new Point(x, cell.Address.Y - 1)).Address));
        // As 004's EmptyTableCellCaret reads the handle of a cell's text: 0 is no cell, the first cell is a cell.
        var first = table.GetCell(new Point(1, 1));
        // The text object of cell (1, 1) leads back to that cell's handle.
        int handle = table.GetCellHandleHasObj(first.GetTextObject(true));
        // The first cell's outside rectangle is the top-left 300 by 100 of the box. Passing the
        // table itself finds no cell and returns 0.
        Assert.Equal((new Rectangle(100, 100, 300, 100), 0), (table.GetCellRect(handle, CellSide.Outside), table.GetCellHandleHasObj(table)));
    }

    // As PtTableObjectProperty merges a column's rows 1-2 of a 3×3 table and then inserts or deletes
    // the row of a cell in row 2.
    private static ITableObj MergedTable()
    {
        var table = (ITableObj)LbxFactory.Create("Label Printer 100", 0).AddNewObject(ObjectType.Table, new Rectangle(100, 100, 900, 300), false);
        table.SetTableProperty(new TableProperty { Size = new Size(3, 3), CanKeepSize = true });
        // The merge spans column 1, rows 1 and 2. "C" sits in the unmerged cell (1, 3) under it,
        // so it shows where that cell moves to.
        table.CmbOn(new Rectangle(1, 1, 1, 2));
        table.GetCell(new Point(1, 3)).GetTextObject(true).Text = "C";
        return table;
    }

    [Fact]
    public void MergedCellTakesInARowInsertedInsideIt()
    {
        var table = MergedTable();
        table.InsertRow(table.AdrToHandle(new Point(2, 2)), new Rectangle(1, 2, 1, 1));
        // The row inserted at row 2 falls inside the merge, so the merged cell grows to span 3
        // rows and address (1, 3) now gives back the merged cell at (1, 1).
        Assert.Equal((new Point(1, 1), new Size(1, 3)), (table.GetCell(new Point(1, 3)).Address, table.GetCell(new Point(1, 3)).Span));
        // The cell that held "C" moves down one row with the insert.
        Assert.Equal("C", table.GetCell(new Point(1, 4)).GetTextObject(false).Text);
    }

    [Fact]
    public void MergedCellLosesADeletedRowAndTheRowUnderItStaysReachable()
    {
        var table = MergedTable();
        table.DeleteRow(new Rectangle(1, 2, 1, 1));
        // Deleting row 2 cuts the merged cell down to a single cell.
        Assert.Equal(new Size(1, 1), table.GetCell(new Point(1, 1)).Span);
        // The cell that held "C" moves up to (1, 2) and can be reached there.
        Assert.Equal((new Point(1, 2), "C"), (table.GetCell(new Point(1, 2)).Address, table.GetCell(new Point(1, 2)).GetTextObject(false).Text));
    }

    [Fact]
    public void PreviewShowsItsBackColourAroundThePaper_PrintDoesNot()
    {
        var lbx = Label(out _, out _);
        // The area is 40 units larger than the sheet on every side, so the first pixel lies
        // outside the paper.
        var around = Rectangle.Inflate(lbx.GetLayoutSheet().SheetRect, 40, 40);
        int Corner(MemoryStream image) // the first pixel of the PNG's one IDAT chunk, as ARGB
        {
            var png = image.ToArray();
            // In the PNG layout the 8-byte signature and the 25-byte IHDR chunk come first. That
            // puts the next chunk's length in bytes 33 to 36 and its data from byte 41, and this
            // is read as a zlib stream.
            using var pixels = new ZLibStream(new MemoryStream(png, 41, png[33] << 24 | png[34] << 16 | png[35] << 8 | png[36]), CompressionMode.Decompress);
            var rgba = new byte[5];
            pixels.ReadExactly(rgba);
            // Byte 0 is the scanline's filter type and bytes 1 to 4 are R, G, B and A. They are
            // rearranged into the A, R, G, B order of Color.ToArgb.
            return rgba[4] << 24 | rgba[1] << 16 | rgba[2] << 8 | rgba[3];
        }
        Assert.Equal(Color.Gray.ToArgb(), Corner(lbx.GetPrintingImage(around, true, Color.Gray)));
        Assert.Equal(Color.White.ToArgb(), Corner(lbx.GetPrintingImage(around, false)));
    }

    // As PrintService runs it: the progress callback goes on until the token is cancelled.
    private static PrintResult Print(ILbx lbx, LbxPrintSettings settings, CancellationTokenSource cancel, Action<int> printed) =>
        Printing.Print(lbx, settings, null, n => { printed(n); return !cancel.IsCancellationRequested; });

    [Fact]
    public void PrintSavedLabelWithNumbering_CancelAndNoMediaStop()
    {
        var lbx = Label(out var text, out _);
        text.Text = "No. 001";
        (text.SelectionStart, text.SelectionEnd) = (4, 7);
        Assert.True(text.CanNumbering);
        text.IsNumberingWithinSelection = true;
        var path = Path.Combine(_dir, "n.lbx");
        Assert.True(lbx.Save(path));
        var saved = LbxFactory.CreateFromPath(path);
        var numbered = (ITextObj)saved.GetPtObjects()[0];
        string Out(string name) => Path.Combine(_dir, "out", name);

        using var cancel = new CancellationTokenSource();
        var counts = new List<int>();
        // CanResetNumberingAfterPrinting = false keeps the count after printing, so three pages
        // take "001" to "004".
        var done = Print(saved, new LbxPrintSettings { NumberingCount = 3, CanResetNumberingAfterPrinting = false }, cancel, counts.Add);
        Assert.Equal(PrintResult.ErrorCode.NoError, done.Code);
        Assert.Equal([1, 2, 3], counts);
        Assert.Equal(3, Directory.GetFiles(Out(""), $"job-{done.JobId}-page*.png").Length);
        Assert.Contains("pages=3", File.ReadAllLines(Out($"job-{done.JobId}.txt")));
        Assert.Equal("No. 004", numbered.Text);

        // The callback cancels on the first page it reports, so the job stops after one page is
        // printed.
        var canceled = Print(saved, new LbxPrintSettings { NumberingCount = 2 }, cancel, n => cancel.Cancel());
        Assert.Equal(PrintResult.ErrorCode.Canceled, canceled.Code);
        Assert.Contains("printed=1", File.ReadAllLines(Out($"job-{canceled.JobId}.txt")));
        // The cancelled job does not change the number that the earlier job left.
        Assert.Equal("No. 004", numbered.Text);

        saved.ChangePrinter("Label Printer 400", 0);
        MediaMemoryChipInfo chip = null;
        // This printer has no media memory chip. The call reports that and leaves chip null, and
        // printing then fails with NoPaper.
        Assert.Equal(GetMemoryChipInfoResult.NoMediaMemory, PrinterFactory.Get(saved.CurrentPrinterName).GetMediaMemoryChipInfo(ref chip));
        Assert.Equal(PrintResult.ErrorCode.NoPaper, Printing.Print(saved, new LbxPrintSettings(), null, n => true).Code);
    }

    // The merged field sits in a table cell, so the records differ only there.
    [Fact]
    public void DatabasePrintMergesATableCellAndGivesEachMarkedRecordItsCopies()
    {
        var lbx = Label(out _, out _);
        var cells = (ITableObj)lbx.AddNewObject(ObjectType.Table, new Rectangle(100, 100, 600, 200), false);
        cells.GetCell(new Point(1, 1)).GetTextObject(true).SetDbMergeProperty(new DbMergeProperty { MergeFieldStyle = "Name" });
        var table = new DataTable();
        table.Columns.Add("Name");
        foreach (var name in new[] { "A", "BBBB", "CCCCCCC" }) table.Rows.Add(name);
        // Prints the layout with the given database settings and returns the page images of that
        // job in file-name order, so tests can compare pages byte by byte.
        byte[][] Pages(DatabasePrintSettings settings) => Directory.GetFiles(Path.Combine(_dir, "out"), $"job-{Printing.Print(lbx, new LbxPrintSettings(), settings, n => true).JobId}-page*.png").Order().Select(File.ReadAllBytes).ToArray();
        // The copies [1, 0, 2] give record "A" one page, "BBBB" none, and "CCCCCCC" two pages,
        // which makes three pages in all.
        var pages = Pages(new DatabasePrintSettings(DatabasePrintMode.Select, 0, 0, 0, 1, table, [1, 0, 2]));
        Assert.Equal(3, pages.Length);
        Assert.Equal(pages[1], pages[2]);
        Assert.NotEqual(pages[0], pages[1]);
        // Copies set after settings made without them print the same.
        Assert.Equal(pages, Pages(new DatabasePrintSettings(DatabasePrintMode.Select, 0, 0, 0, 1, table) { CopiesPerRecord = [1, 0, 2] }));

        // An Excel date merges in the chosen date format (4: MMMM d, yyyy), as the canvas shows it;
        // format 0 would give a shorter text.
        ((ITextObj)lbx.AddNewObject(ObjectType.Text, new Rectangle(0, 500, 340, 20), false)).SetDbMergeProperty(new DbMergeProperty { MergeFieldStyle = "Name" });
        var dates = new DataTable();
        dates.Columns.Add("Name", typeof(object));
        dates.Rows.Add(new DateTime(2023, 3, 15));
        dates.Rows.Add("March 15, 2023");
        // The cell holding a DateTime and the cell holding the text "March 15, 2023" must print
        // the same image under date format 4.
        pages = Pages(new DatabasePrintSettings(DatabasePrintMode.All, 0, 0, 0, 1, dates, null, 4, 0, true));
        Assert.Equal(pages[0], pages[1]);

        // An Excel time merges from its hour and minute (3: HH:mm:ss), as the canvas builds it; a
        // barcode draws the characters, not just their count.
        lbx.AddNewObject(ObjectType.Barcode, new Rectangle(0, 700, 340, 100), false).SetDbMergeProperty(new DbMergeProperty { MergeFieldStyle = "Name" });
        (dates.Rows[0][0], dates.Rows[1][0]) = (new DateTime(1899, 12, 30, 17, 38, 45), "17:38:00");
        // The time 17:38:45 merges as 17:38:00, so it prints the same as the text next to it.
        pages = Pages(new DatabasePrintSettings(DatabasePrintMode.All, 0, 0, 0, 1, dates, null, 0, 3, true));
        Assert.Equal(pages[0], pages[1]);
    }

    [Fact]
    public void ReopenedLabelsMergeStylesMatchThoseBuiltFromItsDatabaseColumns()
    {
        // As 005 InitializeDatabase builds styles from the loaded columns and 004 compares them with
        // the reopened label's (IsDatabaseSameAsCurrent); unequal, the label opens unconnected.
        DatabaseMergeFieldStyle[] FromColumns() => new[] { "Name", "Price" }.Select(f => new DatabaseMergeFieldStyle { FieldName = f, Name = f }).ToArray();
        var lbx = Label(out _, out _);
        lbx.SetDatabaseMergeFieldStyles(FromColumns());
        var path = Path.Combine(_dir, "db.lbx");
        Assert.True(lbx.Save(path));
        // The styles read from the reopened file must equal a newly built array element by
        // element, or the label would open unconnected.
        Assert.Equal(FromColumns(), LbxFactory.CreateFromPath(path).GetDatabaseMergeFieldStyles());
    }

    [Fact]
    public void CutPageRangePrintsItsPieceAndUsesUpTheRoll_NearClickRemovesCutline()
    {
        var lbx = Label(out _, out _, "Label Printer 200");
        // The lengths are in 1/720 inch: 8504 is 300 mm, and the cutlines at 2835 and 5669 are 100
        // mm and 200 mm.
        Assert.True(lbx.ChangeLength(8504) && lbx.AddFreeCutline(2835) && lbx.AddFreeCutline(5669)); // 300 mm, cut at 100 and 200 mm
        var printer = PrinterFactory.Get("Label Printer 200");
        // Reads PaperRemainingRatio from a new status for each call. The assert stops the test if
        // the status can't be read.
        int Remaining() { using var status = new Status(); Assert.True(printer.GetStatus(status)); return status.PaperRemainingRatio; }
        int before = Remaining();
        var done = Printing.Print(lbx, new LbxPrintSettings { CutPageMode = LbxPrintCutPageMode.Range, StartCutPageIndex = 1, EndCutPageIndex = 1 }, null, n => true);
        var png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(_dir, "out"), $"job-{done.JobId}-page*.png")));
        // PNG bytes 20 to 23 hold the image height. The middle piece is 5669 − 2835 = 2834 units,
        // and 2834 × 300 / 720 gives 1180 dots.
        Assert.Equal((5669 - 2835) * 300 / 720, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        Assert.Equal(20, Remaining() - before); // 100 mm of the 1000 mm roll: 10 %, counted down in half-percent steps
        // A click at 2840 is 5 units from the cutline at 2835, which is near enough to remove it,
        // and the cutline at 5669 stays.
        Assert.True(lbx.RemoveFreeCutline(2840));
        Assert.Equal([5669], lbx.GetFreeCutlines());
    }

    [Fact]
    public void TransferSavedLabelThenListAndDeleteIt()
    {
        var path = Path.Combine(_dir, "t.lbx");
        Assert.True(Label(out _, out _, "Label Printer 200").Save(path));
        var service = TransferServiceFactory.Get(PrinterFactory.EnumPrinterInfo().Single(p => p.Name == "Label Printer 200"));
        Assert.Equal(CommandAccessStatus.Enabled, service.GetCommandAccessStatus());
        var lbx = LbxFactory.CreateFromPath(path);
        string pd3 = string.Empty;
        // Converts the reopened label under key 5 and the name "Shelf", using language 1033 and
        // the printer's own country code.
        Assert.Equal(ConvertResult.NOT_ERROR, service.ConvertLbxToPd3(ref pd3, lbx, 5, lbx.Generator, lbx.GetSummaryInformation().Author, "Shelf", 1033, service.GetPrinterCountryCode()));
        Assert.True(service.Transfer(pd3));
        // Only entries whose KeyNo is not 0 are checked, and exactly one of them must be the
        // transferred layout.
        var stored = Assert.Single(service.GetPd3InformationList(), f => f.KeyNo != 0);
        Assert.Equal((5, "Shelf", Pd3Type.Layout), (stored.KeyNo, stored.Name, stored.Type));
        Assert.Contains("key=5", File.ReadAllLines(Path.Combine(_dir, "out", "transfer-1.txt")));
        Assert.True(service.DeletePd3Contents([stored]));
        // After the stored layout is deleted, the list is empty.
        Assert.Empty(service.GetPd3InformationList());
        // A printer whose web service takes a password refuses a wrong one and takes the right one.
        var guarded = TransferServiceFactory.Get(new PrinterInfo { Name = "Label Printer 600" });
        string blf = Path.Combine(_dir, "p.blf");
        Assert.True(guarded.SaveBlf(blf, [pd3]));
        Assert.Equal(PhoenixTransferErrorCode.AuthError, guarded.TransferViaPhoenix(blf, "admin", "wrong-password"));
        // A refused login stores nothing on the printer.
        Assert.Empty(guarded.GetPd3InformationList());
        Assert.Equal(PhoenixTransferErrorCode.Success, guarded.TransferViaPhoenix(blf, "admin", "label600"));
        Assert.Contains(guarded.GetPd3InformationList(), f => f.Name == "Shelf");
    }

    [Fact]
    public void MistakesAreRefused()
    {
        // A path that doesn't exist gives null, not an empty layout.
        Assert.Null(LbxFactory.CreateFromPath(Path.Combine(_dir, "missing.lbx")));
        var corrupt = Path.Combine(_dir, "corrupt.lbx");
        // The JSON stops in the middle of the Sheets array, so the file can't be parsed.
        File.WriteAllText(corrupt, "{\"Header\": \"LbxEngine document 1\", \"Sheets\": [");
        var lbx = Label(out _, out var barcode);
        Assert.False(lbx.Load(corrupt));
        // The failed Load leaves the layout's two objects in place.
        Assert.Equal(2, lbx.GetPtObjects().Length);

        string pd3 = "";
        barcode.SetBarcodeProperty(new BarcodeProperty { Protocol = BarcodeProtocol.EAN13, Data = "12" });
        // Two digits are too few for EAN-13, so the conversion stops with a digit error before any
        // transfer.
        Assert.Equal(ConvertResult.BARCODE_INVALID_DIGITS_ERROR, TransferServiceFactory.Get(new PrinterInfo { Name = "Label Printer 200" }).ConvertLbxToPd3(ref pd3, lbx, 1, "", "", "", 0, 0));
    }
}
