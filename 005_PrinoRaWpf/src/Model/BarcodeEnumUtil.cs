/*
 * Converts barcode settings between the app's own Id enums and the LibLbx enums and integers, in
 * both directions. Each forward method (named ToPt...) looks an Id up in a private static
 * dictionary. Each reverse method scans the values of that same dictionary, so one table drives
 * both directions and the two stay in step. Unmatched input falls back to a fixed default instead
 * of throwing. Model identifiers use switch expressions instead, mapping each library model enum
 * onto the flat AllBarcodesModelId and mapping that Id back to a per-family integer, while a few
 * predicates classify models and protocols. The class keeps no state beyond readonly tables that
 * the shown code only reads.
 */
using System.Collections.Generic;
using System.Linq;
using LibLbx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// The dictionaries at the bottom are static field initializers. The runtime runs them before any
/// of them is first read, so declaring them after the methods does no harm. Keep each dictionary's
/// values distinct, because every reverse lookup returns the first key whose value matches.
/// </summary>
internal static class BarcodeEnumUtil
{
    /// <summary>
    /// Returns true only for the six protocols listed, and every other BarcodeProtocol value falls
    /// to the discard and gives false.
    /// </summary>
    public static bool IsTextBoxInputMethodEnabled(BarcodeProtocol protocol)
    {
        return protocol switch
        {
            BarcodeProtocol.EAN128 => true,
            BarcodeProtocol.QRCODE => true,
            BarcodeProtocol.DATAMATRIX => true,
            BarcodeProtocol.PDF417 => true,
            BarcodeProtocol.MAXICODE => true,
            BarcodeProtocol.AZTECCODE => true,
            _ => false
        };
    }
    /// <summary>
    /// Two lookups, ContainsKey then the indexer, so an Id missing from the table never throws. An
    /// out-of-range value such as (BarcodeRatioId)99 yields Thick20, the same value as the Ratio2_1
    /// entry.
    /// </summary>
    public static BarcodeRatio ToPtBarcodeRatio(BarcodeRatioId ratio) =>
        BarRatioDictionary.ContainsKey(ratio) ? BarRatioDictionary[ratio] : BarcodeRatio.Thick20;

    /// <summary>
    /// ContainsValue and First both walk the three entries linearly. For example, Thick25 gives
    /// Ratio25_1, and any ratio not in the table gives Ratio2_1, so it round-trips to Thick20.
    /// </summary>
    public static BarcodeRatioId ToBarcodeRatio(BarcodeRatio ratio) =>
        BarRatioDictionary.ContainsValue(ratio) ? BarRatioDictionary.First(x => x.Value == ratio).Key : BarcodeRatioId.Ratio2_1;

    /// <summary>
    /// All four alignments are in the table, so the Left fallback is reached only for values
    /// outside it.
    /// </summary>
    public static BarcodeAlign ToPtBarcodeAlign(BarcodeAlignId align) =>
        BarcodeAlignDictionary.ContainsKey(align) ? BarcodeAlignDictionary[align] : BarcodeAlign.Left;

    /// <summary>
    /// The reverse of the alignment table, again defaulting to Left for an unlisted value.
    /// </summary>
    public static BarcodeAlignId ToBarcodeAlign(BarcodeAlign align) =>
        BarcodeAlignDictionary.ContainsValue(align) ? BarcodeAlignDictionary.First(x => x.Value == align).Key : BarcodeAlignId.Left;
    /// <summary>
    /// The fallback reads the Small entry from the table instead of hard-coding 8, so editing that
    /// entry also changes the default.
    /// </summary>
    public static int ToPtWidth(BarcodeWidthId width) =>
        WidthDictionary.ContainsKey(width) ? WidthDictionary[width] : WidthDictionary[BarcodeWidthId.Small];
    /// <summary>
    /// Only exact table values match, with no rounding to the nearest width. For example, 12 gives
    /// Medium, while 10 gives Small rather than the closer Medium or Small by distance.
    /// </summary>
    public static BarcodeWidthId ToWidth(int width) =>
        WidthDictionary.ContainsValue(width) ? WidthDictionary.First(x => x.Value == width).Key : BarcodeWidthId.Small;
    /// <summary>
    /// The comparison is strict: 203 gives Small (8 in WidthDictionary), while 204 or 300 gives
    /// Minimum (6), so only resolutions above 203 unlock the narrowest width.
    /// </summary>
    public static BarcodeWidthId GetMinBarcodeWidth(int xResolution) => xResolution > 203 ? BarcodeWidthId.Minimum : BarcodeWidthId.Small;

