/*
 * Declares the contracts for a printable layout engine. ILbx holds a layout document with its
 * objects, sheets, printer and media choice, fonts, database merge settings and cutlines, and it
 * draws that document onto an IPtCanvas. ILayoutSheet describes one sheet's geometry and margins;
 * ILbx returns one from GetLayoutSheet and accepts one in ChangePage and CreateTempLayoutSheet.
 * IPolyObj, IDateTimeObj, IFrameObj and IGroupObj extend IPtObj with operations for particular
 * object kinds. IModelInfo describes a printer model, and IPrinter sends byte streams to a
 * printer. Many bool members carry MarshalAs(UnmanagedType.U1), so across an interop boundary each
 * one is marshaled as a single byte rather than the default four-byte BOOL.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.IO;

#pragma warning disable IDE0060

namespace LibLbx;

/// <summary>
/// ILbx extends IDisposable, so whoever obtains an instance owns it and should dispose it, for
/// example with a using statement.
/// </summary>
public interface ILbx : IDisposable
{
	/// <summary>
	/// The four overloads grow one parameter at a time: a target rectangle, then a flags word, then
	/// a separate frameFlags word.
	/// </summary>
	void Draw(IPtCanvas canvas);
	void Draw(IPtCanvas canvas, Rectangle rect);
	void Draw(IPtCanvas canvas, Rectangle rect, uint flags);
	void Draw(IPtCanvas canvas, Rectangle rect, uint flags, uint frameFlags);
	void DrawSample(IPtCanvas canvas, IPtObj obj, Rectangle rect);
	/// <summary>
	/// Success comes back as a bool marshaled as one byte, and the same return attribute is
	/// repeated on every bool-returning member below.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool ChangePrinter(string name, uint id);
	int CurrentPrinterId { get; }
	string CurrentPrinterName { get; }
	string CurrentModelName { get; }
	/// <summary>
	/// These lists and the Current* properties above describe whichever printer was last selected
	/// through ChangePrinter.
	/// </summary>
	Size[] GetCurrentPrinterResolutionList();
	int[] GetCurrentPrinterMediaIdList();
	string[] GetCurrentPrinterMediaNameList([MarshalAs(UnmanagedType.U1)] bool isInch);
	/// <summary>
	/// Default values on interface members come from the caller's compile-time type, so a call made
	/// through ILbx gets isInch = false whatever default an implementation declares.
	/// </summary>
	string GetMediaName([MarshalAs(UnmanagedType.U1)] bool isInch = false);
	int MediaId { get; set; }
	MediaColor CurrentMediaColor { get; set; }
	/// <summary>
	/// Because mediaId is passed by ref, the implementation can write a different id back to the
	/// caller as well as returning a MediaColor.
	/// </summary>
	MediaColor CheckMedia(ref int mediaId);
	/// <summary>
	/// The rectangle is passed by ref and filled in by the call, while the bool return reports
	/// whether that worked; the overload with isReal adds a second variant of the same query.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetSheetRect(ref Rectangle sheet);
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetSheetRect(ref Rectangle sheet, [MarshalAs(UnmanagedType.U1)] bool isReal);
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetPrintableRect(ref Rectangle printable);
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetPrintableRect(ref Rectangle printable, [MarshalAs(UnmanagedType.U1)] bool isReal);
	int GetWithinRect(ref Rectangle rect, Rectangle check_rect);
	ILayoutSheet GetLayoutSheet();
	/// <summary>
	/// The values are distinct powers of two, so they can be OR-ed together. For example,
	/// CurrentPrinter | FitLayout is 1 | 4 = 5, and None (0) requests no extra work. Nested in an
	/// interface, the type is referenced as ILbx.SerializeOperation.
	/// </summary>
	public enum SerializeOperation
	{
		None = 0,
		CurrentPrinter = 1,
		CurrentMonoColor = 2,
		FitLayout = 4,
		CollectLinkInfo = 8,
		CollectImageInfo = 16
	}
	[return: MarshalAs(UnmanagedType.U1)]
	bool Load(string path);
	[return: MarshalAs(UnmanagedType.U1)]
	bool Load(string path, SerializeOperation serializeOperation);
	[return: MarshalAs(UnmanagedType.U1)]
	bool Save(string path);
	IPtObj[] GetPtObjects();
	/// <summary>
	/// Hit tests at a point: the overloads narrow the search by class name or by a current
	/// selection, and ObjectAtNext uses isNext to step forward or back through the candidates.
	/// </summary>
	IPtObj ObjectAt(Point point);
	IPtObj ObjectAt(Point point, string className);
	IPtObj ObjectAt(Point point, IPtObj[] selection);
	IPtObj ObjectAtNext(Point point, IPtObj[] selection, [MarshalAs(UnmanagedType.U1)] bool isNext);
	IPtObj AddNewObject(ObjectType type);
	/// <summary>
	/// With the defaults, a call that gives only type and rect has adjust and isAddedLast both
	/// true; the posObj overload has no defaults, so adjust must be passed explicitly.
	/// </summary>
	IPtObj AddNewObject(ObjectType type, Rectangle rect, [MarshalAs(UnmanagedType.U1)] bool adjust = true, [MarshalAs(UnmanagedType.U1)] bool isAddedLast = true);
	IPtObj AddNewObject(ObjectType type, Rectangle rect, [MarshalAs(UnmanagedType.U1)] bool adjust, IPtObj posObj);
	void Remove(IPtObj obj);
	Rectangle GetObjectsRect(IPtObj[] objects);
	void IncreaseNumbering(int num);
	/// <summary>
	/// On properties, the attribute targets the getter's return value and the setter's value
	/// parameter separately, so both directions marshal as one byte.
	/// </summary>
	bool IsAutoResize { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	bool IsRtlMode { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	bool IsBarcodeRealDraw { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	bool IsMonoMode { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	ShowMode ShowMode { get; set; }
	/// <summary>
	/// The return type is nullable, so callers must handle null as well as an empty array.
	/// </summary>
	MulticolorMediaInfo[]? EnumMulticolorMediaInfo();
	void LayoutAlign(LayoutAlign align, IPtObj[] selection);
	/// <summary>
	/// The extra isBasedPrintableArea flag chooses the reference area for the alignment; the
	/// shorter overload leaves that choice to the implementation.
	/// </summary>
	void LayoutAlign(LayoutAlign align, IPtObj[] selection, [MarshalAs(UnmanagedType.U1)] bool isBasedPrintableArea);
	void LayoutAlignJustify([MarshalAs(UnmanagedType.U1)] bool isVertical, IPtObj[] selection);
	void LayoutAlignJustify([MarshalAs(UnmanagedType.U1)] bool isVertical, IPtObj[] selection, [MarshalAs(UnmanagedType.U1)] bool isBasedPrintableArea);
	void LayoutResizeMaximize([MarshalAs(UnmanagedType.U1)] bool isKeepAspectRatio, IPtObj[] selection);
	void LayoutResize([MarshalAs(UnmanagedType.U1)] bool isLarge, IPtObj[] selection);
	void LayoutRotate([MarshalAs(UnmanagedType.U1)] bool isTurnedLeft, IPtObj[] selection);
	IPtObj InsertLinkObj(IPtObj parentObj, ObjectType type);
	void LayoutLink(IPtObj[] selection);
	void LayoutUnLink(IPtObj[] selection);
	/// <summary>
	/// A caller can test a selection with CanMoveZOrder before passing the same type and selection
	/// to MoveZOrder, which returns nothing.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool CanMoveZOrder(MoveZOrderType type, IPtObj[] selection);
	void MoveZOrder(MoveZOrderType type, IPtObj[] selection);
	/// <summary>
	/// Each sheet change reports through its bool return whether the new rectangle, length, width,
	/// margin or page was applied.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool ChangeSheetRect(Rectangle rect);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ChangeLength(int length);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ChangeWidth(int width);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ChangeMargin(int margin, [MarshalAs(UnmanagedType.U1)] bool isVertical);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ChangePage(ILayoutSheet sheet);
	bool IsAutoLength { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	bool IsPortrait { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	byte MulticolorMediaId { get; set; }
	Size HandleSize { get; set; }
	/// <summary>
	/// The three overloads differ only in the trailing hideBlue and hideYellow flags, so the
	/// shortest form sets the handle style without either flag.
	/// </summary>
	void SetHandleStyle([MarshalAs(UnmanagedType.U1)] bool isCircle, int penWidth, Color penColorBlue, Color brushColorBlue, Color penColorYellow, Color brushColorYellow);
	void SetHandleStyle([MarshalAs(UnmanagedType.U1)] bool isCircle, int penWidth, Color penColorBlue, Color brushColorBlue, Color penColorYellow, Color brushColorYellow, [MarshalAs(UnmanagedType.U1)] bool hideBlue);
	void SetHandleStyle([MarshalAs(UnmanagedType.U1)] bool isCircle, int penWidth, Color penColorBlue, Color brushColorBlue, Color penColorYellow, Color brushColorYellow, [MarshalAs(UnmanagedType.U1)] bool hideBlue, [MarshalAs(UnmanagedType.U1)] bool hideYellow);
	void SetObjectFrameStyle(PenStyle lineStyle, int lineWidth, Color lineColor);
	bool IsModified { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	/// <summary>
	/// This property is read-only, unlike the other bool properties here, so callers can observe it
	/// but not set it.
	/// </summary>
	bool IsChangeToInstalledFont { [return: MarshalAs(UnmanagedType.U1)] get; }
	string[] GetSymbolFontList();
	string[] GetFontList([MarshalAs(UnmanagedType.U1)] bool isIncludingSymbol);
	string[] GetFontStyleList(string fontName);
	int GetFontData(string fontName, string style);
	string GetFontPostName(string strFontName, string strStyle);
	BcdProtocol[] GetBcdProtocolList();
	IPtObj GetBackgroundObj();
	string[] GetClassList();
	/// <summary>
	/// ExportObjects turns a set of objects into bytes, and ImportObjects reads such bytes back;
	/// its objectList is passed by ref so the call can replace the caller's array.
	/// </summary>
	byte[] ExportObjects(IPtObj[] objectList);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ImportObjects(byte[] stream, ref IPtObj[] objectList);
	Rectangle GetInitialObjectPosition(ObjectType type);
	int PatternCount { get; }
	int TextureCount { get; }
	void DrawTexture(IPtCanvas canvas, Rectangle rect, int id, [MarshalAs(UnmanagedType.U1)] bool isMono);
	void DrawPattern(IPtCanvas canvas, Rectangle rect, int id, [MarshalAs(UnmanagedType.U1)] bool isMono);
	/// <summary>
	/// This is a set/get pair keyed by month, with one bool per entry in days.
	/// </summary>
	void SetCalendarHoliday(uint month, bool[] days);
	bool[] GetCalendarHoliday(uint month);
	string DefaultFontSB { get; set; }
	string DefaultFontMB { get; set; }
	/// <summary>
	/// Sheets are managed by position: CurrentLayoutSheetIndex is unsigned, so it cannot be
	/// negative, and LayoutSheetMoveTo also takes an unsigned index.
	/// </summary>
	void LayoutSheetAdd();
	void LayoutSheetDelete();
	void LayoutSheetMoveTo(uint index);
	uint CurrentLayoutSheetIndex { get; set; }
	string CurrentLayoutSheetName { get; set; }
	string[] GetLayoutSheetNameList();
	string DatabaseFileName { get; set; }
	DatabaseType DatabaseType { get; set; }
	string DatabaseTableName { get; set; }
	DatabaseSourceType DatabaseSourceType { get; set; }
	int DatabaseRecordNo { get; set; }
	bool IsFieldNameFromDatabaseTopLine { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	/// <summary>
	/// Fields, merge styles and cell widths each have a get/set pair; only the merge-style and
	/// cell-width setters return a success flag.
	/// </summary>
	DatabaseField[] GetDatabaseFields();
	void SetDatabaseFields(DatabaseField[] listField);
	DatabaseMergeFieldStyle[] GetDatabaseMergeFieldStyles();
	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDatabaseMergeFieldStyles(DatabaseMergeFieldStyle[] listMergeStyle);
	int[] GetDatabaseCellWidths();
	[return: MarshalAs(UnmanagedType.U1)]
	bool SetDatabaseCellWidths(int[] listCellWidths);
	uint StoredPrinterID { get; }
	/// <summary>
	/// The caller passes the printable area from before a change, and the optional IsProportional
	/// flag selects how content is refitted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool FitPageSize(Rectangle oldPrintableArea);
	[return: MarshalAs(UnmanagedType.U1)]
	bool FitPageSize(Rectangle oldPrintableArea, [MarshalAs(UnmanagedType.U1)] bool IsProportional);
	void LinkObjRefresh();
	void UpdateLinkObjAll();
	string LbxVersion { get; }
	string Generator { get; }
	/// <summary>
	/// The size is written back through the ref parameter; isPreview and rect narrow the query,
	/// mirroring the GetPrintingImage overloads below.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetPrintingBitmapSize(ref Size bitmapSize);
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetPrintingBitmapSize(ref Size bitmapSize, [MarshalAs(UnmanagedType.U1)] bool isPreview);
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetPrintingBitmapSize(ref Size bitmapSize, [MarshalAs(UnmanagedType.U1)] bool isPreview, Rectangle rect);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ImportClipartUserData(string strPath);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ExportClipartUserData(string strPath);
	MemoryStream GetPrintingImage();
	MemoryStream GetPrintingImage(Rectangle rect);
	MemoryStream GetPrintingImage(Rectangle rect, [MarshalAs(UnmanagedType.U1)] bool isPreview);
	MemoryStream GetPrintingImage(Rectangle rect, [MarshalAs(UnmanagedType.U1)] bool isPreview, Color previewBackColor);
	/// <summary>
	/// The overloads drop trailing parameters in turn, first databaseFileName and then isUnicode.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool ExportPaf(string path, string generator, string author, string title, int lcid, uint flag, [MarshalAs(UnmanagedType.U1)] bool isUnicode, string databaseFileName);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ExportPaf(string path, string generator, string author, string title, int lcid, uint flag, [MarshalAs(UnmanagedType.U1)] bool isUnicode);
	[return: MarshalAs(UnmanagedType.U1)]
	bool ExportPaf(string path, string generator, string author, string title, int lcid, uint flag);
	SummaryInformation GetSummaryInformation();
	void SetSummaryInformation(SummaryInformation info);
	StatisticsInformation GetStatisticsInformation();
	/// <summary>
	/// Free cutlines are addressed by position; MoveFreeCutline takes the destination first and the
	/// origin second.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool AddFreeCutline(int pos);
	[return: MarshalAs(UnmanagedType.U1)]
	bool RemoveFreeCutline(int pos);
	[return: MarshalAs(UnmanagedType.U1)]
	bool MoveFreeCutline(int dst, int org);
	int[] GetFreeCutlines([MarshalAs(UnmanagedType.U1)] bool bReal);
	int[] GetFreeCutlines();
	void SetRegularCutline(int interval);
	int GetRegularCutline();
	int[] GetCutlines([MarshalAs(UnmanagedType.U1)] bool bReal);
	int[] GetCutlines();
	Rectangle[] GetCutlineRects([MarshalAs(UnmanagedType.U1)] bool printable);
	/// <summary>
	/// The pair comes back as a Tuple, so callers read it through Item1 and Item2.
	/// </summary>
	Tuple<int, int> GetCutlineMinMax();
	/// <summary>
	/// Builds a separate sheet from baseSheet plus explicit media, length, margin and orientation
	/// values, without the caller switching the document's current sheet.
	/// </summary>
	ILayoutSheet CreateTempLayoutSheet(ILayoutSheet baseSheet, int mediaID, int nLength, Rectangle margin, [MarshalAs(UnmanagedType.U1)] bool IsPortrait, [MarshalAs(UnmanagedType.U1)] bool IsBottomToTop, [MarshalAs(UnmanagedType.U1)] bool IsAuto);
}

/// <summary>
/// Orientation and IsAuto are read-only here; they change through ILbx members such as IsPortrait,
/// ChangePage or CreateTempLayoutSheet.
/// </summary>
public interface ILayoutSheet
{
	Rectangle SheetRect { get; }
	Rectangle MinSheetRect { get; }
	Rectangle MaxSheetRect { get; }
	Rectangle PrintableRect { get; }
	Size PrinterResolution { get; set; }
	bool IsAuto { [return: MarshalAs(UnmanagedType.U1)] get; }
	bool IsPortrait { [return: MarshalAs(UnmanagedType.U1)] get; }
	/// <summary>
	/// Each margin has matching Min and Max getters, so callers can read its bounds before setting
	/// it.
	/// </summary>
	int LeftMargin { get; set; }
	int TopMargin { get; set; }
	int RightMargin { get; set; }
	int BottomMargin { get; set; }
	int MinLeftMargin { get; }
	int MinTopMargin { get; }
	int MinRightMargin { get; }
	int MinBottomMargin { get; }
	int MaxLeftMargin { get; }
	int MaxTopMargin { get; }
	int MaxRightMargin { get; }
	int MaxBottomMargin { get; }
	Color MonoInkColor { get; set; }
	Color MonoPaperColor { get; set; }
	bool IsBottomToTop { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
	int MediaId { get; }
	void SetInitialMonoColor(Color paperColor, Color inkColor);
	void CopyFrom(ILayoutSheet src);
}

/// <summary>
/// PointCount is settable as well as readable, and AddPoint defaults isShorten to false.
/// </summary>
public interface IPolyObj : IPtObj
{
	PolyShape Shape { get; set; }
	void AddPoint(Point point, [MarshalAs(UnmanagedType.U1)] bool isShorten = false);
	Point GetPoint(int index);
	int PointCount { get; set; }
}

/// <summary>
/// Text and font settings can be replaced as whole property objects or changed one at a time
/// through the SetFont* shorthands.
/// </summary>
public interface IDateTimeObj : IPtObj
{
	void SetDateTimeProperty(DateTimeProperty properties);
	DateTimeProperty GetDateTimeProperty();
	void SetTextProperty(TextProperty properties);
	TextProperty GetTextProperty();
	FontProperty GetFontProperty();
	void SetFontProperty(FontProperty properties);
	void SetFontSize(int point);
	void SetFontName(string name);
	void SetFontColor(Color color);
	void SetFontStyle(string fontStyle);
	void SetFontStyle([MarshalAs(UnmanagedType.U1)] bool isBold, [MarshalAs(UnmanagedType.U1)] bool isItalic);
	void SetFontEffect(FontEffect effect);
	/// <summary>
	/// GetFormatCount reports how many formats a mode offers, alongside GetFormatString, which
	/// takes a mode and a format number.
	/// </summary>
	string GetFormatString(DateTimeMode mode, int format);
	int GetFormatCount(DateTimeMode mode);
	string GetDateString(int format, int year, int month, int day);
	string GetTimeString(int format, int hour, int minute);
}

/// <summary>
/// GetMaxIndex gives the index range per category used by DrawPart and GetBasicSize.
/// </summary>
public interface IFrameObj : IPtObj
{
	void SetFrameProperty(FrameProperty properties);
	FrameProperty GetFrameProperty();
	int GetMaxIndex(FrameCategory category);
	void DrawPart(IPtCanvas canvas, Rectangle rect, FrameCategory category, int index);
	Rectangle GetInsideRect([MarshalAs(UnmanagedType.U1)] bool isDetail);
	Size GetBasicSize(FrameCategory category, int index);
}

/// <summary>
/// Group reports through its bool return whether the objects were gathered; UngroupAndDelete
/// returns the members it released.
/// </summary>
public interface IGroupObj : IPtObj
{
	[return: MarshalAs(UnmanagedType.U1)]
	bool Group(IPtObj[] objects);
	IPtObj[] UngroupAndDelete();
	IPtObj[] GetPtObjects();
	void UpdateSize();
}

/// <summary>
/// Every member is read-only, so a model description cannot be changed through this interface.
/// </summary>
public interface IModelInfo
{
	string Name { get; }
	int AlvarixId { get; }
	ProductSeries Series { get; }
	int ModelCode { get; }
	Paper[] PaperList { get; }
	CutOption AvailableCutOption { get; }
	bool IsAvailablePrintQualityPriority { [return: MarshalAs(UnmanagedType.U1)] get; }
	MemoryStream PrinterImageStream { get; }
	int MaxCopies { get; }
	bool IsMulticolorMediaSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
}

/// <summary>
/// PrintSettings can be supplied directly or edited through a UI, where the ref parameter lets the
/// chosen settings flow back to the caller.
/// </summary>
public interface IPrinter
{
	PrinterInfo PrinterInfo { get; }
	[return: MarshalAs(UnmanagedType.U1)]
	bool SetPrintSettings(PrintSettings settings);
	[return: MarshalAs(UnmanagedType.U1)]
	bool SetPrintSettingsWithUI(ref PrintSettings settings);
	PrintSettings GetPrintSettings();
	PrintSettings GetDefaultPrintSettings();
	/// <summary>
	/// Print takes a whole byte stream in one call, while StartPrint, PageImageStream and EndPrint
	/// split a job into a start call, page data calls and a final call that returns the
	/// PrintResult.
	/// </summary>
	PrintResult Print(byte[] stream, PrintSettings settings);
	[return: MarshalAs(UnmanagedType.U1)]
	bool GetStatus(Status status);
	[return: MarshalAs(UnmanagedType.U1)]
	bool UpdateStatus();
	int StartPrint(PrintSettings settings);
	PrintResult EndPrint();
	[return: MarshalAs(UnmanagedType.U1)]
	bool PageImageStream(byte[] stream, PrintSettings settings);
	byte[] GetFirmwareInformationString();
	[return: MarshalAs(UnmanagedType.U1)]
	bool IsAvailableSwitchToEditorModeCommand();
	[return: MarshalAs(UnmanagedType.U1)]
	bool IsEditorLiteMode();
	[return: MarshalAs(UnmanagedType.U1)]
	bool SwitchToEditorMode([MarshalAs(UnmanagedType.U1)] bool isWaitOnline);
	[return: MarshalAs(UnmanagedType.U1)]
	bool IsAvailableTransfer();
	[return: MarshalAs(UnmanagedType.U1)]
	bool IsAvailableNow();
	/// <summary>
	/// The chip info is written back through the ref parameter, and the outcome is a
	/// GetMemoryChipInfoResult rather than a bool.
	/// </summary>
	GetMemoryChipInfoResult GetMediaMemoryChipInfo(ref MediaMemoryChipInfo mediaMemoryChipInfo);
	bool HasMediaMemoryChip { [return: MarshalAs(UnmanagedType.U1)] get; }
	bool IsMulticolorMediaSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
}

/// <summary>
/// Wraps a native device-context handle passed as IntPtr and extends IDisposable, so its owner
/// should dispose it.
/// </summary>
public interface IPtCanvas : IDisposable
{
	/// <summary>
	/// Interface members default to public, so this enum is public as IPtCanvas.MappingMode even
	/// without a modifier.
	/// </summary>
	enum MappingMode
	{
		Text = 0,
		Anisotropic = 1
	}
	/// <summary>
	/// The short overload attaches only a handle, while the long one also takes a drawing rectangle
	/// and a background colour; Detach returns an IntPtr handle.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	bool Attach(IntPtr hdc, RectangleF rect, Color backgroundColor);
	[return: MarshalAs(UnmanagedType.U1)]
	bool Attach(IntPtr hdc);
	IntPtr Detach();
	/// <summary>
	/// The extent setters return a Size and the origin setters a Point; SetMapMode likewise returns
	/// a MappingMode.
	/// </summary>
	Size SetWindowExt(int cx, int cy);
	Point SetWindowOrg(int x, int y);
	Size SetViewportExt(int cx, int cy);
	Point SetViewportOrg(int x, int y);
	MappingMode SetMapMode(MappingMode mapMode);
	Rectangle CaretRect { get; }
	Rectangle LpCaretRect { get; }
	[return: MarshalAs(UnmanagedType.U1)]
	bool FillRect(RectangleF rect, Color color);
}
