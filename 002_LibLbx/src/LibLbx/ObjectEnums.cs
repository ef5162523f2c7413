/*
 * Holds the public enumerations for label objects, drawing and layout, barcode symbologies,
 * product series and transfer results. Most members take implicit values counted from 0, so
 * inserting one renumbers those after it. A few enums set their values outright, and RectShape
 * gives two names one value.
 */
namespace LibLbx
{
    /// <summary>
    /// Kinds of label object, as ILbx.AddNewObject creates them and the wrappers report them.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Text is 0 and Montage is 20.
        /// </summary>
        Text,
        Barcode,
        DateTime,
        Clipart,
        Frame,
        Image,
        Bitmap,
        Shape,
        Rect,
        Poly,
        Line,
        Table,
        Arrange,
        Symbol,
        Group,
        Calendar,
        Background,
        Cable,
        CableLabel,
        Pict,
        Montage,
    }

    public enum LinkStatus
    {
        None,
        Parent,
        Child,
        Linked,
        Source,
        Destination,
    }

    public enum TextControl
    {
        AutoLen,
        AutoFixed,
        FixedFrame,
        TextWithFrame,
        TextWithFreePosition,
    }

    public enum PenStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot,
        Null,
    }

    public enum ShowMode
    {
        AllAreas,
    }

    public enum PolyShape
    {
        Line,
        PolyLine,
        Polygon,
        Rectangle,
    }

    public enum RectShape
    {
        Square,
        Round,
        // 004 names the rounded rectangle both ways; one shape takes one value.
        RoundRectangle = Round,
        /// <summary>
        /// An implicit value follows the member before it, so Ellipse is 2, one past the shared
        /// value 1.
        /// </summary>
        Ellipse,
    }

    /// <summary>
    /// The first three members are horizontal alignments and the last three are vertical.
    /// </summary>
    public enum LayoutAlign
    {
        Left,
        HorizontalCenter,
        Right,
        Top,
        VerticalCenter,
        Bottom,
    }

    public enum MoveZOrderType
    {
        AbsoluteForeground,
        RelativeForeground,
        RelativeBackground,
        AbsoluteBackground,
    }

    public enum SelectMode
    {
        Start,
        Select,
        Move,
        CORNER,
    }

    public enum InputKey
    {
        Up,
        Down,
        Left,
        Right,
        Home,
        End,
    }

    public enum KumiPossibility
    {
        CanKumi,
        Set,
        Unset,
    }

    public enum ProductSeries
    {
        Ql,
        QL2,
    }

    public enum PaperType
    {
        NoType,
        DieCutTape,
        DieCutPaper,
        Tube,
    }

    /// <summary>
    /// It has no members, so it can hold only its default 0 or a cast integer.
    /// </summary>
    public enum MediaColorTypeQl2
    {
    }

    public enum MediaShapeTypeQl2
    {
    }

    public enum ManufacturerIdQl2
    {
    }

    public enum Pd3Type
    {
        System,
        Layout,
        VariableData,
        Bitmap,
    }

    public enum SequenceType
    {
        NONE,
        E_PD_HORIZONTAL,
        E_PD_BACKBONE,
    }

    public enum SeparatorType
    {
        E_SEP_NONE,
        Tic,
        E_SEP_DASH,
        E_SEP_LINE,
        E_SEP_BOLD,
        E_SEP_FRAME,
    }

    public enum PatchPanelUIType
    {
        PatchPanel,
        BreakerBox,
        TerminalBlock,
    }

    public enum LbxPrintTargetSheet
    {
        Current,
    }

    public enum LbxPrintCutPageMode
    {
        All,
        Range,
    }

    public enum QrcodeModel
    {
        QrModel1,
        QrModel2,
        QrMicro,
        Qr2gs1,
    }

    public enum QrcodeEccLevel
    {
        QrEccLevelL,
        QrEccLevelM,
        QrEccLevelQ,
        QrEccLevelH,
    }

    public enum QrcodeCellSize
    {
        /// <summary>
        /// Each value is the number in its name, so a cast to int gives that number directly; the
        /// default 0 matches no member.
        /// </summary>
        Qrcodesize3 = 3,
        Qrcodesize4 = 4,
        Qrcodesize5 = 5,
        Qrcodesize6 = 6,
        Qrcodesize7 = 7,
    }

    /// <summary>
    /// Bit flags like AzteccodeSeperator; Default combines Comma and Return.
    /// </summary>
    public enum QrcodeSeperator
    {
        /// <summary>
        /// Each member is a separate bit, so kinds can be joined with |: Comma and Return together
        /// give 0x11.
        /// </summary>
        QrcodeCommaSeperator = 1,
        QrcodePeriodSeperator = 2,
        QrcodeSpaceSeperator = 4,
        QrcodeHyphenSeperator = 8,
        QrcodeReturnSeperator = 0x10,
        QrcodeCustomSeperator = 0x20,
    }

    public enum Pdf417Model
    {
        Pdf417Standard,
        Pdf417Truncate,
        MicroPdf417,
    }

    public enum Pdf417Width
    {
        Mm_0_900,
    }

    public enum MaxicodeModel
    {
        /// <summary>
        /// Numbering starts at 2, so default(MaxicodeModel), which is 0, is not one of these names.
        /// </summary>
        MaxiModel2 = 2,
        MaxiModel3 = 3,
        MaxiModel4 = 4,
        MaxiModel5 = 5,
    }

    public enum PhoenixTransferErrorCode
    {
        Success,
        AuthError,
        CredentialsExpired,
    }

    public enum PhoenixCapabilityType
    {
        Auth,
    }

    public enum PhoenixCapabilityStatus
    {
        Supported,
    }
}