    /// <summary>
    /// The fallback reads the Percent15 entry, so an unknown Id maps to QrEccLevelM.
    /// </summary>
    public static QrcodeEccLevel ToPtEccLevel(QRCodeEccLevelId level) =>
        QRCodeEccLevelDictionary.ContainsKey(level) ? QRCodeEccLevelDictionary[level] : QRCodeEccLevelDictionary[QRCodeEccLevelId.Percent15];

    /// <summary>
    /// An ECC level that is not in the table comes back as Percent15, which matches the forward
    /// default.
    /// </summary>
    public static QRCodeEccLevelId ToEccLevel(QrcodeEccLevel level) =>
        QRCodeEccLevelDictionary.ContainsValue(level) ? QRCodeEccLevelDictionary.First(x=>x.Value == level).Key : QRCodeEccLevelId.Percent15;
    /// <summary>
    /// An unknown size Id falls back to the M entry, which is Qrcodesize5.
    /// </summary>
    public static QrcodeCellSize ToPtQrCodeCellSize(BarcodeCellSizeId size) => 
        QrCodeCellSizeDictionary.ContainsKey(size) ? QrCodeCellSizeDictionary[size] : QrCodeCellSizeDictionary[BarcodeCellSizeId.M];
    /// <summary>
    /// One of three ToCellSize overloads that all return BarcodeCellSizeId. The compiler picks one
    /// by the argument's type (QR, DataMatrix or Aztec), and an unlisted value gives M.
    /// </summary>
    public static BarcodeCellSizeId ToCellSize(QrcodeCellSize size) =>
        QrCodeCellSizeDictionary.ContainsValue(size) ? QrCodeCellSizeDictionary.First(x=>x.Value == size).Key : BarcodeCellSizeId.M;
    /// <summary>
    /// DataMatrix forward lookup; an unknown Id gives the table's M entry.
    /// </summary>
    public static DatamatrixCellSize ToPtDataMatrixCellSize(BarcodeCellSizeId size) => 
        DataMatrixCellSizeDictionary.ContainsKey(size) ? DataMatrixCellSizeDictionary[size] : DataMatrixCellSizeDictionary[BarcodeCellSizeId.M];
    /// <summary>
    /// DataMatrix overload of ToCellSize; an unlisted value gives M.
    /// </summary>
    public static BarcodeCellSizeId ToCellSize(DatamatrixCellSize size) =>
        DataMatrixCellSizeDictionary.ContainsValue(size) ? DataMatrixCellSizeDictionary.First(x => x.Value == size).Key : BarcodeCellSizeId.M;
    /// <summary>
    /// Aztec forward lookup; an unknown Id gives the table's M entry.
    /// </summary>
    public static AzteccodeCellSize ToPtAztecCodeCellSize(BarcodeCellSizeId size) => 
        AztecCodeCellSizeDictionary.ContainsKey(size) ? AztecCodeCellSizeDictionary[size] : AztecCodeCellSizeDictionary[BarcodeCellSizeId.M];
    /// <summary>
    /// Aztec overload of ToCellSize; an unlisted value gives M.
    /// </summary>
    public static BarcodeCellSizeId ToCellSize(AzteccodeCellSize size) =>
        AztecCodeCellSizeDictionary.ContainsValue(size) ? AztecCodeCellSizeDictionary.First(x => x.Value == size).Key : BarcodeCellSizeId.M;
    /// <summary>
    /// An unknown macro Id falls back to the MacroNone entry, which is DatamatrixMacro.None.
    /// </summary>
    public static DatamatrixMacro ToPtMacro(DataMatrixMacroId macro) =>
        MacroDictionary.ContainsKey(macro) ? MacroDictionary[macro] : MacroDictionary[DataMatrixMacroId.MacroNone];
    /// <summary>
    /// An unlisted macro value comes back as MacroNone.
    /// </summary>
    public static DataMatrixMacroId ToMacro(DatamatrixMacro macro) =>
        MacroDictionary.ContainsValue(macro) ? MacroDictionary.First(x => x.Value == macro).Key : DataMatrixMacroId.MacroNone;

    /// <summary>
    /// Unlike the other forward lookups, the fallback here is a bitwise OR of two separators (comma
    /// and return) rather than a single table entry.
    /// </summary>
    public static QrcodeSeperator ToPtQrCodeSeparator(BarcodeRemoveCharacterId character) =>
        QrCodeSeparatorDictionary.ContainsKey(character)
            ? QrCodeSeparatorDictionary[character]
            : QrcodeSeperator.QrcodeCommaSeperator | QrcodeSeperator.QrcodeReturnSeperator;

    /// <summary>
    /// ContainsValue compares the whole value, and every table entry holds one separator. A
    /// combined value such as the forward fallback Comma|Return therefore matches nothing and
    /// returns Comma, so an unknown Id round-trips to Comma.
    /// </summary>
    public static BarcodeRemoveCharacterId ToRemoveCharacter(QrcodeSeperator separator) =>
        QrCodeSeparatorDictionary.ContainsValue(separator)
            ? QrCodeSeparatorDictionary.First(x => x.Value == separator).Key
            : BarcodeRemoveCharacterId.Comma;

