/*
 * Enums for barcode, media, color, database, date-time, rounding and transfer options used across
 * the model. Most take implicit values from 0 in declaration order, but several carry explicit
 * numbers that are out of declaration order, have gaps, lack a zero, or repeat across enums. Their
 * integer values, not their positions, therefore matter wherever they are stored or compared.
 * InvalidTransferSetting is the only bit-flag set.
 */
using System;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Implicit values grouped by symbology prefix, 0 to 47, with Unknown last at 48.
/// </summary>
public enum AllBarcodesModelId
{
    DataBar_Omnidirectional,
    DataBar_Truncated,
    DataBar_Stacked,
    DataBar_StackedOmnidirectional,
    DataBar_Limited,
    DataBar_Expanded,
    DataBar_ExpandedStacked,
    QRCode_Model1,
    QRCode_Model2,
    QRCode_Micro,
    QRCode_GS1,
    DataMatrix_ECC200Square,
    DataMatrix_ECC200Rectangular,
    Pdf417_Standard,
    Pdf417_Truncate,
    Pdf417_Micro,
    Maxicode_Mode2,
    Maxicode_Mode3,
    Maxicode_Mode4,
    Maxicode_Mode5,
    Gs1Composite_GS1DatabarOmniCCA,
    Gs1Composite_GS1DatabarOmniCCB,
    Gs1Composite_GS1DatabarTruncatedCCA,
    Gs1Composite_GS1DatabarTruncatedCCB,
    Gs1Composite_GS1DatabarStackedCCA,
    Gs1Composite_GS1DatabarStackedCCB,
    Gs1Composite_GS1DatabarStackedOmniCCA,
    Gs1Composite_GS1DatabarStackedOmniCCB,
    Gs1Composite_GS1DatabarLimitedCCA,
    Gs1Composite_GS1DatabarLimitedCCB,
    Gs1Composite_GS1DatabarExpandedCCA,
    Gs1Composite_GS1DatabarExpandedCCB,
    Gs1Composite_GS1DatabarExpandedStackedCCA,
    Gs1Composite_GS1DatabarExpandedStackedCCB,
    Gs1Composite_EAN13CCA,
    Gs1Composite_EAN13CCB,
    Gs1Composite_EAN8CCA,
    Gs1Composite_EAN8CCB,
    Gs1Composite_UPCACCA,
    Gs1Composite_UPCACCB,
    Gs1Composite_UPCECCA,
    Gs1Composite_UPCECCB,
    Gs1Composite_GS1128CCA,
    Gs1Composite_GS1128CCB,
    Gs1Composite_GS1128CCC,
    Azteccode_FullRange,
    Azteccode_Compact,
    Azteccode_Auto,
    Unknown,
}

public enum BarcodeAlignId
{
    Left,
    Center,
    Right,
    Justify,
}

public enum BarcodeCellSizeId
{
    XS,
    S,
    M,
    L,
    XL,
}

/// <summary>
/// NUL through US take 0 to 31, the ASCII control codes, so only those cast straight to a character
/// code; DEL is 32 here, and FNC1 to FNC4 follow at 33 to 36.
/// </summary>
public enum BarcodeControlCode
{
    NUL,
    SOH,
    STX,
    ETX,
    EOT,
    ENQ,
    ACK,
    BEL,
    BS,
    HT,
    LF,
    VT,
    FF,
    CR,
    SO,
    SI,
    DLE,
    DC1,
    DC2,
    DC3,
    DC4,
    NAK,
    SYN,
    ETB,
    CAN,
    EM,
    SUB,
    ESC,
    FS,
    GS,
    RS,
    US,
    DEL,
    FNC1,
    FNC2,
    FNC3,
    FNC4,
}

public enum BarcodeRatioId
{
    Ratio2_1,
    Ratio25_1,
    Ratio3_1,
}

public enum BarcodeRemoveCharacterId
{
    Comma,
    Period,
    Space,
    Hyphen,
    Return,
    Custom,
}

public enum BarcodeWidthId
{
    Minimum,
    Small,
    Medium,
    Large,
    ExtraLarge,
}

public enum CalculationMethod
{
    TaxIncluded,
    TaxExcluded,
}

/// <summary>
/// Values are explicit and not in declaration order. Barcode is 0 and Text is 13, so
/// default(CellContentType) is Barcode. These numbers differ from PtObjectType's for the same
/// names.
/// </summary>
public enum CellContentType
{
    Text = 13,
    ClipArt = 6,
    Image = 5,
    Barcode = 0,
    DateTime = 12,
}

