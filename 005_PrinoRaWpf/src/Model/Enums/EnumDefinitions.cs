/*
 * Small enums shared by the model for alignment, startup, paper defaults, log categories, printer
 * families and shared directories. Every member here takes an implicit value from 0 in declaration
 * order, so inserting a member renumbers all that follow it.
 */
namespace PrinoRa.Wpf.Model.Enums;

public enum AlignmentMode
{
    None,
    Grid,
    Guide,
}

public enum CreatedLbxType
{
    Saved,
    Printed,
}

public enum DatabaseMode
{
    New,
    Edit,
    Open,
}

public enum DefaultPaperSettingType
{
    FromPrinter,
    FromDriverDefault,
    FromLastSetting,
}

public enum GeneralStartUp
{
    Home,
    EditLabel,
}

public enum MessageType
{
    Information,
    Error,
    Caution,
    Question,
}

public enum MiscLogType
{
    HelpOpen,
    ExportCsv,
    ExportLbx,
    ExportAll,
    PtCollectScan,
    PtCollectSave,
    ExportPdz,
    ExportBlf,
    OptionHistoryOn,
    OptionHistoryOff,
    Unsupported,
}

public enum PrintRecordMode
{
    All,
    CurrentRecord,
    MarkedRecordsIncludingHidden,
    MarkedRecordsExcludingHidden,
    Range,
}

/// <summary>
/// _Unknown comes last at 8, so a newly added series placed before it moves _Unknown's number.
/// </summary>
public enum PrinterSeries
{
    PT,
    QL,
    MW,
    PJ,
    RJ,
    TD,
    VC,
    QL2,
    _Unknown,
}

/// <summary>
/// Success is 0, so default(ProgressResult) reads as Success.
/// </summary>
public enum ProgressResult
{
    Success,
    Error,
}

public enum SharedDirType
{
    Printed,
    Template,
    SymbolPreviews,
    ClipartPreviews,
    FramePreviews,
    PrintPreview,
    TransferTemplate,
    CutlinePreview,
    BarcodePreview,
}

public enum StartupCopiesBehavior
{
    ResetToOne,
    RestoreLastValue,
}

public enum TreeNodeType
{
    SYSTEMINFO_ROOT,
    SOFTWAREINFO_ROOT,
    PRINTERDRIVERINFO_ROOT,
    PRINTERSTATUS_ROOT,
    PRINTERDRIVERINFO_PRINTER,
    PRINTERSTATUS_INFO,
}