    /// <summary>
    /// DataMatrix version of the separator lookup. Its fallback is likewise the combination
    /// Comma|ReturnCode, and Custom maps to Specified.
    /// </summary>
    public static DatamatrixSeperator ToPtDataMatrixSeparator(BarcodeRemoveCharacterId character) =>
        DataMatrixSeparatorDictionary.ContainsKey(character)
            ? DataMatrixSeparatorDictionary[character]
            : DatamatrixSeperator.Comma | DatamatrixSeperator.ReturnCode;

    /// <summary>
    /// As with the QR overload, only single-separator values match, and any combined or unlisted
    /// value returns Comma.
    /// </summary>
    public static BarcodeRemoveCharacterId ToRemoveCharacter(DatamatrixSeperator separator) =>
        DataMatrixSeparatorDictionary.ContainsValue(separator)
            ? DataMatrixSeparatorDictionary.First(x => x.Value == separator).Key
            : BarcodeRemoveCharacterId.Comma;

    /// <summary>
    /// Aztec version of the separator lookup, with the same Comma|ReturnCode fallback and Custom
    /// mapped to Specified.
    /// </summary>
    public static AzteccodeSeperator ToPtAztecCodeSeparator(BarcodeRemoveCharacterId character) =>
        AztecCodeSeparatorDictionary.ContainsKey(character)
            ? AztecCodeSeparatorDictionary[character]
            : AzteccodeSeperator.Comma | AzteccodeSeperator.ReturnCode;

    /// <summary>
    /// Only single-separator values match, and any combined or unlisted value returns Comma.
    /// </summary>
    public static BarcodeRemoveCharacterId ToRemoveCharacter(AzteccodeSeperator separator) =>
        AztecCodeSeparatorDictionary.ContainsValue(separator)
            ? AztecCodeSeparatorDictionary.First(x => x.Value == separator).Key
            : BarcodeRemoveCharacterId.Comma;

    /// <summary>
    /// An unknown Id returns 0, the same number the OsSetting entry holds, so the two are
    /// indistinguishable afterward.
    /// </summary>
    public static int ToPtMbcsPageNumber(MbcsPageNumberId id)=>
        MbcsPageNumberDictionary.ContainsKey(id) ? MbcsPageNumberDictionary[id] : 0;

    /// <summary>
    /// For example, 936 gives Cp936, while a number absent from the table, such as 1252, gives
    /// OsSetting.
    /// </summary>
    public static MbcsPageNumberId ToMbcsPageNumberId(int mbcs) =>
        MbcsPageNumberDictionary.ContainsValue(mbcs)
            ? MbcsPageNumberDictionary.First(x => x.Value == mbcs).Key
            : MbcsPageNumberId.OsSetting;


    /// <summary>
    /// Three entries; the Ratio2_1/Thick20 pair doubles as the default in both ratio conversions.
    /// </summary>
    private static readonly Dictionary<BarcodeRatioId, BarcodeRatio> BarRatioDictionary = new()
        {
            {BarcodeRatioId.Ratio2_1, BarcodeRatio.Thick20},
            {BarcodeRatioId.Ratio25_1, BarcodeRatio.Thick25},
            {BarcodeRatioId.Ratio3_1, BarcodeRatio.Thick30},
        };

    /// <summary>
    /// One-to-one table of all four alignments, used by both alignment conversions.
    /// </summary>
    private static readonly Dictionary<BarcodeAlignId, BarcodeAlign> BarcodeAlignDictionary = new()
    {
        { BarcodeAlignId.Left, BarcodeAlign.Left},
        { BarcodeAlignId.Center, BarcodeAlign.Center},
        { BarcodeAlignId.Right, BarcodeAlign.Right},
        { BarcodeAlignId.Justify, BarcodeAlign.Justify},
    };

