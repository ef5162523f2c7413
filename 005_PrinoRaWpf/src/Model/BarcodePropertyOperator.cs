/*
 * Routes each barcode setting to the sub-object that the property's Protocol selects: DatabarData,
 * Pdf417Data, Gs1CompositeData, QrcodeData, DatamatrixData, MaxicodeData, AzteccodeData, or the
 * shared BarcodeData. The public model lists fix the order of models for each protocol, and
 * GetBarcodeModelIndex returns positions in those same lists. The control-code lists feed
 * GetBarcodeControlCodes, and GetRegexPattern splices their visible forms into character-class
 * patterns. Every getter and setter branches on Protocol, and some also branch on the current
 * model, so Protocol and the model must be assigned before values are written; otherwise they land
 * in a sub-object the getters do not read.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model;

public static class BarcodePropertyOperator
{
    /// <summary>
    /// A one-character class that accepts A to D in either case. The Codabar pattern uses it twice
    /// with "?", so it allows one optional letter at the start and one at the end.
    /// </summary>
    public const string RegexStr_AToD = "[A-Da-d]";

    /// <summary>
    /// GetBarcodeModels returns this list itself, and GetBarcodeModelIndex returns positions in it,
    /// so reordering the entries changes every stored or displayed index.
    /// </summary>
    public static readonly List<AllBarcodesModelId> DataBarModels =
    [
        AllBarcodesModelId.DataBar_Omnidirectional,
        AllBarcodesModelId.DataBar_Truncated,
        AllBarcodesModelId.DataBar_Stacked,
        AllBarcodesModelId.DataBar_StackedOmnidirectional,
        AllBarcodesModelId.DataBar_Limited,
        AllBarcodesModelId.DataBar_Expanded,
        AllBarcodesModelId.DataBar_ExpandedStacked,
    ];

    /// <summary>
    /// In this order Model1 is index 0 and Model2 is index 1; GetBarcodeModelIndex relies on the
    /// same order.
    /// </summary>
    public static readonly List<AllBarcodesModelId> QRCodeModels =
    [
        AllBarcodesModelId.QRCode_Model1,
        AllBarcodesModelId.QRCode_Model2,
        AllBarcodesModelId.QRCode_Micro,
        AllBarcodesModelId.QRCode_GS1,
    ];

    /// <summary>
    /// Holds two models, so GetBarcodeModelIndex yields 0 or 1 for a Data Matrix model that
    /// converts to one of these entries.
    /// </summary>
    public static readonly List<AllBarcodesModelId> DataMatrixModels =
    [
        AllBarcodesModelId.DataMatrix_ECC200Square,
        AllBarcodesModelId.DataMatrix_ECC200Rectangular,
    ];

    /// <summary>
    /// The order here is the index order that GetBarcodeModelIndex uses for PDF417.
    /// </summary>
    public static readonly List<AllBarcodesModelId> Pdf417Models =
    [
        AllBarcodesModelId.Pdf417_Standard,
        AllBarcodesModelId.Pdf417_Truncate,
        AllBarcodesModelId.Pdf417_Micro,
    ];

    /// <summary>
    /// Mode2 sits at index 0, so a stored Mode4 maps to index 2.
    /// </summary>
    public static readonly List<AllBarcodesModelId> MaxicodeModels =
    [
        AllBarcodesModelId.Maxicode_Mode2,
        AllBarcodesModelId.Maxicode_Mode3,
        AllBarcodesModelId.Maxicode_Mode4,
        AllBarcodesModelId.Maxicode_Mode5,
    ];
    /// <summary>
    /// Holds 25 entries: the 14 DataBar-based pairs, 8 EAN/UPC-based entries, then the three
    /// GS1-128 variants. Only the EAN/UPC ones count as fixed length in GetIsFixedNumberOfDigits,
    /// and only the GS1-128 ones enable parenthesis removal.
    /// </summary>
    public static readonly List<AllBarcodesModelId> Gs1CompositeModels =
    [
        AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB,
        AllBarcodesModelId.Gs1Composite_EAN13CCA,
        AllBarcodesModelId.Gs1Composite_EAN13CCB,
        AllBarcodesModelId.Gs1Composite_EAN8CCA,
        AllBarcodesModelId.Gs1Composite_EAN8CCB,
        AllBarcodesModelId.Gs1Composite_UPCACCA,
        AllBarcodesModelId.Gs1Composite_UPCACCB,
        AllBarcodesModelId.Gs1Composite_UPCECCA,
        AllBarcodesModelId.Gs1Composite_UPCECCB,
        AllBarcodesModelId.Gs1Composite_GS1128CCA,
        AllBarcodesModelId.Gs1Composite_GS1128CCB,
        AllBarcodesModelId.Gs1Composite_GS1128CCC,
    ];

    /// <summary>
    /// Auto is a selectable entry alongside the two explicit sizes, so it also has its own index
    /// (2).
    /// </summary>
    public static readonly List<AllBarcodesModelId> AzteccodeModels =
    [
        AllBarcodesModelId.Azteccode_FullRange,
        AllBarcodesModelId.Azteccode_Compact,
        AllBarcodesModelId.Azteccode_Auto,
    ];

    /// <summary>
    /// Holds 33 codes: the 32 codes NUL through US in order, plus DEL. PDF417, QR Code, Data Matrix
    /// and MaxiCode use this list as is. Aztec uses it with FNC1 appended.
    /// </summary>
    private static readonly List<BarcodeControlCode> ControlCodesFor2DCodes =
    [
        BarcodeControlCode.NUL,
        BarcodeControlCode.SOH,
        BarcodeControlCode.STX,
        BarcodeControlCode.ETX,
        BarcodeControlCode.EOT,
        BarcodeControlCode.ENQ,
        BarcodeControlCode.ACK,
        BarcodeControlCode.BEL,
        BarcodeControlCode.BS,
        BarcodeControlCode.HT,
        BarcodeControlCode.LF,
        BarcodeControlCode.VT,
        BarcodeControlCode.FF,
        BarcodeControlCode.CR,
        BarcodeControlCode.SO,
        BarcodeControlCode.SI,
        BarcodeControlCode.DLE,
        BarcodeControlCode.DC1,
        BarcodeControlCode.DC2,
        BarcodeControlCode.DC3,
        BarcodeControlCode.DC4,
        BarcodeControlCode.NAK,
        BarcodeControlCode.SYN,
        BarcodeControlCode.ETB,
        BarcodeControlCode.CAN,
        BarcodeControlCode.EM,
        BarcodeControlCode.SUB,
        BarcodeControlCode.ESC,
        BarcodeControlCode.FS,
        BarcodeControlCode.GS,
        BarcodeControlCode.RS,
        BarcodeControlCode.US,
        BarcodeControlCode.DEL,
    ];
    /// <summary>
    /// Holds FNC1 alone. It is offered for GS1 composite, for the DataBar Limited and Expanded
    /// models, and after the 2D codes for Aztec.
    /// </summary>
    private static readonly List<BarcodeControlCode> ControlCodesFNC1 =
    [
        BarcodeControlCode.FNC1
    ];
    /// <summary>
    /// Returns true only for CODE39, ITF25 and CODABAR. Each explicit false arm gives the same
    /// result as the default, so a protocol added to the enum also returns false unless an arm is
    /// added for it.
    /// </summary>
    public static bool GetEnableCheckDigit(this BarcodeProperty property)
    {
        return property.Protocol switch
        {
            BarcodeProtocol.CODE39 => true,
            BarcodeProtocol.CODE128 => false,
            BarcodeProtocol.EAN128 => false,
            BarcodeProtocol.ITF25 => true,
            BarcodeProtocol.CODABAR => true,
            BarcodeProtocol.EAN8 => false,
            BarcodeProtocol.EAN13 => false,
            BarcodeProtocol.UPCA => false,
            BarcodeProtocol.UPCE => false,
            BarcodeProtocol.ISBN2 => false,
            BarcodeProtocol.ISBN5 => false,
            BarcodeProtocol.POSTNET => false,
            BarcodeProtocol.LASERBARCODE => false,
            BarcodeProtocol.DATABAR => false,
            BarcodeProtocol.IMB => false,
            BarcodeProtocol.PDF417 => false,
            BarcodeProtocol.QRCODE => false,
            BarcodeProtocol.DATAMATRIX => false,
            BarcodeProtocol.MAXICODE => false,
            BarcodeProtocol.NEWPOST => false,
            BarcodeProtocol.GS1COMPOSITE => false,
            BarcodeProtocol.AZTECCODE => false,
            _ => false
        };
    }
    /// <summary>
    /// Indicates whether the specified property is a barcode protocol that uses a fixed number of digits.
    /// </summary>
    /// <remarks>This method treats certain barcode protocols as "fixed digits" protocols, such as EAN8, EAN13,
    /// UPCA, UPCE, ITF14 and the EAN/UPC based GS1 Composite models. For other protocols, it returns <see
    /// langword="false"/>.</remarks>
    /// <param name="property">The barcode property to evaluate. The property's Protocol value determines whether the barcode uses a fixed number
    /// of digits.</param>
    /// <returns><see langword="true"/> if the barcode protocol uses a fixed number of digits; otherwise, <see
    /// langword="false"/>.</returns>
    public static bool GetIsFixedNumberOfDigits(this BarcodeProperty property)
    {
        // Besides the EAN/UPC protocols, ISBN2, ISBN5 and IMB also return true. For GS1 composite
        // the answer depends on the model: the DataBar-based and GS1-128 composite models fall to
        // false.
        return property.Protocol switch
        {
            BarcodeProtocol.EAN8 => true,
            BarcodeProtocol.EAN13 => true,
            BarcodeProtocol.UPCA => true,
            BarcodeProtocol.UPCE => true,
            BarcodeProtocol.ISBN2 => true,
            BarcodeProtocol.ISBN5 => true,
            BarcodeProtocol.IMB => true,
            BarcodeProtocol.GS1COMPOSITE =>
                property.Gs1CompositeData.Model switch
                {
                    Gs1CompositeModel.UPCACCA => true,
                    Gs1CompositeModel.UPCACCB => true,
                    Gs1CompositeModel.UPCECCA => true,
                    Gs1CompositeModel.UPCECCB => true,
                    Gs1CompositeModel.EAN13CCA => true,
                    Gs1CompositeModel.EAN13CCB => true,
                    Gs1CompositeModel.EAN8CCA => true,
                    Gs1CompositeModel.EAN8CCB => true, _ => false
                },
            _ => false,
        };
    }
    /// <summary>
    /// Indicates whether zip code auto digits are enabled for the specified barcode property.
    /// </summary>
    /// <remarks>This method only returns <see langword="true"/> for barcode protocols that support zip code
    /// auto digits, such as the postal barcode protocols. For other protocols, it returns <see
    /// langword="false"/>.</remarks>
    /// <param name="property">The barcode property to evaluate. The property's Protocol value determines whether zip code auto digits are
    /// supported.</param>
    /// <returns><see langword="true"/> if zip code auto digits are enabled for the barcode protocol; otherwise, <see
    /// langword="false"/>.</returns>
    public static bool GetIsZipAutoDigitsEnable(this BarcodeProperty property)
    {
        // IMB is the one protocol for which this check and GetIsFixedNumberOfDigits both return
        // true.
        return property.Protocol switch
        {
            BarcodeProtocol.POSTNET => true,
            BarcodeProtocol.IMB => true,
            _ => false,
        };
    }

    /// <summary>
    /// Converts the UI width id to the library width once, then stores it in the sub-object that
    /// GetBarcodeWidth reads back. The two switches must keep the same routing or a stored width
    /// will not round-trip.
    /// </summary>
    public static void SetBarcodeWidth(
        this BarcodeProperty property,
        BarcodeWidthId value)
    {
        var width = BarcodeEnumUtil.ToPtWidth(value);
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.Width = width;
                break;
            case BarcodeProtocol.PDF417:
                // PDF417 keeps its width as its own enum, so the converted number is cast into
                // Pdf417Width.
                property.Pdf417Data.Width = (Pdf417Width)width;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.Width = width;
                break;
            default:
                // Every other protocol, the 2D codes included, shares BarcodeData.Width.
                property.BarcodeData.Width = width;
                break;
        }
    }
    public static BarcodeWidthId GetBarcodeWidth(this BarcodeProperty property)
    {
        // The PDF417 arm casts its enum back to a number, so every arm gives ToWidth the same
        // numeric width.
        var width = property.Protocol switch
        {
            BarcodeProtocol.DATABAR => property.DatabarData.Width,
            BarcodeProtocol.PDF417 => (int)property.Pdf417Data.Width,
            BarcodeProtocol.GS1COMPOSITE => property.Gs1CompositeData.Width,
            _ => property.BarcodeData.Width
        };
        return BarcodeEnumUtil.ToWidth(width);
    }
    /// <summary>
    /// Raises the width to the minimum allowed for the given X resolution and never lowers it.
    /// Reading and writing go through GetBarcodeWidth and SetBarcodeWidth, so the protocol's own
    /// sub-object is both read and updated.
    /// </summary>
    public static void ClampWidthToMinimum(
        this BarcodeProperty property,
        int xResolution)
    {
        var minWidth = BarcodeEnumUtil.GetMinBarcodeWidth(xResolution);
        var current = GetBarcodeWidth(property);
        // This compares enum values, so the order of the BarcodeWidthId numbers decides what
        // counts as smaller. A width equal to the minimum is left unchanged.
        if (current < minWidth)
        {
            SetBarcodeWidth(property, minWidth);
        }
    }
    /// <summary>
    /// Gets property.BarcodeData.Length<br/>
    /// For DataBar and GS1 Composite, returns the length of their own data instead.
    /// </summary>
    public static int GetLength(this BarcodeProperty property)
    {
        // PDF417, QR Code, Data Matrix, MaxiCode and Aztec fall to BarcodeData.Length here,
        // matching where SetNumerOfDigits writes for them.
        return property.Protocol switch
        {
            BarcodeProtocol.DATABAR => property.DatabarData.Length,
            BarcodeProtocol.GS1COMPOSITE => property.Gs1CompositeData.Length,
            _ => property.BarcodeData.Length,
        };
    }
    /// <summary>
    /// Gets IsAutoDigits.<br/>
    /// For some 2D barcodes, the digit length is determined by the data itself, so this method returns true for those protocols.
    /// </summary>
    public static bool GetIsAutoDigits(this BarcodeProperty property)
    {
        // The five 2D protocols report true whatever is stored. A value written to them by
        // SetAutoDigits lands in BarcodeData.IsAutoLength, which this getter ignores for those
        // protocols.
        return property.Protocol switch
        {
            BarcodeProtocol.QRCODE => true,
            BarcodeProtocol.DATAMATRIX => true,
            BarcodeProtocol.PDF417 => true,
            BarcodeProtocol.MAXICODE => true,
            BarcodeProtocol.AZTECCODE => true,
            BarcodeProtocol.DATABAR => property.DatabarData.IsAutoLength,
            BarcodeProtocol.GS1COMPOSITE => property.Gs1CompositeData.IsAutoLength,
            _ => property.BarcodeData.IsAutoLength,
        };
    }
    /// <summary>
    /// Gets ZeroFill.
    /// </summary>
    public static bool GetIsFillZero(this BarcodeProperty property)
    {
        // DataBar reads BarcodeData.ZeroFill here, unlike the length and auto-digit getters, which
        // route DataBar to DatabarData. SetFillZero uses the same two-way routing.
        return property.Protocol switch
        {
            BarcodeProtocol.GS1COMPOSITE => property.Gs1CompositeData.ZeroFill,
            _ => property.BarcodeData.ZeroFill
        };
    }
    public static bool GetRemoveParentheseEnabled(this BarcodeProperty property)
    {
        // Every protocol outside GS1 composite returns true through the default, so the EAN128 arm
        // gives the same answer as the fallback. Within GS1 composite, only the three GS1-128
        // models return true.
        return property.Protocol switch
        {
            BarcodeProtocol.EAN128 => true,
            BarcodeProtocol.GS1COMPOSITE =>
                property.Gs1CompositeData.Model switch
                {
                    Gs1CompositeModel.GS1128CCA => true,
                    Gs1CompositeModel.GS1128CCB => true,
                    Gs1CompositeModel.GS1128CCC => true,
                    _ => false,
                },
            _ => true
        };
    }
    /// <summary>
    /// Sets property.BarcodeData.Length<br/>
    /// For DataBar and GS1 Composite, sets the length of their own data instead.
    /// </summary>
    public static void SetNumerOfDigits(
        this BarcodeProperty property,
        int value)
    {
        // Uses the same routing as GetLength, so a length written here reads back unchanged. The
        // value is stored without any range check.
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.Length = value;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.Length = value;
                break;
            default:
                property.BarcodeData.Length = value;
                break;
        }
    }
    public static void SetAutoDigits(
        this BarcodeProperty property,
        bool value)
    {
        // For the 2D protocols this write reaches BarcodeData.IsAutoLength, but GetIsAutoDigits
        // still reports true for them.
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.IsAutoLength = value;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.IsAutoLength = value;
                break;
            default:
                property.BarcodeData.IsAutoLength = value;
                break;
        }
    }
    /// <summary>
    /// Sets ZeroFill.
    /// </summary>
    public static void SetFillZero(
        this BarcodeProperty property,
        bool value)
    {
        // DataBar falls to the default and writes BarcodeData.ZeroFill, which is where
        // GetIsFillZero reads it.
        switch (property.Protocol)
        {
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.ZeroFill = value;
                break;
            default:
                property.BarcodeData.ZeroFill = value;
                break;
        }
    }
    public static void SetShowChar(
        this BarcodeProperty property,
        bool value)
    {
        // Uses the same three-way routing as the length and auto-digit setters: DataBar, GS1
        // composite, then the shared data.
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.ShowChar = value;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.ShowChar = value;
                break;
            default:
                property.BarcodeData.ShowChar = value;
                break;
        }
    }
    public static void SetCharAlign(this BarcodeProperty property, BarcodeAlignId value)
    {
        // The UI align id is converted to the library value before routing, so each branch stores
        // the same converted value.
        var align = BarcodeEnumUtil.ToPtBarcodeAlign(value);
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.CharAlign = align;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.CharAlign = align;
                break;
            default:
                property.BarcodeData.CharAlign = align;
                break;
        }
    }
    public static void SetAddMargin(
        this BarcodeProperty property,
        bool value
    )
    {
        // The UI's margin flag is stored in each sub-object's AddSpace field.
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.AddSpace = value;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.AddSpace = value;
                break;
            default:
                property.BarcodeData.AddSpace = value;
                break;
        }
    }
    public static void SetRemoveCharacterEnabled(this BarcodeProperty property, bool enable)
    {
        // Only QR Code, Data Matrix and Aztec have a separator setting; for any other protocol
        // this call changes nothing.
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.Separate = enable;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.Separate = enable;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.Separate = enable;
                break;
        }
    }
    /// <summary>
    /// Treats SeparateKind as a bit set. Enabling ORs in the bit for the given character, and
    /// disabling ANDs with its complement, so other characters already chosen stay as they are. For
    /// example, if A and B are set and B is disabled, only A remains; enabling a bit that is
    /// already set changes nothing.
    /// </summary>
    public static void SetRemoveCharacter(this BarcodeProperty property, BarcodeRemoveCharacterId character, bool enable)
    {
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                // Each protocol has its own converter because each sub-object has its own
                // separator type.
                property.QrcodeData.SeparateKind = enable
                        ? property.QrcodeData.SeparateKind | BarcodeEnumUtil.ToPtQrCodeSeparator(character)
                        : property.QrcodeData.SeparateKind & ~BarcodeEnumUtil.ToPtQrCodeSeparator(character);
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.SeparateKind = enable
                        ? property.DatamatrixData.SeparateKind | BarcodeEnumUtil.ToPtDataMatrixSeparator(character)
                        : property.DatamatrixData.SeparateKind & ~BarcodeEnumUtil.ToPtDataMatrixSeparator(character);
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.SeparateKind = enable
                        ? property.AzteccodeData.SeparateKind | BarcodeEnumUtil.ToPtAztecCodeSeparator(character)
                        : property.AzteccodeData.SeparateKind & ~BarcodeEnumUtil.ToPtAztecCodeSeparator(character);
                break;
        }
    }
    /// <summary>
    /// The text is stored exactly as given, with no length or content check. Protocols other than
    /// the three listed are left untouched.
    /// </summary>
    public static void SetRemoveCustomCharacter(this BarcodeProperty property, string character)
    {
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.SeparateChar = character;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.SeparateChar = character;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.SeparateChar = character;
                break;
        }
    }
    public static void SetCellSize(this BarcodeProperty property, BarcodeCellSizeId size)
    {
        // Each 2D sub-object takes its own cell-size type, so the same UI id goes through a
        // converter per protocol. Other protocols ignore the call.
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.CellSize = BarcodeEnumUtil.ToPtQrCodeCellSize(size);
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.CellSize = BarcodeEnumUtil.ToPtDataMatrixCellSize(size);
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.CellSize = BarcodeEnumUtil.ToPtAztecCodeCellSize(size);
                break;
        }
    }

    public static void SetAdd01OnHead(this BarcodeProperty property, bool value)
    {
        // Only DataBar and GS1 composite carry the prefix flag; for other protocols nothing is
        // written.
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.Add01Prefix = value;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.Add01Prefix = value;
                break;
        }
    }
    public static void SetExpandingColumnNumber(this BarcodeProperty property, int value)
    {
        // The value is copied into ExpandingColumNumber without validation, and only for DataBar
        // and GS1 composite.
        switch (property.Protocol)
        {
            case BarcodeProtocol.DATABAR:
                property.DatabarData.ExpandingColumNumber = value;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.ExpandingColumNumber = value;
                break;
        }
    }
    public static void SetRemoveParenthese(this BarcodeProperty property, bool value)
    {
        // Writes the flag whatever GetRemoveParentheseEnabled reports, so deciding whether the
        // option applies is left to the caller.
        switch (property.Protocol)
        {
            case BarcodeProtocol.GS1COMPOSITE:
                property.Gs1CompositeData.RemoveParentheses = value;
                break;
            default:
                property.BarcodeData.RemoveParentheses = value;
                break;
        }
    }

    public static void SetJointEnabled(this BarcodeProperty property, bool isJoint)
    {
        // The joint setters for enable, vertical, count and space cover all five 2D protocols,
        // PDF417 and MaxiCode included.
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.Joint = isJoint;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.Joint = isJoint;
                break;
            case BarcodeProtocol.PDF417:
                property.Pdf417Data.Joint = isJoint;
                break;
            case BarcodeProtocol.MAXICODE:
                property.MaxicodeData.Joint = isJoint;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.Joint = isJoint;
                break;
        }
    }
    public static void SetJointAuto(
        this BarcodeProperty property,
        bool isAuto)
    {
        // Unlike the other joint setters, this one has no PDF417 or MaxiCode arm, so an auto flag
        // set for those protocols is dropped.
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.JointAuto = isAuto;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.JointAuto = isAuto;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.JointAuto = isAuto;
                break;
        }
    }
    public static void SetJointVertical(
        this BarcodeProperty property,
        bool isVertical)
    {
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.JointVertical = isVertical;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.JointVertical = isVertical;
                break;
            case BarcodeProtocol.PDF417:
                property.Pdf417Data.JointVertical = isVertical;
                break;
            case BarcodeProtocol.MAXICODE:
                property.MaxicodeData.JointVertical = isVertical;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.JointVertical = isVertical;
                break;
        }
    }
    public static void SetJointCount(
        this BarcodeProperty property,
        int count)
    {
        // The count is stored as given in the protocol's own joint field; zero or negative values
        // are not rejected here.
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.JointCount = count;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.JointCount = count;
                break;
            case BarcodeProtocol.PDF417:
                property.Pdf417Data.JointCount = count;
                break;
            case BarcodeProtocol.MAXICODE:
                property.MaxicodeData.JointCount = count;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.JointCount = count;
                break;
        }
    }
    public static void SetJointSpace(
        this BarcodeProperty property,
        int space)
    {
        // The spacing is stored unchanged for each of the five 2D protocols.
        switch (property.Protocol)
        {
            case BarcodeProtocol.QRCODE:
                property.QrcodeData.JointSpace = space;
                break;
            case BarcodeProtocol.DATAMATRIX:
                property.DatamatrixData.JointSpace = space;
                break;
            case BarcodeProtocol.PDF417:
                property.Pdf417Data.JointSpace = space;
                break;
            case BarcodeProtocol.MAXICODE:
                property.MaxicodeData.JointSpace = space;
                break;
            case BarcodeProtocol.AZTECCODE:
                property.AzteccodeData.JointSpace = space;
                break;
        }
    }
    public static int GetBarcodeModelIndex(this BarcodeProperty property)
    {
        // Converts the library model to its AllBarcodesModelId and looks up its position in the
        // matching list. A QR Code Model2 gives index 1, and a converted id missing from its list
        // gives -1 from IndexOf. Protocols without models return 0, which lines up with the single
        // Unknown entry that GetBarcodeModels returns for them.
        return property.Protocol switch
        {
            BarcodeProtocol.DATABAR => DataBarModels.IndexOf(BarcodeEnumUtil.ToDatabarModel(property.DatabarData.Model)),
            BarcodeProtocol.PDF417 => Pdf417Models.IndexOf(BarcodeEnumUtil.ToPdf417Model(property.Pdf417Data.Model)),
            BarcodeProtocol.QRCODE => QRCodeModels.IndexOf(BarcodeEnumUtil.ToQrCodeModel(property.QrcodeData.Model)),
            BarcodeProtocol.DATAMATRIX => DataMatrixModels.IndexOf(BarcodeEnumUtil.ToDataMatrixModel(property.DatamatrixData.Model)),
            BarcodeProtocol.MAXICODE => MaxicodeModels.IndexOf(BarcodeEnumUtil.ToMaxicodeModel(property.MaxicodeData.Model)),
            BarcodeProtocol.GS1COMPOSITE => Gs1CompositeModels.IndexOf(BarcodeEnumUtil.ToGS1CompositeModel(property.Gs1CompositeData.Model)),
            BarcodeProtocol.AZTECCODE => AzteccodeModels.IndexOf(BarcodeEnumUtil.ToAzteccodeModel(property.AzteccodeData.Model)),
            _ => 0,
        };
    }
    public static IEnumerable<AllBarcodesModelId> GetBarcodeModels(BarcodeProtocol protocol)
    {
        // Returns the shared static list itself rather than a copy. Protocols without models get a
        // one-element collection holding Unknown, so a model selector always has one entry at
        // index 0.
        return protocol switch
        {
            BarcodeProtocol.DATABAR => DataBarModels,
            BarcodeProtocol.PDF417 => Pdf417Models,
            BarcodeProtocol.QRCODE => QRCodeModels,
            BarcodeProtocol.DATAMATRIX => DataMatrixModels,
            BarcodeProtocol.MAXICODE => MaxicodeModels,
            BarcodeProtocol.GS1COMPOSITE => Gs1CompositeModels,
            BarcodeProtocol.AZTECCODE => AzteccodeModels,
            _ => [AllBarcodesModelId.Unknown],
        };
    }
    /// <summary>
    /// Reads the converter's list on every access instead of keeping a separate copy here.
    /// </summary>
    private static List<BarcodeControlCode> ControlCodesFor1DCodes => ControlCodeConverter.AllControlCodes;
    public static IEnumerable<BarcodeControlCode> GetBarcodeControlCodes(this BarcodeProperty property)
    {
        // CODE128 and EAN128 get the full 1D list. For DataBar, the when guard lets only the
        // Limited and Expanded models match; other DataBar models fail the guard and fall to the
        // empty default. Aztec gets 34 codes, the 2D list followed by FNC1.
        return property.Protocol switch
        {
            BarcodeProtocol.CODE128 => ControlCodesFor1DCodes,
            BarcodeProtocol.EAN128 => ControlCodesFor1DCodes,
            BarcodeProtocol.DATABAR when property.DatabarData.Model is DatabarModel.Limited_RSSLimited or DatabarModel.Expanded_RSSExpanded => ControlCodesFNC1,
            BarcodeProtocol.PDF417 => ControlCodesFor2DCodes,
            BarcodeProtocol.QRCODE => ControlCodesFor2DCodes,
            BarcodeProtocol.DATAMATRIX => ControlCodesFor2DCodes,
            BarcodeProtocol.MAXICODE => ControlCodesFor2DCodes,
            BarcodeProtocol.GS1COMPOSITE => ControlCodesFNC1,
            BarcodeProtocol.AZTECCODE => ControlCodesFor2DCodes.Concat(ControlCodesFNC1),
            _ => [],
        };
    }
    /// <summary>
    /// Each pattern is anchored only with "^" and ends in a starred part, so it always matches,
    /// possibly an empty leading run. The length of that match, not whether it succeeds, shows how
    /// much of the input is allowed.
    /// </summary>
    public static string GetRegexPattern(this BarcodeProperty property)
    {
        // Joins the visible form of each allowed control code into one string for use inside a
        // character class. When the protocol has no control codes, this is empty and the class
        // keeps only its literal characters.
        var controlCodes =
            string.Concat(property.GetBarcodeControlCodes()
                .Select(ControlCodeConverter.ConvertToVisibleString));
        // Code 39 accepts upper and lower case letters, digits, the symbols "-$/%+." and the space
        // character.
        return property.Protocol switch
        {
            BarcodeProtocol.CODE39 => @"^[-A-Za-z0-9\$/%\+\.\x20]*",
            BarcodeProtocol.CODE128 => $@"^[{controlCodes}\x20-\x7F]*",
            BarcodeProtocol.EAN128 => $@"^[{controlCodes}\x20-\x7F]*",
            BarcodeProtocol.CODABAR => $@"^{RegexStr_AToD}?[-0-9\$/:\+\.]*{RegexStr_AToD}?",
            BarcodeProtocol.DATABAR =>
                property.DatabarData.Model switch
                {
                    DatabarModel.Limited_RSSLimited => $@"^[-{controlCodes}A-Za-z0-9!""/%&'()\*\+,\.:;<=>\?_\x20]*",
                    DatabarModel.Expanded_RSSExpanded => $@"^[-{controlCodes}A-Za-z0-9!""/%&'()\*\+,\.:;<=>\?_\x20]*",
                    _ => "^[0-9]*",
                },
            BarcodeProtocol.GS1COMPOSITE => $@"^[-{controlCodes}A-Za-z0-9!""/%&'()\*\+,\.:;<=>\?_\x20]*",
            BarcodeProtocol.NEWPOST => @"^[\s\S]*",
            BarcodeProtocol.ITF25
                or BarcodeProtocol.EAN8
                or BarcodeProtocol.EAN13
                or BarcodeProtocol.UPCA
                or BarcodeProtocol.UPCE
                or BarcodeProtocol.POSTNET
                or BarcodeProtocol.ISBN2
                or BarcodeProtocol.ISBN5
                or BarcodeProtocol.IMB => "^[0-9]*",
            _ => $@"^[{controlCodes}\s\S]*",
        };
    }
    /// <summary>
    /// Builds a temporary property from the composite model's 1D protocol and DataBar model and
    /// reuses GetRegexPattern, so the linear part of a composite is checked by the same rules as a
    /// standalone barcode. GetRegexPattern and GetBarcodeControlCodes read only Protocol and, for
    /// DATABAR, DatabarData.Model, so those two fields are all the temporary property needs.
    /// </summary>
    public static string GetGs1Composite1DRegexPattern(AllBarcodesModelId model)
    {
        BarcodeProperty dummy = new()
        {
            Protocol = BarcodeEnumUtil.Get1DBarcodeProtocol(model),
            DatabarData = new()
            {
                Model = BarcodeEnumUtil.Get1DBarcodeModel(model),
            },
        };
        return dummy.GetRegexPattern();
    }
}