public enum CodaBarStartStopCodeId
{
    Manual,
    A,
    B,
    C,
    D,
}

/// <summary>
/// CollateAndReverse is 3, which equals Collate (1) combined with Reverse (2), though the enum
/// carries no Flags attribute.
/// </summary>
public enum CollateReverseSetting
{
    None,
    Collate,
    Reverse,
    CollateAndReverse,
}

/// <summary>
/// Unsupported, Unknown and Other are three separate members, at 3, 4 and 5.
/// </summary>
public enum CommunicationType
{
    USB,
    Port9100,
    Phoenix,
    Unsupported,
    Unknown,
    Other,
}

/// <summary>
/// UNKNOWN_ERROR is 4 though declared after 5, and values 100 to 102 form a separate group; only
/// NOT_ERROR is 0.
/// </summary>
public enum ConvertResultType
{
    NOT_ERROR = 0,
    TEXT_TOO_HIGH_ERROR = 1,
    BARCODE_TOO_MANY_ERROR = 2,
    BARCODE_INVALID_DIGITS_ERROR = 3,
    FILENAME_WCHAR_TO_CHAR_CONVERSION_FAILED = 5,
    UNKNOWN_ERROR = 4,
    FILE_NOT_EXIST_ERROR = 100,
    KEY_NOT_SET_ERROR = 101,
    INVALID_SETTING_ERROR = 102,
}

public enum CustomBarcodeInputMethodId
{
    UnSelected,
    InputNumber,
    ReferredObject,
    DatabaseField,
    PrinterInput,
}

/// <summary>
/// Unknown is 0, so an unset pattern reads as Unknown; the others run 1 to 11 in order.
/// </summary>
public enum CutOptionPattern
{
    Unknown,
    PT_A,
    PT_B,
    PT_C,
    PT_D,
    PT_E,
    PT_F,
    PT_G,
    PT_H,
    TD_A,
    QL_A,
    QL_B,
}

public enum DataMatrixMacroId
{
    MacroNone,
    Macro05,
    Macro06,
}

public enum DatabaseFileType
{
    Excel,
    CsvTxt,
    Other,
    Database,
}

/// <summary>
/// NoError is 0, the default value.
/// </summary>
public enum DatabaseReadResult
{
    NoError,
    OtherError,
}

public enum DateTimeAdditionPeriodSource
{
    Normal,
    DatabaseField,
}

public enum DateTimeAdditionSubtraction
{
    Addition,
    Subtraction,
}

public enum DateTimeType
{
    Date,
    Time,
}

public enum DateTimeUnitType
{
    Minute,
    Hour,
    Day,
    Week,
    Month,
    Year,
}

public enum DelimiterType
{
    Comma,
    Semicolon,
    Tab,
    Space,
}

public enum FilterColumnType
{
    Text,
    Numeric,
}

public enum FrameCategoryId
{
    Basic,
    Thin,
    Thick,
    Special,
    Special2,
    Special3,
    Special4,
    Special5,
    Special6,
}

/// <summary>
/// Explicit values with gaps and no 0 member, so default(InkColor) has no name. Several values
/// coincide with PaperColor's for the same names: White 1, Others 2, Red 4, Blue 5, Black 8,
/// FabricBlue 98 and Incompatible 255.
/// </summary>
public enum InkColor
{
    White = 1,
    Others = 2,
    Red = 4,
    Blue = 5,
    Black = 8,
    Gold = 10,
    FabricBlue = 98,
    CleaningBlack = 240,
    StencilBlack = 241,
    Incompatible = 255,
}

/// <summary>
/// Powers of two, so settings combine: JOINTFIELD | DATETIMEDBFIELD is 5, and NONE (0) is the empty
/// set; test members with HasFlag or a mask, not ==.
/// </summary>
[Flags]
public enum InvalidTransferSetting
{
    NONE = 0,
    JOINTFIELD = 1,
    DATETIMEVALUE = 2,
    DATETIMEDBFIELD = 4,
    DATETIMEHALFWIDTH = 8,
}