    /// <summary>
    /// Widths rise with the Id, from 6 to 24. ToPtWidth and ToWidth depend on these values being
    /// distinct, and GetMinBarcodeWidth chooses between the first two entries.
    /// </summary>
    private static readonly Dictionary<BarcodeWidthId, int> WidthDictionary = new()
    {
        { BarcodeWidthId.Minimum, 6 },
        { BarcodeWidthId.Small, 8 },
        { BarcodeWidthId.Medium, 12 },
        { BarcodeWidthId.Large, 16 },
        { BarcodeWidthId.ExtraLarge, 24 },
    };
    /// <summary>
    /// Four ECC levels, with the Percent15/QrEccLevelM pair serving as the default in both
    /// directions.
    /// </summary>
    private static readonly Dictionary<QRCodeEccLevelId, QrcodeEccLevel> QRCodeEccLevelDictionary = new()
    {
        { QRCodeEccLevelId.Percent7, QrcodeEccLevel.QrEccLevelL },
        { QRCodeEccLevelId.Percent15, QrcodeEccLevel.QrEccLevelM },
        { QRCodeEccLevelId.Percent25, QrcodeEccLevel.QrEccLevelQ },
        { QRCodeEccLevelId.Percent30, QrcodeEccLevel.QrEccLevelH },
    };
    /// <summary>
    /// XS through XL map to Qrcodesize3 through Qrcodesize7 in order, so M is Qrcodesize5.
    /// </summary>
    private static readonly Dictionary<BarcodeCellSizeId, QrcodeCellSize> QrCodeCellSizeDictionary = new()
    {
        { BarcodeCellSizeId.XS, QrcodeCellSize.Qrcodesize3 },
        { BarcodeCellSizeId.S, QrcodeCellSize.Qrcodesize4 },
        { BarcodeCellSizeId.M, QrcodeCellSize.Qrcodesize5 },
        { BarcodeCellSizeId.L, QrcodeCellSize.Qrcodesize6 },
        { BarcodeCellSizeId.XL, QrcodeCellSize.Qrcodesize7 },
    };

    /// <summary>
    /// Maps each shared size Id to the DataMatrix enum member of the same name.
    /// </summary>
    private static readonly Dictionary<BarcodeCellSizeId, DatamatrixCellSize> DataMatrixCellSizeDictionary = new()
    {
        { BarcodeCellSizeId.XS, DatamatrixCellSize.XS },
        { BarcodeCellSizeId.S, DatamatrixCellSize.S },
        { BarcodeCellSizeId.M, DatamatrixCellSize.M },
        { BarcodeCellSizeId.L, DatamatrixCellSize.L },
        { BarcodeCellSizeId.XL, DatamatrixCellSize.XL },
    };

    /// <summary>
    /// Maps each shared size Id to the Aztec enum member of the same name.
    /// </summary>
    private static readonly Dictionary<BarcodeCellSizeId, AzteccodeCellSize> AztecCodeCellSizeDictionary = new()
    {
        { BarcodeCellSizeId.XS, AzteccodeCellSize.XS },
        { BarcodeCellSizeId.S, AzteccodeCellSize.S },
        { BarcodeCellSizeId.M, AzteccodeCellSize.M },
        { BarcodeCellSizeId.L, AzteccodeCellSize.L },
        { BarcodeCellSizeId.XL, AzteccodeCellSize.XL },
    };

    /// <summary>
    /// Three entries; MacroNone/None is the default in both macro conversions.
    /// </summary>
    private static readonly Dictionary<DataMatrixMacroId, DatamatrixMacro> MacroDictionary = new()
    {
        { DataMatrixMacroId.MacroNone, DatamatrixMacro.None },
        { DataMatrixMacroId.Macro05, DatamatrixMacro.No05 },
        { DataMatrixMacroId.Macro06, DatamatrixMacro.No06 },
    };

    /// <summary>
    /// Each of the six entries holds exactly one separator. The reverse lookup can only match such
    /// single values, so a combined value must never be added as an entry unless it is distinct
    /// from all others.
    /// </summary>
    private static readonly Dictionary<BarcodeRemoveCharacterId, QrcodeSeperator> QrCodeSeparatorDictionary = new()
    {
        { BarcodeRemoveCharacterId.Comma, QrcodeSeperator.QrcodeCommaSeperator },
        { BarcodeRemoveCharacterId.Period, QrcodeSeperator.QrcodePeriodSeperator },
        { BarcodeRemoveCharacterId.Space, QrcodeSeperator.QrcodeSpaceSeperator },
        { BarcodeRemoveCharacterId.Hyphen, QrcodeSeperator.QrcodeHyphenSeperator },
        { BarcodeRemoveCharacterId.Return, QrcodeSeperator.QrcodeReturnSeperator },
        { BarcodeRemoveCharacterId.Custom, QrcodeSeperator.QrcodeCustomSeperator },
    };

    /// <summary>
    /// Same six Ids as the QR table; Return maps to ReturnCode and Custom maps to Specified.
    /// </summary>
    private static readonly Dictionary<BarcodeRemoveCharacterId, DatamatrixSeperator> DataMatrixSeparatorDictionary =
        new()
        {
            { BarcodeRemoveCharacterId.Comma, DatamatrixSeperator.Comma },
            { BarcodeRemoveCharacterId.Period, DatamatrixSeperator.Period },
            { BarcodeRemoveCharacterId.Space, DatamatrixSeperator.Space },
            { BarcodeRemoveCharacterId.Hyphen, DatamatrixSeperator.Hyphen },
            { BarcodeRemoveCharacterId.Return, DatamatrixSeperator.ReturnCode },
            { BarcodeRemoveCharacterId.Custom, DatamatrixSeperator.Specified },
        };

