/*
 * Turns enum values used by the editor's panels, dialogs and menus into display text. It also
 * reads application-level WPF resources by key. Each supported enum type has its own ToUIString
 * extension that maps each listed member to a localized string from the Resource class, and a few
 * members map to fixed literal text. The overload taking System.Enum lets code that holds only a
 * boxed enum reach the same per-type mappings by testing the runtime type. All members are static
 * and keep no state, so text is read from Resource on every call and nothing needs initializing
 * first.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.ViewModels;
using System;
using System.Windows;

namespace PrinoRa.Wpf.Utils;

/// <summary>
/// Static holder for extension methods. A caller writes value.ToUIString(), and the compiler picks
/// the overload from the value's static type. The System.Enum overload is chosen only when that
/// static type is System.Enum itself, because a specific enum overload is a better match than
/// boxing to Enum.
/// </summary>
public static class ResourceUtil
{
    /// <summary>
    /// Looks a resource up by key in Application.Current.Resources, the application-wide dictionary
    /// that includes any dictionaries merged into it. It dereferences Application.Current directly,
    /// so it needs a running WPF Application. Callers get object? back and must cast it themselves.
    /// A key that is not present yields null rather than an exception.
    /// </summary>
    public static object? GetApplicationResource(string key)
    {
        return Application.Current.Resources[key];
    }

    /// <summary>
    /// Entry point for code that holds the value only as System.Enum. Each arm of the switch
    /// matches one concrete enum type and passes the typed variable on, so the call binds to that
    /// type's mapping instead of recursing into this method. PtObjectType, CableType and
    /// CollateReverseSetting have their own overloads but no arm here. Boxed values of those types
    /// fall through to value.ToString() and show the raw member name: CableType.CableWrap passed as
    /// Enum gives "CableWrap".
    /// </summary>
    public static string ToUIString(this Enum value)
    {
        // A type pattern matches any value of its enum type, defined or not. So an out-of-range
        // number such as (ResolutionType)99 still goes to the ResolutionType overload and comes
        // back as an empty string, not "99". Arm order does not matter, since each arm tests a
        // distinct type. A new ToUIString overload needs its own arm here too, or boxed values of
        // that type keep showing member names.
        var str = value switch
        {
            CreatedLbxType createdLbxType => ToUIString(createdLbxType),
            ResolutionType resolutionType => ToUIString(resolutionType),
            CellContentType cellContentType => ToUIString(cellContentType),
            FrameCategoryId frameCategoryId => ToUIString(frameCategoryId),
            QRCodeEccLevelId qRCodeEccLevelId => ToUIString(qRCodeEccLevelId),
            BarcodeCellSizeId barcodeCellSizeId => ToUIString(barcodeCellSizeId),
            MbcsPageNumberId mbcsPageNumberId => ToUIString(mbcsPageNumberId),
            DataMatrixMacroId dataMatrixMacroId => ToUIString(dataMatrixMacroId),
            AllBarcodesModelId allBarcodesModelId => ToUIString(allBarcodesModelId),
            BarcodeWidthId barcodeWidthId => ToUIString(barcodeWidthId),
            CodaBarStartStopCodeId codaBarStartStopCodeId => ToUIString(codaBarStartStopCodeId),
            DateTimeUnitType dateTimeUnitType => ToUIString(dateTimeUnitType),
            DateTimeAdditionSubtraction dateTimeAdditionSubtraction => ToUIString(dateTimeAdditionSubtraction),
            DelimiterType delimiterType => ToUIString(delimiterType),
            DateTimeAdditionPeriodSource dateTimeAdditionPeriodSource => ToUIString(dateTimeAdditionPeriodSource),
            TextAlignmentName textAlignmentName => ToUIString(textAlignmentName),
            TextStyleName textStyleName => ToUIString(textStyleName),
            PtFontObjectProperty.UnderLineStyle underLineStyle => ToUIString(underLineStyle),
            PtFontObjectProperty.StrikeThroughLineStyle strikeThroughLineStyle => ToUIString(strikeThroughLineStyle),
            PtFontObjectProperty.EffectStyle effectStyle => ToUIString(effectStyle),
            PtTextObjectProperty.TextBoxStyle textBoxStyle => ToUIString(textBoxStyle),
            PtCableObjectProperty.CableWrapUomType cableWrapUomType => ToUIString(cableWrapUomType),
            PtCableObjectProperty.CableWrapAwgType cableWrapAwgType => ToUIString(cableWrapAwgType),
            ObjectInputMethodId objectInputMethodId => ToUIString(objectInputMethodId),
            CustomBarcodeInputMethodId customBarcodeInputMethodId => ToUIString(customBarcodeInputMethodId),
            CalculationMethod calculationMethod => ToUIString(calculationMethod),
            RoundingMethod roundingMethod => ToUIString(roundingMethod),
            RoundingPrecision roundingPrecision => ToUIString(roundingPrecision),
            SeparatorCharactersId separatorCharactersId => ToUIString(separatorCharactersId),
            ProtocolType protocolType => ToUIString(protocolType),
            MediaStatusType mediaStatusType => ToUIString(mediaStatusType),
            _ => value.ToString()
        };
        return str;
    }

    /// <summary>
    /// Saved items get the recent label and printed ones get the printed label. Any other value
    /// gives an empty string, as in most mappings in this class.
    /// </summary>
    public static string ToUIString(this CreatedLbxType type) => type switch
    {
        CreatedLbxType.Saved => Resource.HCreatedLblRecent,
        CreatedLbxType.Printed => Resource.HCreatedLblPrinted,
        _ => "",
    };

    /// <summary>
    /// The three print resolution modes map to the print dialog's labels. Unknown values give an
    /// empty string.
    /// </summary>
    public static string ToUIString(this ResolutionType type) => type switch
    {
        ResolutionType.HighSpeed => Resource.DlgPrintHighSpeed,
        ResolutionType.Standard => Resource.DlgPrintStandard,
        ResolutionType.HighResolution => Resource.DlgPrintHighResolution,
        _ => "",
    };

    /// <summary>
    /// Maps each kind of label object to the heading used by its object panel. Unlike most mappings
    /// here, an unlisted value falls back to its member name instead of an empty string, so it
    /// still shows readable text. The Enum overload has no arm for this type, so this method is
    /// reached only through a value typed as PtObjectType.
    /// </summary>
    public static string ToUIString(this PtObjectType objectType) => objectType switch
    {
        PtObjectType.Text => Resource.ELblObjPnlTxtTxt,
        PtObjectType.Frame => Resource.ELblObjPnlFrameFrame,
        PtObjectType.ClipArt => Resource.ELblObjPnlSymbolSymbol,
        PtObjectType.Image => Resource.ELblObjPnlImageImage,
        PtObjectType.Table => Resource.ELblObjPnlTableTable,
        PtObjectType.Barcode => Resource.ELblObjPnlBrcdBrcd,
        PtObjectType.Shape => Resource.ELblObjPnlShapeLineShape,
        PtObjectType.DateTime => Resource.ELblObjPnlDTDateDT,
        PtObjectType.Cable => Resource.ELblObjPnlLytOrderCable,
        PtObjectType.Group => Resource.ELblObjPnlLytOrderGroup,
        _ => objectType.ToString()
    };

    /// <summary>
    /// Text, Barcode, Image, ClipArt and DateTime cells reuse the same panel headings as
    /// PtObjectType, so a cell and a standalone object of the same kind share one label. Any other
    /// value gives an empty string.
    /// </summary>
    public static string ToUIString(this CellContentType type) => type switch
    {
        CellContentType.Text => Resource.ELblObjPnlTxtTxt,
        CellContentType.Barcode => Resource.ELblObjPnlBrcdBrcd,
        CellContentType.Image => Resource.ELblObjPnlImageImage,
        CellContentType.ClipArt => Resource.ELblObjPnlSymbolSymbol,
        CellContentType.DateTime => Resource.ELblObjPnlDTDateDT,
        _ => "",
    };

    /// <summary>
    /// Frame categories map one-to-one to the frame panel's group labels, and Special through
    /// Special6 each have their own resource. Unknown categories give an empty string.
    /// </summary>
    public static string ToUIString(this FrameCategoryId frame) => frame switch
    {
        FrameCategoryId.Basic => Resource.ELblObjPnlFrameSimple,
        FrameCategoryId.Thin => Resource.ELblObjPnlFrameThinFrames,
        FrameCategoryId.Thick => Resource.ELblObjPnlFrameThickFrames,
        FrameCategoryId.Special => Resource.ELblObjPnlFrameSpecial1,
        FrameCategoryId.Special2 => Resource.ELblObjPnlFrameSpecial2,
        FrameCategoryId.Special3 => Resource.ELblObjPnlFrameSpecial3,
        FrameCategoryId.Special4 => Resource.ELblObjPnlFrameSpecial4,
        FrameCategoryId.Special5 => Resource.ELblObjPnlFrameSpecial5,
        FrameCategoryId.Special6 => Resource.ELblObjPnlFrameSpecial6,
        _ => ""
    };

    /// <summary>
    /// Error correction levels are returned as fixed text made of the percentage and the level
    /// letter. These labels never come from Resource, so they read the same in every language.
    /// </summary>
    public static string ToUIString(this QRCodeEccLevelId level) => level switch
    {
        QRCodeEccLevelId.Percent7 => "7 % (L)",
        QRCodeEccLevelId.Percent15 => "15 % (M)",
        QRCodeEccLevelId.Percent25 => "25 % (Q)",
        QRCodeEccLevelId.Percent30 => "30 % (H)",
        _ => "",
    };

    /// <summary>
    /// The five cell sizes, XS to XL, map in order to five labels from smallest to largest. These
    /// resources are separate from the BarcodeWidthId labels further down.
    /// </summary>
    public static string ToUIString(this BarcodeCellSizeId size) => size switch
    {
        BarcodeCellSizeId.XS => Resource.ELblObjPnlBrcdSmall2,
        BarcodeCellSizeId.S => Resource.ELblObjPnlBrcdMediumSmall,
        BarcodeCellSizeId.M => Resource.ELblObjPnlBrcdMedium2,
        BarcodeCellSizeId.L => Resource.ELblObjPnlBrcdMediumLarge,
        BarcodeCellSizeId.XL => Resource.ELblObjPnlBrcdLarge2,
        _ => ""
    };

    /// <summary>
    /// Only the no-macro choice is localized. The two macro choices are shown as their literal
    /// two-digit codes.
    /// </summary>
    public static string ToUIString(this DataMatrixMacroId macro) => macro switch
    {
        DataMatrixMacroId.MacroNone => Resource.ELblObjPnlBrcdNone,
        DataMatrixMacroId.Macro05 => "05",
        DataMatrixMacroId.Macro06 => "06",
        _ => ""
    };

    /// <summary>
    /// Each multibyte code page choice has its own barcode dialog resource, and so does the option
    /// to follow the operating system setting. An unknown id gives an empty string.
    /// </summary>
    public static string ToUIString(this MbcsPageNumberId id) => id switch
    {
        MbcsPageNumberId.OsSetting => Resource.DlgBrcdMbcsOsSetting,
        MbcsPageNumberId.Cp932 => Resource.DlgBrcdMbcs932,
        MbcsPageNumberId.Cp936 => Resource.DlgBrcdMbcs936,
        MbcsPageNumberId.Cp949 => Resource.DlgBrcdMbcs949,
        MbcsPageNumberId.Cp950 => Resource.DlgBrcdMbcs950,
        MbcsPageNumberId.Cp874 => Resource.DlgBrcdMbcs874,
        MbcsPageNumberId.Cp65001 => Resource.DlgBrcdMbcs65001,
        _ => ""
    };

    /// <summary>
    /// Covers the barcode models for Data Matrix, QR Code, PDF417, Aztec, GS1 DataBar, MaxiCode and
    /// GS1 Composite, each mapped to its own panel resource. As with PtObjectType, an unlisted
    /// model falls back to its member name instead of an empty string, so it still appears with
    /// some label.
    /// </summary>
    public static string ToUIString(this AllBarcodesModelId model) => model switch
    {
        AllBarcodesModelId.DataMatrix_ECC200Square => Resource.ELblObjPnlBrcdDModel1,
        AllBarcodesModelId.DataMatrix_ECC200Rectangular => Resource.ELblObjPnlBrcdDModel2,
        AllBarcodesModelId.QRCode_Model1 => Resource.ELblObjPnlBrcdQrModel1,
        AllBarcodesModelId.QRCode_Model2 => Resource.ELblObjPnlBrcdQrModel2,
        AllBarcodesModelId.QRCode_Micro => Resource.ELblObjPnlBrcdQrMicro,
        AllBarcodesModelId.QRCode_GS1 => Resource.ELblObjPnlBrcdQrGS1,
        AllBarcodesModelId.Pdf417_Standard => Resource.ELblObjPnlBrcdPDF417Standard,
        AllBarcodesModelId.Pdf417_Truncate => Resource.ELblObjPnlBrcdPDF417Truncate,
        AllBarcodesModelId.Pdf417_Micro => Resource.ELblObjPnlBrcdPDF417Micro,
        AllBarcodesModelId.Azteccode_Auto => Resource.ELblObjPnlBrcdAztecAuto,
        AllBarcodesModelId.Azteccode_Compact => Resource.ELblObjPnlBrcdAztecCompact,
        AllBarcodesModelId.Azteccode_FullRange => Resource.ELblObjPnlBrcdAztecFullRange,
        AllBarcodesModelId.DataBar_Omnidirectional => Resource.ELblObjPnlBrcdGS1DatabarModelOmnidirectional,
        AllBarcodesModelId.DataBar_Truncated => Resource.ELblObjPnlBrcdGS1DatabarModelTruncated,
        AllBarcodesModelId.DataBar_Stacked => Resource.ELblObjPnlBrcdGS1DatabarModelStacked,
        AllBarcodesModelId.DataBar_StackedOmnidirectional => Resource.ELblObjPnlBrcdGS1DatabarModelStackedOmnidirectional,
        AllBarcodesModelId.DataBar_Limited => Resource.ELblObjPnlBrcdGS1DatabarModelLimited,
        AllBarcodesModelId.DataBar_Expanded => Resource.ELblObjPnlBrcdGS1DatabarModelExpanded,
        AllBarcodesModelId.DataBar_ExpandedStacked => Resource.ELblObjPnlBrcdGS1DatabarModelExpandedStacked,
        AllBarcodesModelId.Maxicode_Mode2 => Resource.ELblObjPnlBrcdMaxiCodeMode2,
        AllBarcodesModelId.Maxicode_Mode3 => Resource.ELblObjPnlBrcdMaxiCodeMode3,
        AllBarcodesModelId.Maxicode_Mode4 => Resource.ELblObjPnlBrcdMaxiCodeMode4,
        AllBarcodesModelId.Maxicode_Mode5 => Resource.ELblObjPnlBrcdMaxiCodeMode5,
        AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1OmniCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarOmniCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1OmniCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1TruncatedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarTruncatedCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1TruncatedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1StackedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1StackedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1StackedOmniCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarStackedOmniCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1StackedOmniCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1LimitedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarLimitedCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1LimitedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1ExpandedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1ExpandedCCB,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1ExpandedStackedCCA,
        AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1ExpandedStackedCCB,
        AllBarcodesModelId.Gs1Composite_EAN13CCA => Resource.ELblObjPnlBrcdGS1CompositeModelEAN13CCA,
        AllBarcodesModelId.Gs1Composite_EAN13CCB => Resource.ELblObjPnlBrcdGS1CompositeModelEAN13CCB,
        AllBarcodesModelId.Gs1Composite_EAN8CCA => Resource.ELblObjPnlBrcdGS1CompositeModelEAN8CCA,
        AllBarcodesModelId.Gs1Composite_EAN8CCB => Resource.ELblObjPnlBrcdGS1CompositeModelEAN8CCB,
        AllBarcodesModelId.Gs1Composite_UPCACCA => Resource.ELblObjPnlBrcdGS1CompositeModelUPCACCA,
        AllBarcodesModelId.Gs1Composite_UPCACCB => Resource.ELblObjPnlBrcdGS1CompositeModelUPCACCB,
        AllBarcodesModelId.Gs1Composite_UPCECCA => Resource.ELblObjPnlBrcdGS1CompositeModelUPCECCA,
        AllBarcodesModelId.Gs1Composite_UPCECCB => Resource.ELblObjPnlBrcdGS1CompositeModelUPCECCB,
        AllBarcodesModelId.Gs1Composite_GS1128CCA => Resource.ELblObjPnlBrcdGS1CompositeModelGS1128CCA,
        AllBarcodesModelId.Gs1Composite_GS1128CCB => Resource.ELblObjPnlBrcdGS1CompositeModelGS1128CCB,
        AllBarcodesModelId.Gs1Composite_GS1128CCC => Resource.ELblObjPnlBrcdGS1CompositeModelGS1128CCC,
        _ => model.ToString()
    };

    /// <summary>
    /// Bar widths from Minimum to ExtraLarge map to five width labels. Unknown values give an empty
    /// string.
    /// </summary>
    public static string ToUIString(this BarcodeWidthId width) => width switch
    {
        BarcodeWidthId.Minimum => Resource.ELblObjPnlBrcdMin,
        BarcodeWidthId.Small => Resource.ELblObjPnlBrcdSmall,
        BarcodeWidthId.Medium => Resource.ELblObjPnlBrcdMedium,
        BarcodeWidthId.Large => Resource.ELblObjPnlBrcdLarge,
        BarcodeWidthId.ExtraLarge => Resource.ELblObjPnlBrcdExtraLarge,
        _ => "",
    };

    /// <summary>
    /// Manual entry is localized. The four start/stop characters are shown literally as A to D.
    /// </summary>
    public static string ToUIString(this CodaBarStartStopCodeId code) => code switch
    {
        CodaBarStartStopCodeId.Manual => Resource.ELblObjPnlBrcdManual,
        CodaBarStartStopCodeId.A => "A",
        CodaBarStartStopCodeId.B => "B",
        CodaBarStartStopCodeId.C => "C",
        CodaBarStartStopCodeId.D => "D",
        _ => ""
    };

    /// <summary>
    /// Date offset units map to the date/time panel's unit labels. Day, Week, Month and Year use
    /// date-group resources, while Hour and Minute use time-group resources.
    /// </summary>
    public static string ToUIString(this DateTimeUnitType type) => type switch
    {
        DateTimeUnitType.Day => Resource.ELblObjPnlDTDateDays,
        DateTimeUnitType.Hour => Resource.ELblObjPnlDTTimeHours,
        DateTimeUnitType.Minute => Resource.ELblObjPnlDTTimeMinutes,
        DateTimeUnitType.Month => Resource.ELblObjPnlDTDateMonths,
        DateTimeUnitType.Week => Resource.ELblObjPnlDTDateWeeks,
        DateTimeUnitType.Year => Resource.ELblObjPnlDTDateYears,
        _ => ""
    };

    /// <summary>
    /// Addition is labeled with the "after" resource and subtraction with the "before" resource.
    /// Any other value gives an empty string.
    /// </summary>
    public static string ToUIString(this DateTimeAdditionSubtraction addition) => addition switch
    {
        DateTimeAdditionSubtraction.Addition => Resource.ELblObjPnlDTDateAfter,
        DateTimeAdditionSubtraction.Subtraction => Resource.ELblObjPnlDTDateBefore,
        _ => "",
    };

    /// <summary>
    /// Each of the four field delimiters for the database connection dialog maps to its own label.
    /// An unknown delimiter gives an empty string.
    /// </summary>
    public static string ToUIString(this DelimiterType delimiter) => delimiter switch
    {
        DelimiterType.Comma => Resource.DlgDbCnctComma,
        DelimiterType.Semicolon => Resource.DlgDbCnctSemicolon,
        DelimiterType.Space => Resource.DlgDbCnctSpace,
        DelimiterType.Tab => Resource.DlgDbCnctTab,
        _ => ""
    };

    /// <summary>
    /// Labels where the date offset comes from: a manually entered amount or a database field.
    /// </summary>
    public static string ToUIString(this DateTimeAdditionPeriodSource periodSource) => periodSource switch
    {
        DateTimeAdditionPeriodSource.Normal => Resource.ELblObjPnlDTDateAddSubtractManual,
        DateTimeAdditionPeriodSource.DatabaseField => Resource.ELblObjPnlDTDateAddSubtractDatabaseField,
        _ => ""
    };

    /// <summary>
    /// Horizontal options (Left, Center, Right, Equal) and vertical options (Top, Middle, Bottom)
    /// share this enum, and all map to format-menu labels. Equal uses the distributed-alignment
    /// resource.
    /// </summary>
    public static string ToUIString(this TextAlignmentName alignment) => alignment switch
    {
        TextAlignmentName.Left => Resource.MBarFmtTxtAlgnLeft,
        TextAlignmentName.Center => Resource.MBarFmtTxtAlgnCenter,
        TextAlignmentName.Right => Resource.MBarFmtTxtAlgnRight,
        TextAlignmentName.Equal => Resource.MBarFmtTxtAlgnDist,
        TextAlignmentName.Top => Resource.MBarFmtTxtAlgnTop,
        TextAlignmentName.Middle => Resource.MBarFmtTxtAlgnMiddle,
        TextAlignmentName.Bottom => Resource.MBarFmtTxtAlgnBottom,
        _ => ""
    };

    /// <summary>
    /// Each format-menu style name has one resource, and unknown names give an empty string.
    /// Several names match EffectStyle values further down, but these use the menu's own resources,
    /// so the menu and the panel keep separate wording.
    /// </summary>
    public static string ToUIString(this TextStyleName style) => style switch
    {
        TextStyleName.Bold => Resource.MBarFmtTxtStBold,
        TextStyleName.Italic => Resource.MBarFmtTxtStItalic,
        TextStyleName.Underline => Resource.MBarFmtTxtStUl,
        TextStyleName.DoubleUnderline => Resource.MBarFmtTxtStDblUl,
        TextStyleName.Strikethrough => Resource.MBarFmtTxtStStrikethrough,
        TextStyleName.DoubleStrikethrough => Resource.MBarFmtTxtStDblStrikethrough,
        TextStyleName.Outline => Resource.MBarFmtTxtStOutline,
        TextStyleName.ShadowLight => Resource.MBarFmtTxtStSdwLight,
        TextStyleName.Shadow => Resource.MBarFmtTxtStSdw,
        TextStyleName.Horizontal => Resource.MBarFmtTxtStHor,
        TextStyleName.Surround => Resource.MBarFmtTxtStSrd,
        TextStyleName.Frameout => Resource.MBarFmtTxtStFrame,
        TextStyleName.InvertTextColors => Resource.MBarFmtTxtStInvTxtColors,
        _ => ""
    };

    /// <summary>
    /// Cable label types map to the cable panel's type labels. The Enum overload never reaches this
    /// method, so a CableType passed as System.Enum shows its member name instead.
    /// </summary>
    public static string ToUIString(this CableType type) => type switch
    {
        CableType.SelfLaminating => Resource.ELblObjPnlCableSelfLaminating,
        CableType.CableWrap => Resource.ELblObjPnlCableCableWrap,
        CableType.CableFlag => Resource.ELblObjPnlCableCableFlag,
        CableType.DiecutFlag => Resource.ELblObjPnlCableDiecut,
        CableType.HeatShrinkTube => Resource.ELblObjPnlCableHeatShrink,
        CableType.Faceplate => Resource.ELblObjPnlCableFaceplate,
        CableType.PatchPanel => Resource.ELblObjPnlCablePatchPanel,
        CableType.PunchDownBlock => Resource.ELblObjPnlCablePunchDownBlock,
        CableType.BreakerBox => Resource.ELblObjPnlCableBreakerBox,
        CableType.TerminalBlock => Resource.ELblObjPnlCableTerminalBlock,
        _ => "",
    };

    /// <summary>
    /// Units for sizing a cable wrap map to the cable panel's unit labels: diameter, circumference,
    /// cable categories, coax and wire gauge. Unknown units give an empty string.
    /// </summary>
    public static string ToUIString(this PtCableObjectProperty.CableWrapUomType type) => type switch
    {
        PtCableObjectProperty.CableWrapUomType.Dia => Resource.ELblObjPnlCableCableWrapUnitDiameter,
        PtCableObjectProperty.CableWrapUomType.LEN => Resource.ELblObjPnlCableCableWrapUnitCircumference,
        PtCableObjectProperty.CableWrapUomType.CAT5_6 => Resource.ELblObjPnlCableCableWrapUnitCat56,
        PtCableObjectProperty.CableWrapUomType.CAT6e => Resource.ELblObjPnlCableCableWrapUnitCat6a,
        PtCableObjectProperty.CableWrapUomType.COAX => Resource.ELblObjPnlCableCableWrapUnitCoax,
        PtCableObjectProperty.CableWrapUomType.AWG => Resource.ELblObjPnlCableCableWrapUnitAwg,
        _ => ""
    };

    /// <summary>
    /// Each listed wire gauge, from AWG0000 to AWG14, has its own resource. A gauge that is not
    /// listed, or an out-of-range value, gives an empty string.
    /// </summary>
    public static string ToUIString(this PtCableObjectProperty.CableWrapAwgType type) => type switch
    {
        PtCableObjectProperty.CableWrapAwgType.AWG0000 => Resource.ELblObjPnlCableCableWrapAWG0000,
        PtCableObjectProperty.CableWrapAwgType.AWG000 => Resource.ELblObjPnlCableCableWrapAWG000,
        PtCableObjectProperty.CableWrapAwgType.AWG00 => Resource.ELblObjPnlCableCableWrapAWG00,
        PtCableObjectProperty.CableWrapAwgType.AWG0 => Resource.ELblObjPnlCableCableWrapAWG0,
        PtCableObjectProperty.CableWrapAwgType.AWG1 => Resource.ELblObjPnlCableCableWrapAWG1,
        PtCableObjectProperty.CableWrapAwgType.AWG2 => Resource.ELblObjPnlCableCableWrapAWG2,
        PtCableObjectProperty.CableWrapAwgType.AWG3 => Resource.ELblObjPnlCableCableWrapAWG3,
        PtCableObjectProperty.CableWrapAwgType.AWG4 => Resource.ELblObjPnlCableCableWrapAWG4,
        PtCableObjectProperty.CableWrapAwgType.AWG6 => Resource.ELblObjPnlCableCableWrapAWG6,
        PtCableObjectProperty.CableWrapAwgType.AWG8 => Resource.ELblObjPnlCableCableWrapAWG8,
        PtCableObjectProperty.CableWrapAwgType.AWG10 => Resource.ELblObjPnlCableCableWrapAWG10,
        PtCableObjectProperty.CableWrapAwgType.AWG12 => Resource.ELblObjPnlCableCableWrapAWG12,
        PtCableObjectProperty.CableWrapAwgType.AWG14 => Resource.ELblObjPnlCableCableWrapAWG14,
        _ => ""
    };

    /// <summary>
    /// Underline choices. The strikethrough overload uses separate resources (None2, Single2,
    /// Double2), so the two lists can differ in wording even though their members share names.
    /// </summary>
    public static string ToUIString(this PtFontObjectProperty.UnderLineStyle style) => style switch
    {
        PtFontObjectProperty.UnderLineStyle.None => Resource.ELblObjPnlTxtNone,
        PtFontObjectProperty.UnderLineStyle.Single => Resource.ELblObjPnlTxtSingle,
        PtFontObjectProperty.UnderLineStyle.Double => Resource.ELblObjPnlTxtDouble,
        _ => ""
    };

    /// <summary>
    /// Strikethrough choices. Both this enum and UnderLineStyle have None, Single and Double, and
    /// each reads its own resource set.
    /// </summary>
    public static string ToUIString(this PtFontObjectProperty.StrikeThroughLineStyle style) => style switch
    {
        PtFontObjectProperty.StrikeThroughLineStyle.None => Resource.ELblObjPnlTxtNone2,
        PtFontObjectProperty.StrikeThroughLineStyle.Single => Resource.ELblObjPnlTxtSingle2,
        PtFontObjectProperty.StrikeThroughLineStyle.Double => Resource.ELblObjPnlTxtDouble2,
        _ => ""
    };

    /// <summary>
    /// Text effects for the text panel. NoEffect has its own label, and Reversal uses the
    /// inverted-text-colors resource.
    /// </summary>
    public static string ToUIString(this PtFontObjectProperty.EffectStyle style) => style switch
    {
        PtFontObjectProperty.EffectStyle.NoEffect => Resource.ELblObjPnlTxtEfctNoEfcts,
        PtFontObjectProperty.EffectStyle.ShadowLight => Resource.ELblObjPnlTxtEfctSdwLight,
        PtFontObjectProperty.EffectStyle.Shadow => Resource.ELblObjPnlTxtEfctSdw,
        PtFontObjectProperty.EffectStyle.Horizontal => Resource.ELblObjPnlTxtEfctHor,
        PtFontObjectProperty.EffectStyle.Outline => Resource.ELblObjPnlTxtEfctOutline,
        PtFontObjectProperty.EffectStyle.Surround => Resource.ELblObjPnlTxtEfctSurround,
        PtFontObjectProperty.EffectStyle.FrameOut => Resource.ELblObjPnlTxtEfctFrame,
        PtFontObjectProperty.EffectStyle.Reversal => Resource.ELblObjPnlTxtEfctInvTxtColors,
        _ => ""
    };

    /// <summary>
    /// Text box sizing modes map to the text panel's descriptions: enlarging the box, extending it
    /// vertically or horizontally, shrinking it, or shrinking it with wrapping.
    /// </summary>
    public static string ToUIString(this PtTextObjectProperty.TextBoxStyle style) => style switch
    {
        PtTextObjectProperty.TextBoxStyle.FreeSize => Resource.ELblObjPnlTxtTxtBoxEnlargeTxtBoxSize,
        PtTextObjectProperty.TextBoxStyle.LongText => Resource.ELblObjPnlTxtTxtBoxExtendsTheTxtBoxVer,
        PtTextObjectProperty.TextBoxStyle.AutoLen => Resource.ELblObjPnlTxtTxtBoxExtendsTheTxtBoxHor,
        PtTextObjectProperty.TextBoxStyle.FixedFrame => Resource.ELblObjPnlTxtTxtBoxShrkTxtBoxSize,
        PtTextObjectProperty.TextBoxStyle.FixedFrameWrapText => Resource.ELblObjPnlTxtTxtBoxShrkTxtBoxAndWraps,
        _ => ""
    };

    /// <summary>
    /// Labels for where an object's data comes from. InstoreCode uses the barcode panel's custom
    /// barcode resource, while the other sources use the text panel's data labels.
    /// </summary>
    public static string ToUIString(this ObjectInputMethodId method) => method switch
    {
        ObjectInputMethodId.Manual => Resource.ELblObjPnlTxtDataManual,
        ObjectInputMethodId.DatabaseField => Resource.ELblObjPnlTxtDataDatabaseField,
        ObjectInputMethodId.PrinterInput => Resource.ELblObjPnlTxtDataInputFromPrinter,
        ObjectInputMethodId.TaxPrice => Resource.ELblObjPnlTxtDataTaxCalculation,
        ObjectInputMethodId.InstoreCode => Resource.ELblObjPnlBrcdDataCustomBarcode,
        _ => ""
    };

    /// <summary>
    /// Input sources for the custom barcode dialog. UnSelected maps to the select-an-option prompt,
    /// so it shows a visible entry instead of a blank one.
    /// </summary>
    public static string ToUIString(this CustomBarcodeInputMethodId method) => method switch
    {
        CustomBarcodeInputMethodId.InputNumber => Resource.DlgCustomBarcodeInputNumber,
        CustomBarcodeInputMethodId.DatabaseField => Resource.DlgCustomBarcodeDatabaseField,
        CustomBarcodeInputMethodId.ReferredObject => Resource.DlgCustomBarcodeReferredObject,
        CustomBarcodeInputMethodId.UnSelected => Resource.DlgCustomBarcodeSelectOption,
        _ => ""
    };

    /// <summary>
    /// Labels for tax included or tax excluded, taken from the tax settings dialog.
    /// </summary>
    public static string ToUIString(this CalculationMethod method) => method switch
    {
        CalculationMethod.TaxIncluded => Resource.DlgTaxSettingsTaxIncluded,
        CalculationMethod.TaxExcluded => Resource.DlgTaxSettingsTaxExcluded,
        _ => ""
    };

    /// <summary>
    /// Each of the three rounding modes maps to a tax settings dialog label. Unknown modes give an
    /// empty string.
    /// </summary>
    public static string ToUIString(this RoundingMethod method) => method switch
    {
        RoundingMethod.RoundingOff => Resource.DlgTaxSettingsRoundingOff,
        RoundingMethod.RoundingDown => Resource.DlgTaxSettingsRoundDown,
        RoundingMethod.RoundingUp => Resource.DlgTaxSettingsRoundUp,
        _ => ""
    };

    /// <summary>
    /// Only two rounding precisions have labels: FirstDecimalPlace uses the zero-decimals resource,
    /// and ThirdDecimalPlace uses the two-decimals resource. Any other precision gives an empty
    /// string.
    /// </summary>
    public static string ToUIString(this RoundingPrecision method) => method switch
    {
        RoundingPrecision.FirstDecimalPlace => Resource.DlgTaxSettingsNumberOfDecimalZero,
        RoundingPrecision.ThirdDecimalPlace => Resource.DlgTaxSettingsNumberOfDecimalTwo,
        _ => ""
    };

    /// <summary>
    /// Each of the four digit separator characters for the extended settings panel has its own
    /// label.
    /// </summary>
    public static string ToUIString(this SeparatorCharactersId method) => method switch
    {
        SeparatorCharactersId.Comma => Resource.ELblObjPnlExtendedSeparatorComma,
        SeparatorCharactersId.Period => Resource.ELblObjPnlExtendedSeparatorPeriod,
        SeparatorCharactersId.Space => Resource.ELblObjPnlExtendedSeparatorSpace,
        SeparatorCharactersId.Apostrophe => Resource.ELblObjPnlExtendedSeparatorApostrophe,
        _ => ""
    };

    /// <summary>
    /// The two protocol choices get the barcode dialog's JAN/EAN labels. Any other value gives an
    /// empty string.
    /// </summary>
    public static string ToUIString(this ProtocolType method) => method switch
    {
        ProtocolType.JAN13 => Resource.DlgBrcdJAN13EAN13,
        ProtocolType.JAN8 => Resource.DlgBrcdJAN8EAN8,
        _ => ""
    };

    /// <summary>
    /// Print dialog options for collating and reverse order. The combined setting has no resource
    /// of its own and joins the two labels with a slash: if Collate reads "Collate" and Reverse
    /// reads "Reverse Order", the result is "Collate/Reverse Order". The Enum overload has no arm
    /// for this type.
    /// </summary>
    public static string ToUIString(this CollateReverseSetting setting) => setting switch
    {
        CollateReverseSetting.Collate => Resource.DlgPrintCollate,
        CollateReverseSetting.Reverse => Resource.DlgPrintReverseOrder,
        CollateReverseSetting.CollateAndReverse => Resource.DlgPrintCollate + "/" + Resource.DlgPrintReverseOrder,
        _ => ""
    };

    /// <summary>
    /// Media levels from Full to Empty map to the label panel's status texts. Half and NearEmpty
    /// use the half-empty and almost-empty resources. Unknown levels give an empty string.
    /// </summary>
    public static string ToUIString(this MediaStatusType mediaStatusType) => mediaStatusType switch
    {
        MediaStatusType.Full => Resource.ELblLblPnlMediaStatusFull,
        MediaStatusType.Half => Resource.ELblLblPnlMediaStatusHalfEmpty,
        MediaStatusType.Low => Resource.ELblLblPnlMediaStatusLow,
        MediaStatusType.NearEmpty => Resource.ELblLblPnlMediaStatusAlmostEmpty,
        MediaStatusType.Empty => Resource.ELblLblPnlMediaStatusEmpty,
        _ => "",
    };
}