/// <summary>
/// Implicit values from BlackOnClear at 0 to BlackOnLimeGreen at 55.
/// </summary>
public enum LabelColorCombinationType
{
    BlackOnClear,
    BlackOnMatteClear,
    RedOnClear,
    RedOnMatteClear,
    BlueOnClear,
    WhiteOnClear,
    BlackOnWhite,
    RedOnWhite,
    BlueOnWhite,
    GoldOnBlack,
    WhiteOnBlack,
    BlackOnRed,
    WhiteOnRed,
    BlackOnBlue,
    WhiteOnBlue,
    BlackOnYellow,
    BlackOnGreen,
    WhiteOnGreen,
    BlackOnFluOrange,
    BlackOnFluYellow,
    BlueOnMatteClear,
    GoldOnMatteClear,
    WhiteOnMatteClear,
    BlackOnMatteSilver,
    WhiteOnSatinGold,
    BlackOnSatinGold,
    GoldOnSatinSilver,
    WhiteOnLimeGreen,
    WhiteOnLightGray,
    WhiteOnBerryPink,
    FabricBlueOnWhite,
    FabricBlueOnYellow,
    FabricBlueOnPink,
    FabricBlueOnBlue,
    FlexibleBlackOnWhite,
    FlexibleBlackOnYellow,
    RibbonGoldOnRed,
    RibbonGoldOnDarkBlue,
    RibbonGoldOnWhite,
    RibbonGoldOnLightPink,
    RibbonBlackOnWhite,
    RibbonGoldOnLightBlue,
    RibbonGoldOnBlack,
    RibbonGoldOnMintGreen,
    RibbonBlackOnSilver,
    BlackOnPastelPink,
    BlackOnPastelPurple,
    BlackOnPremiumGold,
    WhiteOnPremiumSilver,
    StencilBlackOnStencilWhite,
    BlackOnTubeWhite,
    BlackOnTubeOthers,
    BlackOnOthers,
    BlackAndRedOnWhite,
    BlackOnOrange,
    BlackOnLimeGreen,
}

public enum LoadFileType
{
    New,
    NewFromCurrentLabel,
    Template,
    SavedLabel,
    PrintLog,
    Other,
}

public enum MbcsPageNumberId
{
    OsSetting,
    Cp932,
    Cp936,
    Cp949,
    Cp950,
    Cp874,
    Cp65001,
}

public enum MediaColorType
{
    MediaInk,
    MediaPaper,
}

public enum MediaInfoType
{
    Unknown,
    NewMedia,
    ExistMedia,
    Cancel,
}

/// <summary>
/// Unknown is 0, and Full to Empty take 1 to 5 in declaration order.
/// </summary>
public enum MediaStatusType
{
    Unknown,
    Full,
    Half,
    Low,
    NearEmpty,
    Empty,
}

/// <summary>
/// Explicit IDs with gaps and not in declaration order; for example, PT_HS_5_2mm is 420 while the
/// next member is 415. No member is 0 and _Unknown is 9999. The same numbers recur in the other
/// MediaTypeFor enums, with 257 being PT_6mm here and QL_12mm in MediaTypeForQL, so a raw value
/// identifies media only together with its series.
/// </summary>
public enum MediaTypeForPT
{
    PT_6mm = 257,
    PT_9mm = 258,
    PT_12mm = 259,
    PT_18mm = 260,
    PT_24mm = 261,
    PT_36mm = 262,
    PT_3_5mm = 263,
    PT_12mm_x2 = 279,
    PT_18mm_x2 = 280,
    PT_24mm_x2 = 281,
    PT_36mm_x2 = 282,
    PT_12mm_x3 = 285,
    PT_18mm_x3 = 286,
    PT_24mm_x3 = 287,
    PT_36mm_x3 = 288,
    PT_12mm_x4 = 291,
    PT_18mm_x4 = 292,
    PT_24mm_x4 = 293,
    PT_36mm_x4 = 294,
    PT_HS_5_2mm = 420,
    PT_HS_5_8mm = 415,
    PT_HS_8_8mm = 416,
    PT_HS_9_0mm = 421,
    PT_HS_11_2mm = 422,
    PT_HS_11_7mm = 417,
    PT_HS_17_7mm = 418,
    PT_HS_21_0mm = 423,
    PT_HS_23_6mm = 419,
    PT_HS_31_0mm = 424,
    PT_FL_21mmx45mm = 447,
    PT_SL_24mm = 457,
    PT_SL_36mm = 458,
    _Unknown = 9999,
}