    /// <summary>
    /// Same six Ids as the QR table; Return maps to ReturnCode and Custom maps to Specified.
    /// </summary>
    private static readonly Dictionary<BarcodeRemoveCharacterId, AzteccodeSeperator> AztecCodeSeparatorDictionary =
        new()
        {
            { BarcodeRemoveCharacterId.Comma, AzteccodeSeperator.Comma },
            { BarcodeRemoveCharacterId.Period, AzteccodeSeperator.Period },
            { BarcodeRemoveCharacterId.Space, AzteccodeSeperator.Space },
            { BarcodeRemoveCharacterId.Hyphen, AzteccodeSeperator.Hyphen },
            { BarcodeRemoveCharacterId.Return, AzteccodeSeperator.ReturnCode },
            { BarcodeRemoveCharacterId.Custom, AzteccodeSeperator.Specified },
        };
    /// <summary>
    /// Each value equals the number in its Id's name, and OsSetting is 0, which is also the forward
    /// fallback.
    /// </summary>
    private static readonly Dictionary<MbcsPageNumberId, int> MbcsPageNumberDictionary = new()
    {
        { MbcsPageNumberId.OsSetting, 0 },
        { MbcsPageNumberId.Cp932, 932 },
        { MbcsPageNumberId.Cp936, 936 },
        { MbcsPageNumberId.Cp949, 949 },
        { MbcsPageNumberId.Cp950, 950 },
        { MbcsPageNumberId.Cp874, 874 },
        { MbcsPageNumberId.Cp65001, 65001 }
    };
    /// <summary>
    /// The index restarts at 0 in each barcode family, so the same integer means different models.
    /// For example, QRCode_Micro and Pdf417_Micro both give 2, and the caller must already know the
    /// family. The GS1 composite models run as one block from 0 to 24, and Unknown or any unlisted
    /// Id gives 0.
    /// </summary>
    public static int ToPtBarcodeModel(AllBarcodesModelId model) =>
        model switch
        {
            AllBarcodesModelId.DataBar_Omnidirectional => 0,
            AllBarcodesModelId.DataBar_Truncated => 1,
            AllBarcodesModelId.DataBar_Stacked => 2,
            AllBarcodesModelId.DataBar_StackedOmnidirectional => 3,
            AllBarcodesModelId.DataBar_Limited => 4,
            AllBarcodesModelId.DataBar_Expanded => 5,
            AllBarcodesModelId.DataBar_ExpandedStacked => 6,
            AllBarcodesModelId.QRCode_Model1 => 0,
            AllBarcodesModelId.QRCode_Model2 => 1,
            AllBarcodesModelId.QRCode_Micro => 2,
            AllBarcodesModelId.QRCode_GS1 => 3,
            AllBarcodesModelId.DataMatrix_ECC200Square => 0,
            AllBarcodesModelId.DataMatrix_ECC200Rectangular => 1,
            AllBarcodesModelId.Pdf417_Standard => 0,
            AllBarcodesModelId.Pdf417_Truncate => 1,
            AllBarcodesModelId.Pdf417_Micro => 2,
            AllBarcodesModelId.Maxicode_Mode2 => 0,
            AllBarcodesModelId.Maxicode_Mode3 => 1,
            AllBarcodesModelId.Maxicode_Mode4 => 2,
            AllBarcodesModelId.Maxicode_Mode5 => 3,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA => 0,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB => 1,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA => 2,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB => 3,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA => 4,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB => 5,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA => 6,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB => 7,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA => 8,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB => 9,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA => 10,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB => 11,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA => 12,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB => 13,
            AllBarcodesModelId.Gs1Composite_EAN13CCA => 14,
            AllBarcodesModelId.Gs1Composite_EAN13CCB => 15,
            AllBarcodesModelId.Gs1Composite_EAN8CCA => 16,
            AllBarcodesModelId.Gs1Composite_EAN8CCB => 17,
            AllBarcodesModelId.Gs1Composite_UPCACCA => 18,
            AllBarcodesModelId.Gs1Composite_UPCACCB => 19,
            AllBarcodesModelId.Gs1Composite_UPCECCA => 20,
            AllBarcodesModelId.Gs1Composite_UPCECCB => 21,
            AllBarcodesModelId.Gs1Composite_GS1128CCA => 22,
            AllBarcodesModelId.Gs1Composite_GS1128CCB => 23,
            AllBarcodesModelId.Gs1Composite_GS1128CCC => 24,
            AllBarcodesModelId.Azteccode_FullRange => 0,
            AllBarcodesModelId.Azteccode_Compact => 1,
            AllBarcodesModelId.Azteccode_Auto => 2,
            AllBarcodesModelId.Unknown => 0,
            _ => 0
        };

