/*
 * Public interfaces through which callers reach the object wrappers. Each one extends IPtObj and
 * is implemented by an internal class around an engine object. Every bool in a signature is
 * marshalled as UnmanagedType.U1, so it crosses into unmanaged code as a single byte.
 */
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace LibLbx
{
  public interface IBackgroundObj : IPtObj
  {
    void SetBackgroundProperty(BackgroundProperty properties);
    BackgroundProperty GetBackgroundProperty();
    BackgroundProperty GetBackgroundProperty([MarshalAs(UnmanagedType.U1)] bool isContainingImageData);
  }

  public interface IBarcodeObj : IPtObj
  {
    void SetBarcodeProperty(BarcodeProperty properties);
    BarcodeProperty GetBarcodeProperty();
    [return: MarshalAs(UnmanagedType.U1)]
    bool CheckData(string strInput);
  }

  public interface IBitmapObj : IPtObj
  {
    /// <summary>
    /// Data takes precedence over the file when both are given. The result is false when there is
    /// no data and no such file.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool Import(string fileName, MemoryStream data);
    void SetBitmapProperty(BitmapProperty properties);
    BitmapProperty GetBitmapProperty();
    /// <summary>
    /// False leaves the image bytes out, for callers that need only the other settings.
    /// </summary>
    BitmapProperty GetBitmapProperty([MarshalAs(UnmanagedType.U1)] bool isContainingImageData);
    Rectangle UntrimmedPosition { get; }
    BitmapObjInternalDataType InternalDataType { get; }
  }

  public interface ICableObj : IPtObj
  {
    void SetProperties(CableProperty properties);
    CableProperty GetProperties();
    void SetTextControl(TextControl control);
    void SetTextVertical([MarshalAs(UnmanagedType.U1)] bool bVertical);
    void SetTextHAlign(TextHAlign HAlign);
    void SetTextVAlign(TextVAlign VAlign);
    void SetTextCharSpace(int nCharSpace);
    void SetTextLineSpace(int nLineSpace);
    ITableCell GetCableCellAt(Point point, CellSide side);
    ITableCell GetCell(Point adr);
    ITableCell GetCell(Point adr, [MarshalAs(UnmanagedType.U1)] bool bSpan);
    /// <summary>
    /// A handle numbers cells row by row, starting from zero.
    /// </summary>
    ITableCell GetCell(int Handle);
    Size Size { get; }
    void UpdateSize();
    void UpdateSize(int nForceFixMode);
    /// <summary>
    /// Gives the same engine object seen as a table.
    /// </summary>
    ITableObj AsTableObj();
  }

  public interface IClipartObj : IPtObj
  {
    void SetClipartProperty(ClipartProperty properties);
    ClipartProperty GetClipartProperty();
    void SetClipartInternalProperty(ClipartInternalProperty properties);
    ClipartInternalProperty GetClipartInternalProperty();
    string[] GetCategoryList(ClipartCategoryMode mode);
    string[] GetCategoryList();
    string GetCategoryFileName(string category, ClipartCategoryMode mode);
    string CategoryFileName { get; }
    int GetMaxIndex(string category, ClipartCategoryMode mode);
    /// <summary>
    /// The last valid part index, or -1 for an unknown category.
    /// </summary>
    int GetMaxIndex(string category);
    [return: MarshalAs(UnmanagedType.U1)]
    bool AddCategory(string category);
    [return: MarshalAs(UnmanagedType.U1)]
    bool RenameCategory(string newCatrgory, string oldCatrgory);
    [return: MarshalAs(UnmanagedType.U1)]
    bool DeleteCategory(string category);
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsUserCategory(string category);
    [return: MarshalAs(UnmanagedType.U1)]
    bool AddFile(string category, string path);
    [return: MarshalAs(UnmanagedType.U1)]
    bool DeleteFile(string category, int index);
    void DrawPart(IPtCanvas canvas, Rectangle rect, string category, int index, ClipartCategoryMode mode);
    void DrawPart(IPtCanvas canvas, Rectangle rect, string category, int index);
    string GetFilePath(string category, int index);
    /// <summary>
    /// Makes the object square at its current height.
    /// </summary>
    void InitSize();
  }
}