/// <summary>
/// Many values match MediaTypeForQL2, such as 269 for the 17mmx54mm members, but not all. 365 is
/// QL_102mmx51mm here and QL2_101mmx50mm there, and values such as 260 and 273 exist only here.
/// </summary>
public enum MediaTypeForQL
{
    QL_17mmx54mm = 269,
    QL_17mmx87mm = 270,
    QL_23mmX23mm = 370,
    QL_29mmx42mm = 358,
    QL_29mmx90mm = 271,
    QL_38mmx90mm = 272,
    QL_39mmx48mm = 367,
    QL_52mmX29mm = 374,
    QL_54mmX29mm = 382,
    QL_60mmX86mm = 383,
    QL_62mmx29mm = 274,
    QL_62mmx60mm = 388,
    QL_62mmx75mm = 389,
    QL_62mmx100mm = 275,
    QL_102mmx51mm = 365,
    QL_102mmx152mm = 366,
    QL_103mmX164mm = 385,
    QL_12mmDia = 362,
    QL_24mmDia = 363,
    QL_58mmDia = 273,
    QL_12mm = 257,
    QL_29mm = 258,
    QL_38mm = 264,
    QL_50mm = 262,
    QL_54mm = 261,
    QL_62mm = 259,
    QL_102mm = 260,
    QL_103mm = 265,
    QL_12mmx2 = 277,
    QL_29mmx2 = 278,
    QL_38mmx2 = 296,
    QL_50mmx2 = 282,
    QL_54mmx2 = 281,
    QL_62mmx2 = 279,
    QL_102mmx2 = 280,
    QL_103mmx2 = 297,
    QL_12mmx3 = 283,
    QL_29mmx3 = 284,
    QL_38mmx3 = 300,
    QL_50mmx3 = 288,
    QL_54mmx3 = 287,
    QL_62mmx3 = 285,
    QL_102mmx3 = 286,
    QL_103mmx3 = 301,
    QL_12mmx4 = 289,
    QL_29mmx4 = 290,
    QL_38mmx4 = 304,
    QL_50mmx4 = 294,
    QL_54mmx4 = 293,
    QL_62mmx4 = 291,
    QL_102mmx4 = 292,
    QL_103mmx4 = 305,
    _Unknown = 9999,
}

/// <summary>
/// Adds values absent from MediaTypeForQL: 465, 298, 302 and 306 for the 90mm members, and 460 to
/// 464.
/// </summary>
public enum MediaTypeForQL2
{
    QL2_17mmx54mm = 269,
    QL2_17mmx87mm = 270,
    QL2_23mmx23mm = 370,
    QL2_29mmx42mm = 358,
    QL2_29mmx90mm = 271,
    QL2_38mmx90mm = 272,
    QL2_39mmx48mm = 367,
    QL2_52mmx29mm = 374,
    QL2_60mmx87mm = 383,
    QL2_62mmx29mm = 274,
    QL2_62mmx60mm = 388,
    QL2_62mmx75mm = 389,
    QL2_62mmx100mm = 275,
    QL2_101mmx50mm = 365,
    QL2_103mmx164mm = 385,
    QL2_12mmDia = 362,
    QL2_24mmDia = 363,
    QL2_12mm = 257,
    QL2_29mm = 258,
    QL2_38mm = 264,
    QL2_50mm = 262,
    QL2_54mm = 261,
    QL2_62mm = 259,
    QL2_90mm = 465,
    QL2_103mm = 265,
    QL2_12mmx2 = 277,
    QL2_29mmx2 = 278,
    QL2_38mmx2 = 296,
    QL2_50mmx2 = 282,
    QL2_54mmx2 = 281,
    QL2_62mmx2 = 279,
    QL2_90mmx2 = 298,
    QL2_103mmx2 = 297,
    QL2_12mmx3 = 283,
    QL2_29mmx3 = 284,
    QL2_38mmx3 = 300,
    QL2_50mmx3 = 288,
    QL2_54mmx3 = 287,
    QL2_62mmx3 = 285,
    QL2_90mmx3 = 302,
    QL2_103mmx3 = 301,
    QL2_12mmx4 = 289,
    QL2_29mmx4 = 290,
    QL2_38mmx4 = 304,
    QL2_50mmx4 = 294,
    QL2_54mmx4 = 293,
    QL2_62mmx4 = 291,
    QL2_90mmx4 = 306,
    QL2_103mmx4 = 305,
    QL2_57mmx13mm_Price_Tag = 460,
    QL2_25mmx254mm_Wristband = 461,
    QL2_30mmx18mm_Glasses = 462,
    QL2_35mmx21mm_Glasses = 463,
    QL2_47mmx71mm_Self_Expiring = 464,
    _Unknown = 9999,
}