    /// <summary>
    /// The reverse direction from the library's DataBar enum; any unlisted value becomes
    /// DataBar_Omnidirectional.
    /// </summary>
    public static AllBarcodesModelId ToDatabarModel(DatabarModel model) =>
        model switch
        {
            DatabarModel.Omnidirectional_RSS14Standard => AllBarcodesModelId.DataBar_Omnidirectional,
            DatabarModel.Truncated_RSS14Truncated => AllBarcodesModelId.DataBar_Truncated,
            DatabarModel.Stacked_RSS14Stacked => AllBarcodesModelId.DataBar_Stacked,
            DatabarModel.StackedOmnidirectional_RSS14StackedOmini => AllBarcodesModelId.DataBar_StackedOmnidirectional,
            DatabarModel.Limited_RSSLimited => AllBarcodesModelId.DataBar_Limited,
            DatabarModel.Expanded_RSSExpanded => AllBarcodesModelId.DataBar_Expanded,
            DatabarModel.ExpandedStacked_RSSExpandedStacked => AllBarcodesModelId.DataBar_ExpandedStacked,
            _ => AllBarcodesModelId.DataBar_Omnidirectional
        };

    /// <summary>
    /// The fallback is QRCode_Model2, not the first case.
    /// </summary>
    public static AllBarcodesModelId ToQrCodeModel(QrcodeModel model) =>
        model switch
        {
            QrcodeModel.QrModel1 => AllBarcodesModelId.QRCode_Model1,
            QrcodeModel.QrModel2 => AllBarcodesModelId.QRCode_Model2,
            QrcodeModel.QrMicro => AllBarcodesModelId.QRCode_Micro,
            QrcodeModel.Qr2gs1 => AllBarcodesModelId.QRCode_GS1,
            _ => AllBarcodesModelId.QRCode_Model2
        };

    /// <summary>
    /// Any unlisted value becomes DataMatrix_ECC200Square.
    /// </summary>
    public static AllBarcodesModelId ToDataMatrixModel(DatamatrixModel model) =>
        model switch
        {
            DatamatrixModel.ECC200_Square => AllBarcodesModelId.DataMatrix_ECC200Square,
            DatamatrixModel.ECC200_Rectangular => AllBarcodesModelId.DataMatrix_ECC200Rectangular,
            _ => AllBarcodesModelId.DataMatrix_ECC200Square
        };

    /// <summary>
    /// Any unlisted value becomes Pdf417_Standard.
    /// </summary>
    public static AllBarcodesModelId ToPdf417Model(Pdf417Model model) =>
        model switch
        {
            Pdf417Model.Pdf417Standard => AllBarcodesModelId.Pdf417_Standard,
            Pdf417Model.Pdf417Truncate => AllBarcodesModelId.Pdf417_Truncate,
            Pdf417Model.MicroPdf417 => AllBarcodesModelId.Pdf417_Micro,
            _ => AllBarcodesModelId.Pdf417_Standard
        };


    /// <summary>
    /// The fallback is Maxicode_Mode4, which is the third case rather than the first.
    /// </summary>
    public static AllBarcodesModelId ToMaxicodeModel(MaxicodeModel model) =>
        model switch
        {
            MaxicodeModel.MaxiModel2 => AllBarcodesModelId.Maxicode_Mode2,
            MaxicodeModel.MaxiModel3 => AllBarcodesModelId.Maxicode_Mode3,
            MaxicodeModel.MaxiModel4 => AllBarcodesModelId.Maxicode_Mode4,
            MaxicodeModel.MaxiModel5 => AllBarcodesModelId.Maxicode_Mode5,
            _ => AllBarcodesModelId.Maxicode_Mode4
        };

    /// <summary>
    /// Any unlisted value becomes Azteccode_FullRange.
    /// </summary>
    public static AllBarcodesModelId ToAzteccodeModel(AzteccodeModel model) =>
        model switch
        {
            AzteccodeModel.FullRange => AllBarcodesModelId.Azteccode_FullRange,
            AzteccodeModel.Compact => AllBarcodesModelId.Azteccode_Compact,
            AzteccodeModel.Auto => AllBarcodesModelId.Azteccode_Auto,
            _ => AllBarcodesModelId.Azteccode_FullRange
        };

