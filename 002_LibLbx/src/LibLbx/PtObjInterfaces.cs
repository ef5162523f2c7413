/*
 * Declares the public contracts for label objects, table cells and the printer transfer service.
 * The label-object interfaces are implemented by internal wrappers, PtObj and its subclasses,
 * which forward every call to an engine object. Kind-specific interfaces add members on top of
 * IPtObj; the empty ones add none, so callers tell those kinds apart by type alone.
 */
using System.Drawing;
using System.IO;

namespace LibLbx
{
  /// <summary>
  /// Base of every label object. Positions and points are in the label's logical units.
  /// </summary>
  public interface IPtObj
  {
    /// <summary>
    /// Read-only here; MoveTo, MoveHandleTo and SetPosProperty change the box, and PtObj flags the
    /// document when they do.
    /// </summary>
    Rectangle Position { get; }
    /// <summary>
    /// PtObj stores a null name or text as the empty string.
    /// </summary>
    string ObjectName { get; set; }
    string Text { get; set; }
    LinkStatus LinkState { get; }
    int LinkId { get; }
    /// <summary>
    /// Derived from the merge field style in the DbMerge bag rather than stored as its own flag.
    /// </summary>
    bool IsDbMerge { get; }
    bool IsNumbering { get; }
    /// <summary>
    /// CanMove and CanEdit are the negated lock flags of the Extra bag, so changing them goes
    /// through SetExtraProperty.
    /// </summary>
    bool CanMove { get; }
    bool CanEdit { get; }
    /// <summary>
    /// Colours carry alpha; PtObj stores them as packed ARGB ints.
    /// </summary>
    Color PenColor { get; set; }
    Color BrushColor { get; set; }
    Color BackgroundColor { get; set; }
    /// <summary>
    /// This overload moves by an offset despite its name, and tells whether the position really
    /// changed.
    /// </summary>
    bool MoveTo(int dx, int dy);
    void MoveTo(Rectangle rect);
    /// <summary>
    /// PtObj ignores the rounded-corner handle in this overload unless a subclass (RectObj) takes
    /// it.
    /// </summary>
    void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point);
    void MoveHandleTo(IPtCanvas canvas, HandleNumber handle, Point point, SelectMode mode, bool isCtrlDown);
    Point GetHandle(HandleNumber handle);
    /// <summary>
    /// Only corner handles 1, 3, 6 and 8 are adjusted; other handles or an empty rect return the
    /// point unchanged.
    /// </summary>
    Point GetShiftPoint(HandleNumber handle, Point point, SelectMode mode, Rectangle rect);
    /// <summary>
    /// PtObj answers 1 to 8 for handles, Center inside the box and 0 outside; TableObj adds border
    /// and cell values above those.
    /// </summary>
    int HitTest(Point point, IPtCanvas canvas, Size handleSize);
    void Draw(IPtCanvas canvas, DrawFlag flags);
    void DrawHandle(IPtCanvas canvas, SelectMode mode);
    /// <summary>
    /// The resulting box comes back through rect so the caller can apply it when the drag ends.
    /// </summary>
    void DrawTrackerHandle(IPtCanvas canvas, HandleNumber handle, Point point, SelectMode mode, ref Rectangle rect, bool isCtrlDown);
    Stream GetImageStream(DrawFlag flags);
    IPtObj Clone();
    DbMergeProperty GetDbMergeProperty();
    void SetDbMergeProperty(DbMergeProperty properties);
    DrawProperty GetDrawProperty();
    void SetDrawProperty(DrawProperty properties);
    /// <summary>
    /// The returned ObjectName is the object's own name, and setting the bag renames the object.
    /// </summary>
    ExtraProperty GetExtraProperty();
    void SetExtraProperty(ExtraProperty properties);
    /// <summary>
    /// Bundles the box and the rotation angle, which SetPosProperty applies in that order.
    /// </summary>
    PosProperty GetPosProperty();
    void SetPosProperty(PosProperty properties);
  }

  public interface ITextObj : IPtObj
  {
    string SelectedText { get; }
    int SelectionStart { get; set; }
    int SelectionEnd { get; set; }
    bool IsVertical { get; set; }
    bool IsAutoLen { get; }
    bool IsEditing { get; set; }
    bool IsUnsettled { get; set; }
    bool CanNumbering { get; }
    bool IsNumberingWithinSelection { get; set; }
    KumiPossibility CanKumimoji { get; }
    string EditOnPrintFormat { get; set; }
    int EditOnPrintOrder { get; set; }
    FontProperty GetFontProperty();
    FontProperty GetFontStatus(int position);
    TextProperty GetTextProperty();
    void SetTextProperty(TextProperty properties);
    void SetCurrentFont();
    void SetCurrentFont(bool isAll);
    void SetFontName(string name);
    void SetFontSize(int point);
    void SetFontColor(Color color);
    void SetFontStyle(string fontStyle);
    void SetFontStyle(bool isBold, bool isItalic);
    void SetFontEffect(FontEffect effect);
    void SetTextControl(TextControl control);
    void SetTextHAlign(TextHAlign hAlign);
    void SetTextVAlign(TextVAlign vAlign);
    void SetTextCharSpace(int charSpace);
    void SetTextLineSpace(int lineSpace);
    void SetTextUnderLine(int style);
    void SetTextStrikeout(int style);
    void SetInitOption(TextInitOption option);
    void SetResizebyInput(bool isResize);
    bool SetKumimoji(IPtCanvas canvas);
    int GetCaretPos();
    int GetCaretPos(IPtCanvas canvas, Point point);
    void SetCaretPos(IPtCanvas canvas, int position);
    void MoveCaret(IPtCanvas canvas, InputKey key, bool shift, bool ctrl);
    void ShowCaret(IPtCanvas canvas);
    void AddText(string text);
    bool DeleteText(int count);
    bool DeleteText(int count, bool isCheck);
    void ResetSelect();
    void DrawSelect(IPtCanvas canvas);
    void DrawRubberBand(IPtCanvas canvas);
    void ResizeBlock(bool isWidth, bool isHeight, HandleNumber handle);
    void ShrinkObjectSize();
    IPtObj[] GetInnerObjects();
  }

  public interface ITableCell
  {
    Point Address { get; }
    Size Span { get; }
    IPtObj GetObject();
    ITextObj GetTextObject(bool createIfNotExist);
    void AssignObj(IPtObj obj);
    void RemoveObj();
    ColorProperty GetColorProperty();
    void SetColorProperty(ColorProperty properties);
    DrawProperty GetDrawProperty();
    void SetDrawProperty(DrawProperty properties);
  }

  public interface ITableObj : IPtObj
  {
    Size Size { get; }
    /// <summary>
    /// GetCell takes a 1-based column and row address; GetCellAt takes a point in logical units.
    /// </summary>
    ITableCell GetCell(Point adr);
    ITableCell GetCellAt(Point point);
    /// <summary>
    /// TableObj ignores side and answers as the two-argument form.
    /// </summary>
    ITableCell GetCellAt(Point point, CellSide side);
    Rectangle GetCellRect(int handle);
    Rectangle GetCellRect(int handle, CellSide side);
    Size GetCellSize(ITableCell cell);
    /// <summary>
    /// TableObj counts row by row from 1: with 3 columns, address (2,2) gives 5.
    /// </summary>
    int AdrToHandle(Point adr);
    int GetCellHandleHasObj(IPtObj obj);
    TableProperty GetTableProperty();
    void SetTableProperty(TableProperty properties);
    void UpdateSize();
    void RemoveCellObj(IPtObj obj);
    /// <summary>
    /// Ranges here are in 1-based cell addresses, Right and Bottom exclusive: FromLTRB(2,1,4,4)
    /// covers columns 2 and 3.
    /// </summary>
    void SetCellWidth(Rectangle range, int width);
    void SetCellHeight(Rectangle range, int height);
    /// <summary>
    /// In TableObj new rows go in before range.Top and copy that row's height.
    /// </summary>
    void InsertRow(int index, Rectangle range);
    void InsertClm(int index, Rectangle range);
    void DeleteRow(Rectangle range);
    void DeleteClm(Rectangle range);
    /// <summary>
    /// EquRow and EquClm set the range to the truncated average of its current sizes.
    /// </summary>
    void EquRow(Rectangle range);
    void EquClm(Rectangle range);
    /// <summary>
    /// CmbOn merges the range into its top-left cell; CmbOff resets the spans of cells starting in
    /// it.
    /// </summary>
    void CmbOn(Rectangle range);
    void CmbOff(Rectangle range);
    IPtObj[] GetRangeObjects(Rectangle range);
  }

  public interface IRectObj : IPtObj
  {
    RectShape Shape { get; set; }
  }

  public interface ISymbolObj : IPtObj
  {
    SymbolProperty GetSymbolProperty();
    void SetSymbolProperty(SymbolProperty properties);
    /// <summary>
    /// The catalogue's part count for the font minus one, so an unknown font gives -1.
    /// </summary>
    int GetMaxIndex(string fontName);
    void DrawPart(IPtCanvas canvas, Rectangle rect, string fontName, int index);
    void InitSize();
  }

  public interface IArrangeObj : IPtObj
  {
  }

  public interface ICalendarObj : IPtObj
  {
  }

  public interface IPictObj : IPtObj
  {
  }

  public interface IMontageObj : IPtObj
  {
  }

  /// <summary>
  /// Converts labels, images and CSV files to the printer's stored-file format and sends them to
  /// the printer.
  /// </summary>
  public interface ITransferService
  {
    string[] GetTransferableExtensions();
    ConvertResult ConvertLbxToPd3(ref string pd3FilePath, ILbx lbx, uint key, string generator, string author, string name, int lcid, uint countryCode);
    ConvertResult ConvertLbxToPd3(ref string pd3FilePath, ILbx lbx, uint key, string generator, string author, string name, int lcid, uint countryCode, string databasePath);
    ConvertResult ConvertBmpToPd3(ref string pd3FilePath, string bmpPath, uint key, string name, uint countryCode);
    ConvertResult ConvertCsvToPd3(ref string pd3FilePath, string csvPath, uint key, uint countryCode);
    bool SaveBlf(string path, string[] pd3Files);
    bool Transfer(string pd3FilePath);
    PhoenixTransferErrorCode TransferViaPhoenix(string pd3FilePath, string user, string password);
    Pd3Information[] GetPd3InformationList();
    bool DeletePd3Contents(Pd3Information[] contents);
    PhoenixTransferErrorCode DeletePd3ContentsViaPhoenix(Pd3Information[] contents, string user, string password);
    CommandAccessStatus GetCommandAccessStatus();
    PhoenixCapabilityStatus GetPhoenixCapabilityStatus(PhoenixCapabilityType type);
    int GetKeyCount();
    string GetTransferPreview(ILbx lbx);
    uint GetPrinterCountryCode();
  }
}
