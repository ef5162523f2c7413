/*
 * Contract for gathering and sending usage logs. Each Collect method returns a string dictionary
 * of fields for one area: common, label, object, printing, transfer, database edit,
 * firmware-specific or miscellaneous. The Send methods post either such a dictionary or the raw
 * objects the fields come from, and StageLog and StageDatabaseEditLog take a log for later
 * handling, the second one synchronously. Firmware logs can be sent without arguments or from a
 * dictionary such as GeneratePrinterFirmwareLog returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LibLbx;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.Model;

public interface ILogManager
{
    Task SendPrinterFirmwareLog();

    Task SendPrinterFirmwareLogAsync(Dictionary<string, string> firmwareLog);

    Task SendLog(Dictionary<string, string> logInformation);

    Task StageLog(Dictionary<string, string> logInformation, string logCategory);

    Dictionary<string, string> GeneratePrinterFirmwareLog();

    /// <summary>
    /// Its parameters cover those of CollectCommonLog, CollectLabelLog and CollectPrintingLog, plus
    /// the print result.
    /// </summary>
    Task SendPrintLog(ILbx lbx, IPrinter printer, LbxPrintSettings printSettings, PrintResolution resolution, DatabasePrintSettings dbSettings, LoadFileModel loadFile, PrintResult printResult, bool isCopiesEachRecord, int printTotalLength);

    Task SendMiscLog(MiscLogType type);

    Task SendTransferLog(string jobId, string transferKey, ILbx lbx, string transferFilePath, bool isTransferTemplate, bool isShowPrinterFonts, string fileType, int scriptLineCount, LoadFileModel loadFile, string transferResult);

    /// <summary>
    /// serializeCount defaults to 0, so callers without a serialize step may omit it.
    /// </summary>
    void StageDatabaseEditLog(DatabaseMode mode, int rows, int columns, bool isPasteFormattedTable, string result, int serializeCount = 0);

    Dictionary<string, string> CollectCommonLog(IPrinter printer);

    Dictionary<string, string> CollectCommonLogForPrinterLog();

    Dictionary<string, string> CollectLabelLog(DatabasePrintSettings databasePrintSettings, LoadFileModel loadFile, ILbx lbx, LbxPrintSettings printSettings);

    Dictionary<string, string> CollectObjectLog(ILbx lbx);

    Dictionary<string, string> CollectPrintingLog(ILbx lbx, LbxPrintSettings printSettings, PrintResolution resolution, bool isCopiesEachRecord, int printTotalLength);

    Dictionary<string, string> CollectPte6SpecificLog(string result);

    Dictionary<string, string> CollectMiscLog();

    Dictionary<string, string> CollectTransferLog(string jobId, string transferKey, bool isTransferTemplate, string fileType, bool isShowPrinterFonts, int scriptLineCount);

    Dictionary<string, string> CollectDatabaseEditLog(DatabaseMode databaseMode, int row, int column, bool isPasteFormattedTable, string result, int serializeCount);
}