    /// <summary>
    /// Each of the 25 library composite models maps to the AllBarcodesModelId of the same name, and
    /// any other value becomes the DataBar Omni CC-A composite.
    /// </summary>
    public static AllBarcodesModelId ToGS1CompositeModel(Gs1CompositeModel model) =>
        model switch
        {
            Gs1CompositeModel.GS1DatabarOmniCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA,
            Gs1CompositeModel.GS1DatabarOmniCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB,
            Gs1CompositeModel.GS1DatabarTruncatedCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA,
            Gs1CompositeModel.GS1DatabarTruncatedCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB,
            Gs1CompositeModel.GS1DatabarStackedCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA,
            Gs1CompositeModel.GS1DatabarStackedCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB,
            Gs1CompositeModel.GS1DatabarStackedOmniCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA,
            Gs1CompositeModel.GS1DatabarStackedOmniCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB,
            Gs1CompositeModel.GS1DatabarLimitedCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA,
            Gs1CompositeModel.GS1DatabarLimitedCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB,
            Gs1CompositeModel.GS1DatabarExpandedCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA,
            Gs1CompositeModel.GS1DatabarExpandedCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB,
            Gs1CompositeModel.GS1DatabarExpandedStackedCCA => AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA,
            Gs1CompositeModel.GS1DatabarExpandedStackedCCB => AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB,
            Gs1CompositeModel.EAN13CCA => AllBarcodesModelId.Gs1Composite_EAN13CCA,
            Gs1CompositeModel.EAN13CCB => AllBarcodesModelId.Gs1Composite_EAN13CCB,
            Gs1CompositeModel.EAN8CCA => AllBarcodesModelId.Gs1Composite_EAN8CCA,
            Gs1CompositeModel.EAN8CCB => AllBarcodesModelId.Gs1Composite_EAN8CCB,
            Gs1CompositeModel.UPCACCA => AllBarcodesModelId.Gs1Composite_UPCACCA,
            Gs1CompositeModel.UPCACCB => AllBarcodesModelId.Gs1Composite_UPCACCB,
            Gs1CompositeModel.UPCECCA => AllBarcodesModelId.Gs1Composite_UPCECCA,
            Gs1CompositeModel.UPCECCB => AllBarcodesModelId.Gs1Composite_UPCECCB,
            Gs1CompositeModel.GS1128CCA => AllBarcodesModelId.Gs1Composite_GS1128CCA,
            Gs1CompositeModel.GS1128CCB => AllBarcodesModelId.Gs1Composite_GS1128CCB,
            Gs1CompositeModel.GS1128CCC => AllBarcodesModelId.Gs1Composite_GS1128CCC,
            _ => AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA
        };

    /// <summary>
    /// Manual is 0 and A through D are 1 through 4; any other Id gives 0.
    /// </summary>
    public static int ToPtCodaBarStartStopCode(CodaBarStartStopCodeId codeId) =>
        codeId switch
        {
            CodaBarStartStopCodeId.Manual => 0,
            CodaBarStartStopCodeId.A => 1,
            CodaBarStartStopCodeId.B => 2,
            CodaBarStartStopCodeId.C => 3,
            CodaBarStartStopCodeId.D => 4,
            _ => 0
        };

    /// <summary>
    /// Accepts 5 through 8 as further codes for A through D. Reading 6 gives B, and writing B back
    /// through ToPtCodaBarStartStopCode gives 2, so a stored 5 to 8 is normalized to 1 to 4. Zero,
    /// negatives and anything above 8 give Manual.
    /// </summary>
    public static CodaBarStartStopCodeId ToCodaBarStartStopCode(int code) =>
        code switch
        {
            0 => CodaBarStartStopCodeId.Manual,
            1 or 5 => CodaBarStartStopCodeId.A,
            2 or 6 => CodaBarStartStopCodeId.B,
            3 or 7 => CodaBarStartStopCodeId.C,
            4 or 8 => CodaBarStartStopCodeId.D,
            _ => CodaBarStartStopCodeId.Manual
        };


    /// <summary>
    /// True for the seven plain DataBar models and for the fourteen composites built on DataBar.
    /// The EAN, UPC and GS1-128 composites and all non-DataBar models give false.
    /// </summary>
    public static bool IsGS1DataBar(AllBarcodesModelId model) =>
        model switch
        {
            AllBarcodesModelId.DataBar_Omnidirectional => true,
            AllBarcodesModelId.DataBar_Truncated => true,
            AllBarcodesModelId.DataBar_Stacked => true,
            AllBarcodesModelId.DataBar_StackedOmnidirectional => true,
            AllBarcodesModelId.DataBar_Limited => true,
            AllBarcodesModelId.DataBar_Expanded => true,
            AllBarcodesModelId.DataBar_ExpandedStacked => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB => true,
            _ => false
        };

