/*
 * Plain data holders carry label object settings, printer and status details, cut capabilities and
 * a driver configuration value between callers and the library. Most are settable property bags
 * with the C# defaults of zero, false, null or the first enum member, plus a few explicit defaults
 * such as a 120 font size and empty data strings. BarcodeProperty and CableProperty create one
 * settings object per kind up front, and DriverConfigFilePayload reads its JSON file once, in its
 * constructor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.Json;

namespace LibLbx
{
    /// <summary>
    /// Font of a text run, its size in tenths of a point. Underline and Strikeout hold the line kind:
    /// 0 none, 1 single, 2 double.
    /// </summary>
    public class FontProperty
    {
        public string FontName { get; set; }
        public string FontStyle { get; set; }
        /// <summary>
        /// In tenths of a point, 120 is 12 pt.
        /// </summary>
        public int FontSize { get; set; } = 120;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public int Underline { get; set; }
        public int Strikeout { get; set; }
        public FontEffect Effect { get; set; }
        /// <summary>
        /// New runs start black rather than with Color's default, which is the empty, fully
        /// transparent value.
        /// </summary>
        public Color Color { get; set; } = Color.Black;
    }

    /// <summary>
    /// Control defaults to AutoLen, the first TextControl member.
    /// </summary>
    public class TextProperty
    {
        public TextControl Control { get; set; }
        public TextHAlign HAlign { get; set; }
        public TextVAlign VAlign { get; set; }
        public bool IsVertical { get; set; }
        public bool IsAutoLF { get; set; }
        public bool IsAvoidingImage { get; set; }
        public bool IsClipFrame { get; set; }
        public bool IsShrink { get; set; }
        public bool IsKeepingAspectRatio { get; set; }
        public int CharSpaceInt { get; set; }
        public int LineSpaceInt { get; set; }
    }

    public class BarcodeProperty
    {
        public BarcodeProtocol Protocol { get; set; }
        /// <summary>
        /// Data starts as an empty string, not null.
        /// </summary>
        public string Data { get; set; } = "";
        /// <summary>
        /// Settings for all symbologies exist side by side, each created when the property is
        /// built, so reading any of them never gives null unless a caller assigned null.
        /// </summary>
        public BarcodeData BarcodeData { get; set; } = new BarcodeData();
        public QrcodeData QrcodeData { get; set; } = new QrcodeData();
        public DatamatrixData DatamatrixData { get; set; } = new DatamatrixData();
        public AzteccodeData AzteccodeData { get; set; } = new AzteccodeData();
        public Pdf417Data Pdf417Data { get; set; } = new Pdf417Data();
        public MaxicodeData MaxicodeData { get; set; } = new MaxicodeData();
        public DatabarData DatabarData { get; set; } = new DatabarData();
        public Gs1CompositeData Gs1CompositeData { get; set; } = new Gs1CompositeData();
    }

    /// <summary>
    /// Settings of the one-dimensional protocols.
    /// </summary>
    public class BarcodeData
    {
        public int Width { get; set; }
        public int Length { get; set; }
        public BarcodeRatio Ratio { get; set; }
        public BarcodeAlign CharAlign { get; set; }
        public bool ShowChar { get; set; }
        public bool ShowCheckDigit { get; set; }
        public bool ShowBearerBar { get; set; }
        public bool AddSpace { get; set; }
        public bool ZeroFill { get; set; }
        public bool EqualizeBar { get; set; }
        public bool IsAutoLength { get; set; }
        public bool RemoveParentheses { get; set; }
        public int CodaBarStartStopCode { get; set; }
    }

    public class QrcodeData
    {
        public QrcodeModel Model { get; set; }
        public QrcodeCellSize CellSize { get; set; }
        public QrcodeEccLevel EccLevel { get; set; }
        /// <summary>
        /// Version is paired with VerAuto and VerByMouse; the three are stored independently and
        /// nothing here keeps them consistent.
        /// </summary>
        public int Version { get; set; }
        public bool VerAuto { get; set; }
        public bool VerByMouse { get; set; }
        public int MBCS { get; set; }
        public bool Separate { get; set; }
        /// <summary>
        /// Takes combined QrcodeSeperator bits, for example 0x11 for comma and return.
        /// </summary>
        public QrcodeSeperator SeparateKind { get; set; }
        public string SeparateChar { get; set; }
        /// <summary>
        /// The Joint group of Joint, JointAuto, JointVertical, JointCount and JointSpace recurs in
        /// the Datamatrix, Aztec, Pdf417 and Maxicode classes, with JointAuto absent from the last
        /// two.
        /// </summary>
        public bool Joint { get; set; }
        public bool JointAuto { get; set; }
        public bool JointVertical { get; set; }
        public int JointCount { get; set; }
        public int JointSpace { get; set; }
    }

    public class DatamatrixData
    {
        public DatamatrixModel Model { get; set; }
        public DatamatrixCellSize CellSize { get; set; }
        public DatamatrixMacro Macro { get; set; }
        public bool AddFnc1 { get; set; }
        public bool Separate { get; set; }
        public DatamatrixSeperator SeparateKind { get; set; }
        public string SeparateChar { get; set; }
        public bool Joint { get; set; }
        public bool JointAuto { get; set; }
        public bool JointVertical { get; set; }
        public int JointCount { get; set; }
        public int JointSpace { get; set; }
    }

    public class AzteccodeData
    {
        public AzteccodeModel Model { get; set; }
        public AzteccodeCellSize CellSize { get; set; }
        public int EccLevel { get; set; }
        public int SymbolSize { get; set; }
        public bool SymbolSizeAuto { get; set; }
        public bool SymbolSizeByMouse { get; set; }
        public string MessageID { get; set; }
        public bool Separate { get; set; }
        public AzteccodeSeperator SeparateKind { get; set; }
        public string SeparateChar { get; set; }
        public bool Joint { get; set; }
        public bool JointAuto { get; set; }
        public bool JointVertical { get; set; }
        public int JointCount { get; set; }
        public int JointSpace { get; set; }
    }

    public class Pdf417Data
    {
        public Pdf417Model Model { get; set; }
        public Pdf417Width Width { get; set; }
        public int EccLevel { get; set; }
        public int Column { get; set; }
        public bool ColumnAuto { get; set; }
        public int Row { get; set; }
        public bool RowAuto { get; set; }
        public bool Joint { get; set; }
        public bool JointVertical { get; set; }
        public int JointCount { get; set; }
        public int JointSpace { get; set; }
    }

    public class MaxicodeData
    {
        /// <summary>
        /// Defaults to 0, which names no MaxicodeModel member; the first named model is 2.
        /// </summary>
        public MaxicodeModel Model { get; set; }
        public bool Joint { get; set; }
        public bool JointVertical { get; set; }
        public int JointCount { get; set; }
        public int JointSpace { get; set; }
    }

    public class DatabarData
    {
        public DatabarModel Model { get; set; }
        public int Width { get; set; }
        public int Length { get; set; }
        public int ExpandingColumNumber { get; set; }
        public BarcodeAlign CharAlign { get; set; }
        public bool ShowChar { get; set; }
        public bool AddSpace { get; set; }
        public bool Add01Prefix { get; set; }
        public bool IsAutoLength { get; set; }
    }

    public class Gs1CompositeData
    {
        public Gs1CompositeModel Model { get; set; }
        public int Width { get; set; }
        public int Length { get; set; }
        public int ExpandingColumNumber { get; set; }
        /// <summary>
        /// Stored as a plain int, with no unit or range applied here.
        /// </summary>
        public int PDF417Ratio { get; set; }
        public BarcodeAlign CharAlign { get; set; }
        public bool ShowChar { get; set; }
        public bool AddSpace { get; set; }
        public bool ZeroFill { get; set; }
        public bool Add01Prefix { get; set; }
        public bool IsAutoLength { get; set; }
        public bool RemoveParentheses { get; set; }
    }

    /// <summary>
    /// The cable label's type and the settings of each kind; only the one for Type is in use.
    /// </summary>
    public class CableProperty
    {
        public CableType Type { get; set; }
        /// <summary>
        /// All eight kinds are constructed here, so switching Type needs no new object.
        /// </summary>
        public GeneralData GeneralData { get; set; } = new GeneralData();
        public FacePlateData FacePlateData { get; set; } = new FacePlateData();
        public WrapData WrapData { get; set; } = new WrapData();
        public SelfLamiData SelfLamiData { get; set; } = new SelfLamiData();
        public FlagData FlagData { get; set; } = new FlagData();
        public PatchPanelData PatchPanelData { get; set; } = new PatchPanelData();
        public PunchDownData PunchDownData { get; set; } = new PunchDownData();
        public DiecutFlagLabelData DiecutFlagLabelData { get; set; } = new DiecutFlagLabelData();
    }

    public class ClipartProperty : IDisposable
    {
        public string CategoryName { get; set; }
        public int Index { get; set; }
        public ClipartCategoryMode Mode { get; set; }

        /// <summary>
        /// Only suppresses finalization; the class holds nothing else to release, and repeated
        /// calls do the same.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    public class ClipartInternalProperty
    {
    }

    public class BackgroundProperty
    {
    }

    public class FrameProperty : IDisposable
    {
        public FrameCategory Category { get; set; }
        public int Style { get; set; }
        public bool IsStretchedCenterOnly { get; set; }

        /// <summary>
        /// Works like ClipartProperty.Dispose: finalization is suppressed and nothing else is
        /// released.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    public class DrawProperty
    {
        public int PenWidth { get; set; }
        /// <summary>
        /// PenStyle defaults to Solid.
        /// </summary>
        public PenStyle PenStyle { get; set; }
        public EdgeStyle ArrowBgn { get; set; }
        public EdgeStyle ArrowEnd { get; set; }
        public FillMethod FillMethod { get; set; }
        public uint FillId { get; set; }
    }

    public class DbMergeProperty
    {
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string MergeFieldStyle { get; set; } = "";
        public int RecordOffset { get; set; }
    }

    public class ExtraProperty
    {
        public string ObjectName { get; set; }
        public bool LockMove { get; set; }
        public bool LockEdit { get; set; }
        public bool AllowOutOfBoundsTransfer { get; set; }
    }

    public class PosProperty
    {
        /// <summary>
        /// Rectangle is a struct returned by value, so a single coordinate cannot be assigned
        /// through Pos; build a new Rectangle and assign the whole of it.
        /// </summary>
        public Rectangle Pos { get; set; }
        public int Angle { get; set; }
    }

    public class TableProperty
    {
        public Size Size { get; set; }
        public bool IsAutoSize { get; set; }
        public bool CanKeepSize { get; set; }
    }

    public class ColorProperty
    {
        public Color Brush { get; set; }
        public Color Back { get; set; }
    }

    public class DatabaseField
    {
        public string FieldName { get; set; }
        public bool IsJoinedField { get; set; }
    }

    /// <summary>
    /// As a record it compares Name, FieldName and IsJoinedField by value, whereas DatabaseField
    /// compares references. Because the properties stay settable, changing one alters the hash code
    /// of an instance held in a set or used as a dictionary key.
    /// </summary>
    public record DatabaseMergeFieldStyle
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public bool IsJoinedField { get; set; }
    }

    /// <summary>
    /// A printer as the driver lists it: its name, model and port.
    /// </summary>
    public class PrinterInfo
    {
        public string Name { get; set; }
        public string Model { get; set; }
        public string Port { get; set; }
    }

    /// <summary>
    /// The printer's state as IPrinter.GetStatus fills it in.
    /// </summary>
    public class Status : IDisposable
    {
        /// <summary>
        /// Each field starts at zero, and PaperType starts at NoType.
        /// </summary>
        public int PaperWidth { get; set; }
        public int PaperLength { get; set; }
        public PaperType PaperType { get; set; }
        public int PaperRemainingRatio { get; set; }
        public int PaperColorId { get; set; }
        public int InkColorId { get; set; }
        public int InkColorNum { get; set; }

        /// <summary>
        /// Releases nothing and only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// What the media's memory chip tells; each series has its own subclass.
    /// </summary>
    public abstract class MediaMemoryChipInfo
    {
        public abstract ProductSeries Series { get; }
    }

    /// <summary>
    /// The cut functions a printer or a print job offers.
    /// </summary>
    public class CutOption
    {
        public CutOption()
        {
        }

        /// <summary>
        /// Copies all eight flags; a null other throws NullReferenceException.
        /// </summary>
        public CutOption(CutOption other)
        {
            CanAutoCut = other.CanAutoCut;
            CanHalfCut = other.CanHalfCut;
            CanChainPrint = other.CanChainPrint;
            CanCutAtEnd = other.CanCutAtEnd;
            CanNotCutForSpecialTape = other.CanNotCutForSpecialTape;
            CanPauseToCut = other.CanPauseToCut;
            CanFlipHorizontal = other.CanFlipHorizontal;
            CanPrintCutMark = other.CanPrintCutMark;
        }

        public bool CanAutoCut { get; set; }
        public bool CanHalfCut { get; set; }
        public bool CanChainPrint { get; set; }
        public bool CanCutAtEnd { get; set; }
        public bool CanNotCutForSpecialTape { get; set; }
        public bool CanPauseToCut { get; set; }
        public bool CanFlipHorizontal { get; set; }
        public bool CanPrintCutMark { get; set; }

        /// <summary>
        /// Compares all eight flags, so two options that differ only in CanHalfCut are unequal. It
        /// overloads rather than overrides object.Equals, and the class implements no IEquatable,
        /// so ==, Contains and hash-based collections still compare references; a null other
        /// throws.
        /// </summary>
        public bool Equals(CutOption other)
        {
            return CanAutoCut == other.CanAutoCut && CanHalfCut == other.CanHalfCut && CanChainPrint == other.CanChainPrint && CanCutAtEnd == other.CanCutAtEnd && CanNotCutForSpecialTape == other.CanNotCutForSpecialTape && CanPauseToCut == other.CanPauseToCut && CanFlipHorizontal == other.CanFlipHorizontal && CanPrintCutMark == other.CanPrintCutMark;
        }
    }

    /// <summary>
    /// The JSON payload of a printer driver's configuration file. ProductVersion is null where the
    /// file has no such entry.
    /// </summary>
    public class DriverConfigFilePayload
    {
        public DriverConfigFilePayload(string path)
        {
            // The whole file is read at once: a missing file throws from File.ReadAllText and
            // malformed JSON throws JsonException. The document is disposed when the constructor
            // ends.
            using var document = JsonDocument.Parse(File.ReadAllText(path));
            // TryGetProperty needs an object root, so a root array or plain value throws
            // InvalidOperationException.
            if (document.RootElement.TryGetProperty("ProductVersion", out var version))
            {
                // Clone gives an element that outlives the disposed document; without it, reading
                // ProductVersion after construction would throw ObjectDisposedException.
                ProductVersion = version.Clone();
            }
        }

        /// <summary>
        /// The value may be of any JSON kind, such as a string, number or object, so callers check
        /// ValueKind.
        /// </summary>
        public JsonElement? ProductVersion { get; }
    }
}
