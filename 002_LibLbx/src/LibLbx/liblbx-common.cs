/*
 * Public enums shared by the object wrappers and the transfer service. They cover resize handles,
 * draw flags, barcode, frame and date-time settings, and the results of conversions and printer
 * queries. Several are bit flags with one power of two per member, meant to be combined with OR.
 * Some are cast to int on their way to the engine, as BarcodeProtocol is for the barcode's
 * protocol and FrameCategory for a catalogue key, so renumbering a member changes what the engine
 * receives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;


namespace LibLbx
{
    /// <summary>
    /// Resize handles are numbered row by row, top-left 1 to bottom-right 8; Nowhere (0) means no
    /// handle was hit.
    /// </summary>
    public enum HandleNumber
    {
        Nowhere = 0,
        TopLeft = 1,
        Top = 2,
        TopRight = 3,
        Left = 4,
        Right = 5,
        BottomLeft = 6,
        Bottom = 7,
        BottomRight = 8,
        /// <summary>
        /// BaseMax marks the last of the eight. Center and CenterPointForRoundedCorners share 9, so
        /// a switch can use only one of those two names as a case label.
        /// </summary>
        BaseMax = 8,
        Center = 9,
        CenterPointForRoundedCorners = 9,
        // The two ends of a line share the values of TopLeft and Top, where 004's line resize
        // reads them; then the first border and first cell handle of a table: border handles
        // count up from FirstHandleOfTable (vertical borders first), cell handles from
        // FirstHandleOfTableCell.
        StartPoint = TopLeft,
        EndPoint = Top,
        FirstHandleOfTable = 100,
        FirstHandleOfTableCell = 1000,
    }

    /// <summary>
    /// Bit flags, so Frame | Shadow is 5, and a single flag is tested as (flags &amp; Shadow) != 0.
    /// </summary>
    public enum DrawFrameFlag
    {
        Frame = 1,
        Line = 2,
        Shadow = 4,
        DBFrame = 8,
        Theme = 16,
        Cutline = 32, // = 0x00000020,
        CutlineIcon = 64, // = 0x00000040,
        DrawClip = 128, // = 0x00000080,
        Impression = 256, // = 0x00000100,
        Width = 512, // = 0x00000200,
        WithPaperColor = 1024, // = 0x00000400,
        Continue = 2048, // = 0x00000800,
    }

    /// <summary>
    /// Bit flags in the same way, with DrawNormal (0) as the empty set.
    /// </summary>
    public enum DrawFlag
    {
        DrawNormal = 0,
        DrawFrame = 1,
        DrawIcon = 2,
        DrawOLEFrame = 4,
        DrawMergeIcon = 8,
        /// <summary>
        /// 15 covers the four low bits, DrawFrame through DrawMergeIcon, so flags &amp;
        /// DrawNormalMask keeps just those.
        /// </summary>
        DrawNormalMask = 15, // = 0x0000000F,
        DrawMerge = 16, // = 0x00000010,
        DrawPrint = 32, // = 0x00000020,
        DrawMono = 64, // = 0x00000040,
        DrawThickLine = 128, // = 0x00000080,
        DrawMonoDC = 256, // = 0x00000100,
        DrawDirectPrint = 512, // = 0x00000200,
        DrawHalfTone = 1024, // = 0x00000400,
        DrawHighResolution = 2048, // = 0x00000800,
        DrawCalibrate = 4096, // = 0x00001000,
        DrawHighlight = 8192, // = 0x00002000,
        DrawTrack = 16384, // = 0x00004000,
        DrawSample = 32768, // = 0x00008000,
        DrawPAFImage = 65536, // = 0x00010000,
        DrawPreview = 131072, // = 0x00020000,
        DrawPrintSheet = 262144, // = 0x00040000,
        DrawLinkIcon = 524288, // = 0x00080000,
        DrawLowResolution = 1048576, // = 0x00100000,
        DrawLockIcon = 2097152, // = 0x00200000,
        DrawMonoWithPaperColor = 4194304, // = 0x00400000,
        DrawPrintColorShowMode = 8388608, // = 0x00800000,
        DrawThumbnail = 33554432, // = 0x02000000,
    }


    public enum ColorIndex
    {
        All,
        Brush,
        Prn,
        Bk,
        Text,
    }

    /// <summary>
    /// This is the int the engine stores for a barcode, and BcdObj casts between the two in both
    /// directions. The first thirteen members run from 0 to 12 by position. The rest have fixed
    /// numbers: DATABAR 18 and IMB 22 lie between those and the 269 and 782–789 values.
    /// </summary>
    public enum BarcodeProtocol
    {
        CODE39,
        ITF25,
        UPCA,
        UPCE,
        EAN13,
        EAN8,
        CODABAR,
        CODE128,
        EAN128,
        POSTNET,
        LASERBARCODE,
        ISBN2,
        ISBN5,

        NEWPOST = 269,
        PDF417 = 782,
        QRCODE = 783,
        DATAMATRIX = 784,
        DATABAR = 18,
        MAXICODE = 787,
        GS1COMPOSITE = 788,
        AZTECCODE = 789,
        IMB = 22,//USPSFullServiceIMBarcode
    }

    /// <summary>
    /// Same names and numbers as BarcodeProtocol, member for member, so a cast between the two
    /// keeps the name.
    /// </summary>
    public enum BcdProtocol
    {
        CODE39,
        ITF25,
        UPCA,
        UPCE,
        EAN13,
        EAN8,
        CODABAR,
        CODE128,
        EAN128,
        POSTNET,
        LASERBARCODE,
        ISBN2,
        ISBN5,

        NEWPOST = 269,
        PDF417 = 782,
        QRCODE = 783,
        DATAMATRIX = 784,
        DATABAR = 18,
        MAXICODE = 787,
        GS1COMPOSITE = 788,
        AZTECCODE = 789,
        IMB = 22,
    }

    public enum BarcodeRatio
    {
        Thick30,
        Thick25,
        Thick20
    }

    public enum BarcodeAlign
    {
        Center,
        Left,
        Right,
        Justify
    }

    /// <summary>
    /// X is 1 and Y is 2, so XY (3) equals X | Y when read as bits.
    /// </summary>
    public enum FlipType
    {
        None,
        X,
        Y,
        XY
    }

    //
    // font effect 0 - 7
    //
    public enum FontEffect
    {
        NoEffect,
        ShadowLight,
        Shadow,
        Horizontal,
        Outline,
        Surround,
        FrameOut,
        Reversal,
        // Read back, not set from the effect list: a multi-colour effect, and a reversal that
        // covers only part of the text.
        Multi,
        PartiallyReversal
    }

    public enum HatchStyle
    {
        Holizontal,
        Vertical,
        FDiagonal,
        BDiagonal,
        Cross,
        DiagCross,
        /// <summary>
        /// ApiMax jumps to 12, past the six named styles that run from 0 to 5.
        /// </summary>
        ApiMax = 12
    }

    /// <summary>
    /// Bit flags, one bit per kind of attribute from 0x0001 to 0x2000, so several kinds fit in one
    /// value.
    /// </summary>
    public enum AtrKind
    {
        Brush = 0x0001,
        Pen = 0x0002,
        Back = 0x0004,
        Color = 0x0008,
        Effect = 0x0010,
        Rotate = 0x0020,
        Arrow = 0x0040,
        Flip = 0x0080,
        Font = 0x0100,
        TextStyle = 0x0200,
        LayoutStyle = 0x0400,
        ArrangeText = 0x0800,
        BrushChange = 0x1000,
        PenChange = 0x2000,
    };

    public enum CellSide
    {
        Inside = 0,
        Outside = 1,
        Select = 2,
    }

    public enum EdgeStyle
    {
        Square = 0,
        Round = 1,
        Arrow1 = 16,
        Arrow2 = 18,
        Arrow3 = 19,
    }

    /// <summary>
    /// FrameObj turns the number into the catalogue key "frame:&lt;n&gt;" and a base border of 36 ×
    /// (n + 1): Thin 36, Basic 144, Special6 324.
    /// </summary>
    public enum FrameCategory
    {
        Thin = 0,
        Thick = 1,
        Special = 2,
        Basic = 3,
        Special2 = 4,
        Special3 = 5,
        Special4 = 6,
        Special5 = 7,
        Special6 = 8,
        Max = 9,
    }

    public enum FillMethod
    {
        None = 0,
        Pattern = 1,
        Texture = 2,
        TextPattern = 3,
        ImagePattern = 4
    }

    public enum AzteccodeCellSize
    {
        XS = 2,
        S = 3,
        M = 4,
        L = 5,
        XL = 6,
    }

    public enum AzteccodeSeperator
    {
        Comma = 1,
        Period = 2,
        Space = 4,
        Hyphen = 8,
        ReturnCode = 0x10,
        Specified = 0x20,
        /// <summary>
        /// Comma | ReturnCode is 0x01 | 0x10, which is 0x11.
        /// </summary>
        Default = Comma | ReturnCode,
    }

    public enum AzteccodeModel
    {
        FullRange = 0,
        Compact = 1,
        Auto = 2,
    }

    public enum DatamatrixCellSize
    {
        XS = 2,
        S = 3,
        M = 4,
        L = 5,
        XL = 6,
    }

    public enum DatamatrixSeperator
    {
        Comma = 1,
        Period = 2,
        Space = 4,
        Hyphen = 8,
        ReturnCode = 0x10,
        Specified = 0x20,
        Default = Comma | ReturnCode,  // Default = 0x11
    }


    public enum DatamatrixModel
    {
        ECC200_Square = 0,
        ECC200_Rectangular
    }

    public enum DatamatrixMacro
    {
        None = 0,
        No05 = 1,
        No06 = 2,
    }

    public enum bcdPatternKind
    {
        ndefault,
        s511x511, // barcode 511x511
        s508x512, // Datamatrix 508x512
        s521x511, // Datamatrix520x512
        s65x1023, // Maxicode 65x1023
    }

    /// <summary>
    /// Each symbol is paired with its composite component, numbered 0 to 24 by position; only
    /// GS1-128 has a CCC form here.
    /// </summary>
    public enum Gs1CompositeModel
    {
        GS1DatabarOmniCCA,
        GS1DatabarOmniCCB,
        GS1DatabarTruncatedCCA,
        GS1DatabarTruncatedCCB,
        GS1DatabarStackedCCA,
        GS1DatabarStackedCCB,
        GS1DatabarStackedOmniCCA,
        GS1DatabarStackedOmniCCB,
        GS1DatabarLimitedCCA,
        GS1DatabarLimitedCCB,
        GS1DatabarExpandedCCA,
        GS1DatabarExpandedCCB,
        GS1DatabarExpandedStackedCCA,
        GS1DatabarExpandedStackedCCB,
        EAN13CCA,
        EAN13CCB,
        EAN8CCA,
        EAN8CCB,
        UPCACCA,
        UPCACCB,
        UPCECCA,
        UPCECCB,
        GS1128CCA,
        GS1128CCB,
        GS1128CCC,
    }

    public enum DatabarModel
    {
        Omnidirectional_RSS14Standard = 0,
        Truncated_RSS14Truncated = 1,
        Stacked_RSS14Stacked = 2,
        StackedOmnidirectional_RSS14StackedOmini = 3,
        Limited_RSSLimited = 4,
        Expanded_RSSExpanded = 5,
        ExpandedStacked_RSSExpandedStacked = 6
    }

    public enum DiecutFlagLayout
    {
        Layout1 = 0,
        Layout2 = 1,
        Layout3 = 2,
        Layout4 = 3
    }

    public enum FlagLayout
    {
        Layout1 = 0,
        Layout2 = 1,
        Layout3 = 2,
        Layout4 = 3
    }

    public enum CableType
    {
        General = 0,
        Faceplate = 1,
        Wrap = 2,
        Selflami = 3,
        Heatshrink = 4,
        Flag = 5,
        Patchpanel = 6,
        Punchdown = 7,
        Diecutflaglabel = 8,
        Pvctube = 9,
    }

    /// <summary>
    /// DateTimeObj uses the date format table for Date and the time table otherwise.
    /// </summary>
    public enum DateTimeMode
    {
        Date,
        Time
    }

    public enum DateTimeUnit
    {
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year
    }

    public enum DateTimeAdditionPeriodSourceType
    {
        Normal = 0,
        DatabaseField = 1,
    }

    public enum DatabasePrintMode
    {
        All,
        Select,
        Range,
    }

    public enum BitmapObjEffect
    {
        None = 0,
        Monochrome = 1,
        Grayscale = 2,
        Sepia = 3,
        Invert = 4,
        Watermark = 5,
        PhotoEnhance = 6
    }

    public enum BitmapObjTrimmingShape
    {
        Rectangle = 0,
        Ellipse = 1,
        Zigzagged = 2,
        Scalloped = 3,
        Banner = 4,
        Explosion = 5,
        Star = 6,
        Heart = 7,
    }

    public enum BitmapObjMonoDitherKind
    {
        Standard = 0,
        Mesh = 1,
        Swirl = 2,
    }

    public enum BitmapObjMonoBinarizationMethod
    {
        Dither = 0,
        ErrorDiffusion = 1,
        Edge = 2,
        Binary = 3,
    }

    /// <summary>
    /// TransferService reports Unsupported when the model is missing or has no transfer keys, and
    /// Unknown when the printer is offline. Otherwise it reports Disabled when the printer has a
    /// password and Enabled when it has none.
    /// </summary>
    public enum CommandAccessStatus
    {
        Enabled,
        Disabled,
        Unsupported,
        Unknown
    }

    /// <summary>
    /// TransferService returns NOT_ERROR after a conversion. It returns
    /// BARCODE_INVALID_DIGITS_ERROR when a barcode's data fails its protocol's check, and
    /// UNKNOWN_ERROR when a source bitmap or CSV file is missing.
    /// </summary>
    public enum ConvertResult
    {
        // 正常終了
        NOT_ERROR = 0,

        // テキスト高さ　8px 以上な文字がテキストエリアはみ出した
        TEXT_TOO_HIGH_ERROR = 1,

        // １つの BmpObj あたりのバーコードの数が１つを超えている
        BARCODE_TOO_MANY_ERROR = 2,

        // バーコードの桁数が正しくない
        BARCODE_INVALID_DIGITS_ERROR = 3,

        UNKNOWN_ERROR = 4,

        FILENAME_WCHAR_TO_CHAR_CONVERSION_FAILED = 5,
    }

    public enum DbMergType
    {
        None = 0,
        Number = 262254,
        Text = 262911,
        Text2 = 264959,
        Image = 0x00000400, // = 1024
    }

    public enum ClipartCategoryMode
    {
        Classic = 0,
        PrinoRa = 1
    }

    /// <summary>
    /// Numbered in bands: names and roles 1–4, contact details 10–14, item details 30–41, document
    /// parts 42–46, then Others.
    /// </summary>
    public enum AttributeId
    {
        None = 0,

        Name = 1,
        Company = 2,
        Post = 3,
        Position = 4,

        Zipcode = 10,
        Address = 11,
        Tel = 12,
        Fax = 13,
        Email = 14,

        Title = 30,
        Product = 31,
        ProductNo = 32,
        Version = 33,
        Price = 34,
        Time = 35,
        Date = 36,
        Url = 37,
        Spec = 38,
        Note = 40,
        Summary = 41,

        Body = 42,
        List = 43,
        Contents = 44,
        Index = 45,
        Banner = 46,

        Others = 32767
    }

    public enum GetMemoryChipInfoResult
    {
        Success = 0,
        NoMediaMemory = 1,
        CommunicationError = 2,
        UnknownError = 3,
    }

    /// <summary>
    /// BitmapObj.InternalDataType picks one of these from the stored image name.
    /// </summary>
    public enum BitmapObjInternalDataType
    {
        UnKnown = -1,
        Bitmap = 0,
        MetaFile = 1,
        EhMetaFile = 3,
    }

    /// <summary>
    /// Solid is 0 and the rest follow by position, 1 to 9.
    /// </summary>
    public enum BrushStyle
    {
        Solid = 0,
        Null,
        Hatch,
        Pattern,
        Indexed,
        DibPattern,
        DibPatternPt,
        Pattern8x8,
        DibPattern8x8,
        MonoPattern,
    }

    /// <summary>
    /// Thirteen gauges run from AWG0000 (0) to AWG14 (12). AWG_NUM (13) counts them rather than
    /// naming a gauge.
    /// </summary>
    public enum AwgType
    {
        AWG0000 = 0,
        AWG000,
        AWG00,
        AWG0,
        AWG1,
        AWG2,
        AWG3,
        AWG4,
        AWG6,
        AWG8,
        AWG10,
        AWG12,
        AWG14,
        AWG_NUM,
    }


    public enum DatabaseType
    {
        File = 0,
        SqlServer,
        AddressBook,
    }

    public enum DatabaseSourceType
    {
        Unknown = 0,
        Table = 1,
        Query = 2
    }

    public enum Halftone
    {
        Binary = 0,
        Dither = 1,
        ErrorDiffusion = 2
    }
}