    /// <summary>
    /// True only for the plain Expanded Stacked model and its CC-A and CC-B composites.
    /// </summary>
    public static bool IsGS1DataBarExpandedStacked(AllBarcodesModelId model) =>
      model switch
      {
          AllBarcodesModelId.DataBar_ExpandedStacked => true,
          AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA => true,
          AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB => true,
          _ => false
      };
    /// <summary>
    /// Gives the linear protocol that underlies a composite model. The discard returns DATABAR,
    /// which covers the plain DataBar models but also any unrelated Id; QRCode_Model2, for example,
    /// also yields DATABAR.
    /// </summary>
    public static BarcodeProtocol Get1DBarcodeProtocol(AllBarcodesModelId model) =>
        model switch
        {
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB => BarcodeProtocol.DATABAR,
            AllBarcodesModelId.Gs1Composite_EAN13CCA => BarcodeProtocol.EAN13,
            AllBarcodesModelId.Gs1Composite_EAN13CCB => BarcodeProtocol.EAN13,
            AllBarcodesModelId.Gs1Composite_EAN8CCA => BarcodeProtocol.EAN8,
            AllBarcodesModelId.Gs1Composite_EAN8CCB => BarcodeProtocol.EAN8,
            AllBarcodesModelId.Gs1Composite_UPCACCA => BarcodeProtocol.UPCA,
            AllBarcodesModelId.Gs1Composite_UPCACCB => BarcodeProtocol.UPCA,
            AllBarcodesModelId.Gs1Composite_UPCECCA => BarcodeProtocol.UPCE,
            AllBarcodesModelId.Gs1Composite_UPCECCB => BarcodeProtocol.UPCE,
            AllBarcodesModelId.Gs1Composite_GS1128CCA => BarcodeProtocol.EAN128,
            AllBarcodesModelId.Gs1Composite_GS1128CCB => BarcodeProtocol.EAN128,
            AllBarcodesModelId.Gs1Composite_GS1128CCC => BarcodeProtocol.EAN128,
            _ => BarcodeProtocol.DATABAR
        };
    /// <summary>
    /// The CC-A and CC-B variants of each DataBar composite collapse to one DatabarModel. Plain
    /// DataBar Ids are not listed, so DataBar_Limited, for example, gives
    /// Omnidirectional_RSS14Standard. EAN, UPC and GS1-128 composites also get Omnidirectional, so
    /// the result only tells the DataBar composites apart when Get1DBarcodeProtocol returns
    /// DATABAR.
    /// </summary>
    public static DatabarModel Get1DBarcodeModel(AllBarcodesModelId model) =>
        model switch
        {
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA => DatabarModel.Omnidirectional_RSS14Standard,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB => DatabarModel.Omnidirectional_RSS14Standard,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA => DatabarModel.Truncated_RSS14Truncated,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB => DatabarModel.Truncated_RSS14Truncated,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA => DatabarModel.Stacked_RSS14Stacked,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB => DatabarModel.Stacked_RSS14Stacked,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA => DatabarModel.StackedOmnidirectional_RSS14StackedOmini,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB => DatabarModel.StackedOmnidirectional_RSS14StackedOmini,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA => DatabarModel.Limited_RSSLimited,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB => DatabarModel.Limited_RSSLimited,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA => DatabarModel.Expanded_RSSExpanded,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB => DatabarModel.Expanded_RSSExpanded,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA => DatabarModel.ExpandedStacked_RSSExpandedStacked,
            AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB => DatabarModel.ExpandedStacked_RSSExpandedStacked,
            _ => DatabarModel.Omnidirectional_RSS14Standard

        };

    /// <summary>
    /// True for the Omnidirectional, Truncated, Stacked, Stacked Omnidirectional and Limited
    /// DataBar models and their composites, plus the EAN-13, EAN-8, UPC-A and UPC-E composites.
    /// Expanded and Expanded Stacked (plain or composite), the GS1-128 composites and every other
    /// model give false.
    /// </summary>
    public static bool OnlyNumberSupportedModel(AllBarcodesModelId model) =>
        model switch
        {
            AllBarcodesModelId.DataBar_Omnidirectional => true,
            AllBarcodesModelId.DataBar_Truncated => true,
            AllBarcodesModelId.DataBar_Stacked => true,
            AllBarcodesModelId.DataBar_StackedOmnidirectional => true,
            AllBarcodesModelId.DataBar_Limited => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA => true,
            AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB => true,
            AllBarcodesModelId.Gs1Composite_EAN13CCA => true,
            AllBarcodesModelId.Gs1Composite_EAN13CCB => true,
            AllBarcodesModelId.Gs1Composite_EAN8CCA => true,
            AllBarcodesModelId.Gs1Composite_EAN8CCB => true,
            AllBarcodesModelId.Gs1Composite_UPCACCA => true,
            AllBarcodesModelId.Gs1Composite_UPCACCB => true,
            AllBarcodesModelId.Gs1Composite_UPCECCA => true,
            AllBarcodesModelId.Gs1Composite_UPCECCB => true,
            _ => false
        };
}