/// <summary>
/// Its own numbering; 422 and 447 also appear in MediaTypeForPT for other members, so the series
/// must be known to read a value.
/// </summary>
public enum MediaTypeForTD
{
    TD_51mmx26mm = 422,
    TD_58mm = 426,
    TD_30mmx30mm = 431,
    TD_40mmx40mm = 432,
    TD_40mmx50mm = 433,
    TD_40mmx60mm = 434,
    TD_50mmx30mm = 435,
    TD_60mmx60mm = 437,
    TD_57mm = 438,
    TD_60mmx100mm = 447,
    TD_60mmx100mm_PP = 448,
    TD_60mmx80mm = 449,
    TD_60mmx80mm_PP = 450,
    TD_60mmx60mm_PP = 451,
    TD_50mmx35mm_ALC = 452,
    TD_60mm = 453,
    TD_Linerless_58mm = 454,
    TD_Linerless_60mm = 455,
    TD_215mmx297mm = 472,
    _Unknown = 9999,
}

public enum NumericFilterOperator
{
    Equal,
    NotEqual,
    GreaterThan,
    GreaterThanOrEqual,
    LessThan,
    LessThanOrEqual,
}

public enum ObjectInputMethodId
{
    Manual,
    DatabaseField,
    PrinterInput,
    TaxPrice,
    InstoreCode,
    // Never offered in a list; ObjectInputMethodInfo marks them unselectable.
    InputNumber,
    CountUp,
}

/// <summary>
/// No member is 0, values fall in ranges with gaps, and DNYellow at 998 and Orange at 999 follow
/// Incompatible at 255.
/// </summary>
public enum PaperColor
{
    White = 1,
    Others = 2,
    Clear = 3,
    Red = 4,
    Blue = 5,
    Yellow = 6,
    Green = 7,
    Black = 8,
    ClearWhite = 9,
    PremiumGold = 11,
    PremiumSilver = 12,
    PremiumOthers = 13,
    MaskingOthers = 14,
    SatinLightBlue = 15,
    SatinMintGreen = 16,
    Silver = 17,
    MatteWhite = 32,
    MatteClear = 33,
    MatteSilver = 34,
    SatinGold = 35,
    SatinSilver = 36,
    PastelPurple = 37,
    BlueWhite = 48,
    RedWhite = 49,
    FluorescentOrange = 64,
    FluorescentYellow = 65,
    BerryPink = 80,
    LightGray = 81,
    LimeGreen = 82,
    SatinNavyBlue = 83,
    SatinWineRed = 84,
    FabricYellow = 96,
    Pink = 97,
    FabricBlue = 98,
    TubeWhite = 112,
    TubeOthers = 113,
    SelfWhite = 128,
    FlexibleWhite = 144,
    FlexibleYellow = 145,
    CleaningWhite = 240,
    StencilWhite = 241,
    Incompatible = 255,
    DNYellow = 998,
    Orange = 999,
}

/// <summary>
/// Success is 0; the other three separate a connection failure from two credential failures.
/// </summary>
public enum PrinterFileDeleteResult
{
    Success,
    ConnectionError,
    ExpiredCredentialError,
    InvalidCredentialError,
}

public enum ProtocolType
{
    JAN13,
    JAN8,
}

/// <summary>
/// _Unknown is last at 12. Barcode is 6 here but 0 in CellContentType, so the two enums do not cast
/// into each other.
/// </summary>
public enum PtObjectType
{
    Text,
    Frame,
    ClipArt,
    Image,
    Table,
    Cell,
    Barcode,
    Shape,
    DateTime,
    ArrangeText,
    Cable,
    Group,
    _Unknown,
}

public enum PtemctOption
{
    NoOption,
    Others,
    Incompatible,
}

public enum PtemctSection
{
    PT_Paper,
    PT_Ink,
    QL_ObjInk,
}

public enum QRCodeEccLevelId
{
    Percent7,
    Percent15,
    Percent25,
    Percent30,
}

/// <summary>
/// Values run against declaration order, with RoundingUp 1 and RoundingOff 3. No member is 0, so
/// default(RoundingMethod) has no name.
/// </summary>
public enum RoundingMethod
{
    RoundingOff = 3,
    RoundingDown = 2,
    RoundingUp = 1,
}

/// <summary>
/// Only 0 and 2 are named; the value 1 has no member.
/// </summary>
public enum RoundingPrecision
{
    FirstDecimalPlace = 0,
    ThirdDecimalPlace = 2,
}

public enum SeparatorCharactersId
{
    Comma,
    Period,
    Space,
    Apostrophe,
}

public enum TextFilterOperator
{
    Equals,
    NotEquals,
    StartsWith,
    NotStartsWith,
    EndsWith,
    NotEndsWith,
    Contains,
    NotContains,
}

/// <summary>
/// NOT_ERROR is 0, as in ConvertResultType, and TRANSFER_ERROR is 1.
/// </summary>
public enum TransferResultType
{
    NOT_ERROR,
    TRANSFER_ERROR,
}
