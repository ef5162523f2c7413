/*
 * Gathers usage and printer data into flat string-to-string dictionaries and passes them to the
 * logger service, which either writes them directly or stages them under a category. The public
 * Send and Stage methods first check the usage-information consent flag and, where needed, that
 * the latest printer name resolves to a printer. They then run on a thread-pool task that calls
 * the Collect methods (common device data, label layout, object counts, print options, screen
 * data, mode and result) and merges the results into one dictionary. Nested details are serialized
 * to JSON so that each value stays a single string. The firmware serial number and version are
 * cached through the application info service and are read from the printer again when the cached
 * entry is missing, incomplete, undated or at least a day old.
 */
using LbxFile;
using LibLbx;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Extension;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

#nullable enable

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Holds no mutable state of its own. The consent flag, the latest printer, the firmware cache and
/// the send dates are all read and written through the injected services.
/// </summary>
public class LogManager : ILogManager
{
    /// <summary>
    /// Supplies the consent flag, the latest printer name and model, the mode and the firmware
    /// cache, and records the date of each successful printer-log send.
    /// </summary>
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly IPrinterFactoryService _printerFactoryService;
    private readonly ILoggerService _loggerService;
    private readonly IAssemblyInfoService _assemblyInfoService;
    private readonly ISystemParameterService _systemParameterService;

    public LogManager(IApplicationInfoService applicationInfoService,
                      IPrinterFactoryService printerFactoryService,
                      ILoggerService loggerService,
                      IAssemblyInfoService assemblyInfoService,
                      ISystemParameterService systemParameterService)
    {
        _applicationInfoService = applicationInfoService;
        _printerFactoryService = printerFactoryService;
        _loggerService = loggerService;
        _assemblyInfoService = assemblyInfoService;
        _systemParameterService = systemParameterService;
    }

    /// <summary>
    /// Returns an already completed task and does no work when the type is Unsupported, when
    /// consent is off, or when no latest printer name resolves to a printer. Otherwise the entries
    /// are staged under the "other" category instead of being written directly.
    /// </summary>
    public Task SendMiscLog(MiscLogType type)
    {
        if (type == MiscLogType.Unsupported)
        {
            return Task.CompletedTask;
        }

        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return Task.CompletedTask;
        }

        var connectedPrinterName = _applicationInfoService.GetLatestPrinterName();

        if (string.IsNullOrEmpty(connectedPrinterName))
        {
            return Task.CompletedTask;
        }

        var connectedPrinter = _printerFactoryService.Get(connectedPrinterName);

        if (connectedPrinter == null)
        {
            return Task.CompletedTask;
        }

        return Task.Run(() =>
        {
            // The misc type name is stored under its own key, and the common device entries and
            // screen entries are merged in after it.
            var logInfo = new Dictionary<string, string>
            {
                ["winpte6.misc"] = type.ToString()
            };

            var commonLog = CollectCommonLog(connectedPrinter);
            var miscLog = CollectMiscLog();

            logInfo.Merge(commonLog);
            logInfo.Merge(miscLog);

            if (logInfo.Any())
            {
                StageLog(logInfo, "other");
            }
        });
    }

    /// <summary>
    /// Gated by NeedSendLog rather than by the consent flag. Reads the printer's raw firmware
    /// information, parses it as INI lines and writes the resulting entries through the logger.
    /// </summary>
    public Task SendPrinterLog()
    {
        if (!_applicationInfoService.NeedSendLog())
        {
            return Task.CompletedTask;
        }

        var printerName = _applicationInfoService.GetLatestPrinterName();

        if (string.IsNullOrEmpty(printerName))
        {
            return Task.CompletedTask;
        }

        return Task.Run(async () =>
        {
            var printer = _printerFactoryService.Get(printerName);

            if (printer == null)
            {
                return;
            }

            // The bytes are decoded as UTF-8. This happens before the try block, so an exception
            // from the printer call here is not swallowed and faults the returned task.
            var firmwareInformation = Encoding.UTF8.GetString(printer.GetFirmwareInformationString());

            try
            {
                if (string.IsNullOrEmpty(firmwareInformation))
                {
                    return;
                }

                // The firmware text is split on CRLF line breaks before its key/value pairs are
                // parsed.
                var iniEntries = IniUtil.ParseIniString(firmwareInformation, "\r\n", true);

                await _loggerService.WriteLog(iniEntries).ConfigureAwait(false);
                // Reached only when WriteLog completes without throwing. A failed write leaves the
                // recorded success date unchanged.
                _applicationInfoService.UpdatePrinterSendLogSuccessDate();
            }
            catch { /* do nothing as usual */ }
        });
    }

    /// <summary>
    /// Runs only when consent is on and IsSentPrinterLogBeforeToday returns true. Sends the
    /// firmware entries merged with the two application-name entries.
    /// </summary>
    public Task SendPrinterFirmwareLog()
    {
        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return Task.CompletedTask;
        }

        if (!_applicationInfoService.IsSentPrinterLogBeforeToday())
        {
            return Task.CompletedTask;
        }

        return Task.Run(async () =>
        {
            // When there is no resolvable printer this dictionary is empty, and the log then
            // carries only the application-name entries.
            var firmwareLog = GeneratePrinterFirmwareLog();
            var commonLog = CollectCommonLogForPrinterLog();
            firmwareLog.Merge(commonLog);

            await SendPrinterFirmwareLogAsync(firmwareLog).ConfigureAwait(false);
        });
    }

    /// <summary>
    /// Checks consent again because it is public and can be called directly. It has no try block,
    /// so an exception from WritePrinterFirmwareLog reaches the awaiting caller and the success
    /// date is not updated.
    /// </summary>
    public async Task SendPrinterFirmwareLogAsync(Dictionary<string, string> firmwareLog)
    {
        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return;
        }

        await _loggerService.WritePrinterFirmwareLog(firmwareLog);
        _applicationInfoService.UpdatePrinterSendLogSuccessDate();
    }

    /// <summary>
    /// The printer and the settings come from the caller, so the only gate is consent. All six
    /// collectors run on the thread-pool task and their output is merged into one dictionary.
    /// </summary>
    public Task SendPrintLog(ILbx lbx, IPrinter printer, LbxPrintSettings printSettings, PrintResolution resolution, DatabasePrintSettings dbSettings, LoadFileModel loadFile, PrintResult printResult, bool isCopiesEachRecord, int printTotalLength)
    {
        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return Task.CompletedTask;
        }

        return Task.Run(async () =>
        {
            var logInfo = new Dictionary<string, string>();

            var commonLog = CollectCommonLog(printer);
            var labelLog = CollectLabelLog(dbSettings, loadFile, lbx, printSettings);
            var objectLog = CollectObjectLog(lbx);
            var printingLog = CollectPrintingLog(lbx, printSettings, resolution, isCopiesEachRecord, printTotalLength);
            // A null print result passes null, and the error-code key is then left out of the
            // specific log.
            var specificLog = CollectPte6SpecificLog(printResult?.Code.ToString());
            var miscLog = CollectMiscLog();

            logInfo.Merge(commonLog, labelLog, objectLog, printingLog, specificLog, miscLog);

            if (logInfo.Any())
            {
                // SendLog checks consent again and swallows write failures, so this await does not
                // throw because of the logger.
                await SendLog(logInfo);
            }
        });
    }

    /// <summary>
    /// Returns a fresh empty dictionary in every failure case, so callers can merge the result
    /// without a null check. On success it returns the parsed dictionary itself.
    /// </summary>
    public Dictionary<string, string> GeneratePrinterFirmwareLog()
    {
        var firmwareInformation = new Dictionary<string, string>();

        var connectedPrinterName = _applicationInfoService.GetLatestPrinterName();

        if (string.IsNullOrEmpty(connectedPrinterName))
        {
            return firmwareInformation;
        }

        var connectedPrinter = _printerFactoryService.Get(connectedPrinterName);
        if (connectedPrinter == null)
        {
            return firmwareInformation;
        }

        var firmwareLog = IniUtil.ParseIniString(Encoding.UTF8.GetString(connectedPrinter.GetFirmwareInformationString()), "\r\n", true);

        if (firmwareLog == null || firmwareLog.Count == 0)
        {
            return firmwareInformation;
        }

        return firmwareLog;
    }

    /// <summary>
    /// Skips the write when consent is off or when there is nothing to send. Write exceptions are
    /// caught inside the task, so the returned task never faults because of the logger.
    /// </summary>
    public Task SendLog(Dictionary<string, string> logInformation)
    {
        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return Task.CompletedTask;
        }

        if (logInformation == null || logInformation.Count == 0)
        {
            return Task.CompletedTask;
        }

        return Task.Run(async () =>
        {
            try
            {
                await _loggerService.WriteLog(logInformation).ConfigureAwait(false);
            }
            catch { }
        });
    }

    /// <summary>
    /// Makes no consent check of its own. The callers in this class that stage logs check consent
    /// before they get here.
    /// </summary>
    public Task StageLog(Dictionary<string, string> logInformation, string logCategory)
    {
        if (logInformation == null || logInformation.Count == 0 || string.IsNullOrEmpty(logCategory))
        {
            return Task.CompletedTask;
        }

        return Task.Run(async () =>
        {
            try
            {
                // The staging task is awaited here, and exceptions thrown while staging are
                // swallowed so logging never disturbs the caller.
                await _loggerService.StageLog(logInformation, logCategory).ConfigureAwait(false);
            }
            catch { }
        });
    }
    /// <summary>
    /// Maps the printer ID's series to a media-type label. For example, a PT-series ID gives
    /// "Label", and VC gives "RollCassette". Series with no media name, and unknown series, give an
    /// empty string.
    /// </summary>
    private string GetMediaTypeValue(int printerID)
    {
        return PrinterUtil.GetPrinterSeries(printerID) switch
        {
            PrinterSeries.PT => "Label",
            PrinterSeries.QL => "Roll",
            PrinterSeries.MW => "",
            PrinterSeries.PJ => "",
            PrinterSeries.RJ => "",
            PrinterSeries.TD => "",
            PrinterSeries.VC => "RollCassette",
            PrinterSeries.QL2 => "Roll",
            PrinterSeries._Unknown => "",
            _ => "",
        };
    }

    /// <summary>
    /// Files of type Other whose summary app name equals this assembly's name, or contains a match
    /// for the version pattern (major version 6 followed by three numeric parts), are reported as
    /// SavedLabel. NewFromCurrentLabel is reported as New, and every other type is reported by its
    /// own name.
    /// </summary>
    private string GetLabelEditSource(LoadFileModel loadFile, ILbx lbx)
    {
        if (loadFile.FileType == LoadFileType.Other)
        {
            string appName = lbx.GetSummaryInformation().AppName;
            var patternPath = @"P-touch Editor 6\.\d+\.\d\.\d Windows";
            if (appName == _assemblyInfoService.AssemblyName ||
                Regex.IsMatch(appName, patternPath))
            {
                return LoadFileType.SavedLabel.ToString();
            }
            return loadFile.FileType.ToString();
        }
        if (loadFile.FileType == LoadFileType.NewFromCurrentLabel)
        {
            return LoadFileType.New.ToString();
        }
        return loadFile.FileType.ToString();
    }

    /// <summary>
    /// Returns an empty dictionary when lbx is null. The content category and content ID are added
    /// only for templates.
    /// </summary>
    public Dictionary<string, string> CollectLabelLog(DatabasePrintSettings? databasePrintSettings, LoadFileModel loadFile, ILbx lbx, LbxPrintSettings? printSettings)
    {
        var dict = new Dictionary<string, string>();

        if (lbx == null)
        {
            return dict;
        }

        if (loadFile != null && loadFile.FileType == LoadFileType.Template)
        {
            dict["label.contentcategory"] = loadFile.ContentCategoryId;
            dict["label.contentname"] = loadFile.ContentId;
        }

        // Each table is replaced by its cells, so merge settings inside tables are counted. A null
        // cell list adds nothing. This is a deferred query, so the object list is enumerated again
        // by each of the two counts below.
        var targetObjects = lbx.GetPtObjects()
            .SelectMany(x =>
            {
                if (x is ITableObj table)
                {
                    return table.GetAllCellObjects() ?? [];
                }
                return [x];
            });
        // Counts distinct non-empty merge field styles. For example, three objects with styles
        // "A", "A" and "B" give 2.
        int numMergeFieldStyle = targetObjects
            .Select(x => x.GetDbMergeProperty().MergeFieldStyle)
            .Where(x => !string.IsNullOrEmpty(x))
            .Distinct()
            .Count();
        int numIsDbMerge = targetObjects
            .Count(x => x.IsDbMerge);
        // A count of zero is logged as an empty string rather than "0".
        dict["label.database.col"] = numMergeFieldStyle > 0 ? numMergeFieldStyle.ToString() : "";
        dict["label.database.mergefield.count"] = numIsDbMerge > 0 ? numIsDbMerge.ToString() : "";


        // Counts the records whose copy count is non-zero. The value is empty when no database
        // settings are passed, as on the transfer path.
        dict["label.database.row"] = databasePrintSettings?.CopiesPerRecord.Count(x => x != 0).ToString() ?? "";
        // The extension is taken without its dot and in upper case, so "data.csv" gives "CSV".
        dict["label.database.source"] = Path.GetExtension(lbx.DatabaseFileName).TrimStart('.').ToUpperInvariant();

        dict["label.editsource"] = GetLabelEditSource(loadFile, lbx);

        // Prefers the job name's extension, falls back to the loaded file's extension, and finally
        // to "LBX".
        string fileExtension = Path.GetExtension(printSettings?.JobName ?? "").TrimStart('.').ToUpperInvariant();
        string fileExtensionAlternative = Path.GetExtension(loadFile.FilePath).TrimStart('.').ToUpperInvariant();
        dict["label.file.extension"] = string.IsNullOrWhiteSpace(fileExtension)
            ? (string.IsNullOrWhiteSpace(fileExtensionAlternative) ? "LBX" : fileExtensionAlternative)
            : fileExtension;

        Rectangle sheetRect = Rectangle.Empty;
        // GetSheetRect fills the rectangle through the ref argument. The length is taken along the
        // feed axis: the height when the label is portrait, the width otherwise. It is then
        // rounded in millimetres.
        lbx.GetSheetRect(ref sheetRect, true);
        double length = UnitConverter.GetRoundMmValueForDisplay(lbx.IsPortrait ? sheetRect.Height : sheetRect.Width);
        dict["label.length"] = length.ToString();

        dict["label.lengthtype"] = lbx.IsAutoLength ? "Auto" : "Fixed";

        // The margin is read on the same axis as the length: the top margin for portrait labels,
        // the left margin otherwise.
        double margin = UnitConverter.GetRoundMmValueForDisplay(lbx.IsPortrait ? lbx.GetLayoutSheet().TopMargin : lbx.GetLayoutSheet().LeftMargin);
        dict["label.margin"] = margin.ToString();

        dict["label.mediacolor"] = lbx.CurrentMediaColor?.Name ?? "";

        dict["label.mediaid"] = lbx.MediaId.ToString();

        string mediaName = lbx.GetMediaName();
        // The media name is passed through RemoveSpaceForMediaName before it is logged.
        dict["label.medianame"] = LogDataUtil.RemoveSpaceForMediaName(mediaName);

        dict["label.mediatype"] = GetMediaTypeValue(lbx.CurrentPrinterId);

        dict["label.orientation"] = lbx.IsPortrait ? "Portrait" : "Landscape";

        // label.margin.detail
        var marginDetail = (
            UnitConverter.GetRoundMmValueForDisplay(lbx.GetLayoutSheet().LeftMargin),
            UnitConverter.GetRoundMmValueForDisplay(lbx.GetLayoutSheet().TopMargin),
            UnitConverter.GetRoundMmValueForDisplay(lbx.GetLayoutSheet().BottomMargin),
            UnitConverter.GetRoundMmValueForDisplay(lbx.GetLayoutSheet().RightMargin)
        );
        dict["label.margin.detail"] = JsonSerializer.Serialize(marginDetail);

        return dict;
    }

    /// <summary>
    /// Uses the cached firmware entry for the latest printer unless it has no entry, lacks a serial
    /// number or version, lacks a parseable received date, or is at least a whole day old. In any
    /// of those cases it reads the printer again.
    /// </summary>
    private (string serialNumber, string firmwareVersion) GetLatestFirmwareInfo()
    {
        var latestPrinterName = _applicationInfoService.GetLatestPrinterName();
        var savedFirmwareInfo = _applicationInfoService.GetLatestFirmwareInfo(latestPrinterName);

        bool needScan = false;

        if (savedFirmwareInfo == null)
        {
            needScan = true;
        }
        else if (string.IsNullOrEmpty(savedFirmwareInfo.Contents?.GetValueOrDefault("SerialNumber", null)) ||
            string.IsNullOrEmpty(savedFirmwareInfo.Contents?.GetValueOrDefault("FirmwareVersion", null)))
        {
            needScan = true;
        }
        else if (!string.IsNullOrEmpty(savedFirmwareInfo.ReceivedDate) &&
            DateTime.TryParse(savedFirmwareInfo.ReceivedDate, out var receivedDate))
        {
            // TimeSpan.Days counts whole days only. For example, a date received at 23:00 and
            // checked at 08:00 the next day is 9 hours old, so Days is 0 and no scan is made.
            needScan = (DateTime.Now - receivedDate).Days > 0;
        }
        else
        {
            needScan = true;
        }

        if (needScan)
        {
            var firmwareLog = GeneratePrinterFirmwareLog();
            var modelName = _applicationInfoService.GetLatestPrinterModelName();

            // The key names differ by model, so they are looked up from the latest model name. A
            // missing key gives an empty string.
            var serialNumber = firmwareLog.GetValueOrDefault(PrinterUtil.SerialNumberKeyInFirmwareInfo(modelName), "");
            var firmwareVersion = firmwareLog.GetValueOrDefault(PrinterUtil.FirmwareVersionKeyInFirmwareInfo(modelName), "");

            var firmwareInfo = new Dictionary<string, string>
            {
                ["SerialNumber"] = serialNumber,
                ["FirmwareVersion"] = firmwareVersion
            };

            // The entry is written even when the values are empty. Because the checks above treat
            // empty values as missing, an empty value makes the next call scan again.
            _applicationInfoService.AddOrChangeLatestFirmwareInfo(latestPrinterName, firmwareInfo);

            return (serialNumber, firmwareVersion);
        }

        // Reached only when both cached values are non-empty and the received date is less than a
        // day old.
        return (
            savedFirmwareInfo.Contents.GetValueOrDefault("SerialNumber", null),
            savedFirmwareInfo.Contents.GetValueOrDefault("FirmwareVersion", null)
        );
    }

    /// <summary>
    /// Each call runs the full cache check and may read the printer. A print log calls it twice:
    /// once through CollectCommonLog and once through CollectPrintingLog.
    /// </summary>
    public string GetPrinterFirmwareVersion()
    {
        return GetLatestFirmwareInfo().firmwareVersion;
    }

    public string GetPrinterSerialNumber()
    {
        return GetLatestFirmwareInfo().serialNumber;
    }

    /// <summary>
    /// Returns an empty dictionary for a null printer. Otherwise it returns the application name,
    /// the connection type worked out from the port string, the model name and the serial number,
    /// which falls back to an empty string.
    /// </summary>
    public Dictionary<string, string> CollectCommonLog(IPrinter printer)
    {
        var dict = new Dictionary<string, string>();

        if (printer == null)
        {
            return dict;
        }

        var serialNumber = GetPrinterSerialNumber();

        var deviceType = PrinterUtil.IdentifyConnectedType(printer?.PrinterInfo.Port ?? "").ToString();

        // Removes a fixed prefix from the model string so that only the model part is logged.
        var deviceModelName = (printer?.PrinterInfo.Model ?? "").Replace("Brother ", "");

        return new Dictionary<string, string>
        {
            { "common.appName", _assemblyInfoService.AppName },
            { "common.device.connectionType", deviceType },
            { "common.device.name", deviceModelName },
            { "common.device.serialNo", serialNumber ?? ""}
        };
    }

    /// <summary>
    /// The firmware log's common part carries only application-name entries and no device entries.
    /// </summary>
    public Dictionary<string, string> CollectCommonLogForPrinterLog()
    {
        return new Dictionary<string, string>
        {
            { "common.appName", _assemblyInfoService.AppName },
            { "es_app_name", "P-touch Editor" }
        };
    }

    /// <summary>
    /// Returns an empty dictionary for a null label. Otherwise it logs per-type counts from
    /// CountAllObjects and JSON breakdowns from the extension counters over the same object
    /// collection, which is indexed by ObjectType.
    /// </summary>
    public Dictionary<string, string> CollectObjectLog(ILbx? lbx)
    {
        var log = new Dictionary<string, string>();

        if (lbx == null)
        {
            return log;
        }

        var allObjs = lbx.ListAllObjects();
        var counts = allObjs.CountAllObjects();

        // object.arrangetext
        log["object.arrangetext"] = counts[ObjectType.Arrange].ToString();

        // object.barcode
        log["object.barcode"] = counts[ObjectType.Barcode].ToString();

        // object.barcode.type
        var barcodeTypes = allObjs.CountBarcodeProtocols();
        log["object.barcode.type"] = JsonSerializer.Serialize(barcodeTypes);

        // object.barcode.misc
        var barcodeMisc = allObjs.CollectBarcodeInfoMisc();
        // Unlike the other breakdowns, which are always written even when empty, the barcode misc
        // entry appears only when at least one item was collected.
        if (barcodeMisc.Count > 0)
        {
            log["object.barcode.misc"] = JsonSerializer.Serialize(barcodeMisc);
        }

        // object.cable
        log["object.cable"] = counts[ObjectType.CableLabel].ToString();

        // Only the first object in this list is inspected by CollectCableObjectLog.
        var cableObjs = allObjs[ObjectType.CableLabel];
        log.Merge(CollectCableObjectLog(cableObjs));

        // object.calendar
        log["object.calendar"] = counts[ObjectType.Calendar].ToString();

        // object.clipart
        log["object.clipart"] = (counts[ObjectType.Pict] + counts[ObjectType.Clipart]).ToString();

        // object.clipart.category
        var clipartCategories = allObjs.CountClipartCategory();
        log["object.clipart.category"] = JsonSerializer.Serialize(clipartCategories);

        // object.common.lock
        log["object.common.lock"] = PtObjUtil.CountLockedObjects(lbx).ToString();

        // object.frame
        log["object.frame"] = counts[ObjectType.Frame].ToString();

        // object.frame.category
        var frameCategories = allObjs.CountFrameCategories();
        log["object.frame.category"] = JsonSerializer.Serialize(frameCategories);

        // object.group
        log["object.group"] = counts[ObjectType.Group].ToString();

        // object.image
        log["object.image"] = counts[ObjectType.Image].ToString();

        // object.image.extension
        var imageExt = allObjs.CountBitmapExtension();
        log["object.image.extension"] = JsonSerializer.Serialize(imageExt);

        // object.image.rotate
        var imageRot = allObjs.CountBitmapRotation();
        log["object.image.rotate"] = JsonSerializer.Serialize(imageRot);

        // object.shape
        log["object.shape"] = (counts[ObjectType.Rect] + counts[ObjectType.Poly]).ToString();

        // object.shape.rotate
        var shapeRot = allObjs.CountShapeRotation();
        log["object.shape.rotate"] = JsonSerializer.Serialize(shapeRot);

        // object.shape.type
        var shapeTypes = allObjs.CountShapeType();
        log["object.shape.type"] = JsonSerializer.Serialize(shapeTypes);

        // object.table
        log["object.table"] = counts[ObjectType.Table].ToString();

        // object.table.cell
        var tableCells = lbx.CountObjectsInsideTable();
        log["object.table.cell"] = JsonSerializer.Serialize(tableCells);

        // object.text
        log["object.text"] = counts[ObjectType.Text].ToString();

        // object.text.rotate
        var textRot = allObjs.CountTextRotation();
        log["object.text.rotate"] = JsonSerializer.Serialize(textRot);

        // object.text.type
        var textTypes = allObjs.CountTextEffect();
        log["object.text.type"] = JsonSerializer.Serialize(textTypes);

        // object.textdirection
        var textDirs = allObjs.CountTextDirection();
        log["object.textdirection"] = JsonSerializer.Serialize(textDirs);

        // object.textkumimoji
        var kumi = allObjs.CountTextKumimoji();
        log["object.textkumimoji"] = kumi.ToString();

        // object.font
        var fonts = allObjs.CountTextFontname();
        log["object.font"] = JsonSerializer.Serialize(fonts);

        // object.timestamp
        log["object.timestamp"] = counts[ObjectType.DateTime].ToString();

        // object.timestamp.format
        var tsFormats = allObjs.CountDateTimeFormat();
        log["object.timestamp.format"] = JsonSerializer.Serialize(tsFormats);

        // connected fields
        var connectedFieldNames = lbx.GetDatabaseFields().Where(f => f.IsJoinedField).Select(f => f.FieldName).ToList();

        var cf = allObjs.CountConnectedField(connectedFieldNames);
        log["object.arrangetext.connectedfield"] = cf[ObjectType.Arrange].ToString();
        log["object.text.connectedfield"] = cf[ObjectType.Text].ToString();
        log["object.barcode.connectedfield"] = cf[ObjectType.Barcode].ToString();

        // linkedobject
        var linkedObjdict = allObjs.CountLinkedObjectParent();
        // The total is the sum of the per-parent counts. For example, counts of 2 and 1 log "3",
        // and the per-parent map itself is logged as JSON.
        log["object.linkedobject"] = linkedObjdict.Sum(x => x.Value).ToString();
        log["object.linkedobject.parent"] = JsonSerializer.Serialize(linkedObjdict);

        // linkedobject.relationship
        var linkedObjrelDict = allObjs.CountLinkedObjectRelationship();
        log["object.linkedobject.relationship"] = JsonSerializer.Serialize(linkedObjrelDict);

        return log;
    }

    /// <summary>
    /// Returns an empty dictionary when lbx is null. printSettings is dereferenced without a check,
    /// so it must be non-null. The cut options are logged as lowercase "true" or "false", and the
    /// total page count is always "1".
    /// </summary>
    public Dictionary<string, string> CollectPrintingLog(ILbx lbx, LbxPrintSettings printSettings, PrintResolution resolution, bool isCopiesEachRecord, int printTotalLength)
    {
        if (lbx == null)
        {
            return [];
        }

        string firmwareVersion = GetLatestFirmwareInfo().firmwareVersion;
        // Reads the firmware version through the same daily cache that the common log uses.
        double totalPrintingLengthMM = UnitConverter.GetRoundMmValueForDisplay(printTotalLength);

        return new Dictionary<string, string>()
        {
            ["printing.copies"]                           = printSettings.Copies.ToString(),
            ["printing.cutoption.pause_to_cut"]           = printSettings.CutOption.CanPauseToCut.ToString().ToLowerInvariant(),
            ["printing.cutoption.autocut"]                = printSettings.CutOption.CanAutoCut.ToString().ToLowerInvariant(),
            ["printing.cutoption.chain"]                  = printSettings.CutOption.CanChainPrint.ToString().ToLowerInvariant(),
            ["printing.cutoption.halfcut"]                = printSettings.CutOption.CanHalfCut.ToString().ToLowerInvariant(),
            ["printing.cutoption.mirror_printing"]        = printSettings.CutOption.CanFlipHorizontal.ToString().ToLowerInvariant(),
            ["printing.cutoption.specialtape"]            = printSettings.CutOption.CanNotCutForSpecialTape.ToString().ToLowerInvariant(),
            ["printing.firmware.version"]                 = firmwareVersion,
            ["printing.printquality"]                     = LogDataUtil.ConvertPrintQualityToLogData(resolution),
            ["printing.totallength"]                      = totalPrintingLengthMM.ToString(),
            ["printing.totalpages"]                       = "1",
            ["printing.numbering.count"]                  = printSettings.NumberingCount.ToString(),
            ["printing.option.misc"]                      = JsonSerializer.Serialize(new Dictionary<string, string>
                                                            {
                                                                { "priorityonquality", GetBoolString(printSettings.IsPrintQualityPriority) },
                                                                { "copieseachrecord",  GetBoolString(isCopiesEachRecord) },
                                                            })
        };
    }

    /// <summary>
    /// The mode is always logged. The error code is added only when a result string is given.
    /// </summary>
    public Dictionary<string, string> CollectPte6SpecificLog(string? result)
    {
        var dict = new Dictionary<string, string>
        {
            ["winpte6.mode"] = _applicationInfoService.GetMode().ToString(),
        };
        if (result != null)
        {
            dict.Add("winpte6.error.code", result);
        }
        return dict;
    }
    /// <summary>
    /// Reports the OS bitness and the screen size scaled by the display factor and truncated. For
    /// example, 1536×864 at scale 1.25 gives the bounds "{0, 0}, {1920, 1080}".
    /// </summary>
    public Dictionary<string, string> CollectMiscLog()
    {
        var win64 = _systemParameterService.Is64BitOS();

        var scale = _systemParameterService.DisplayScale();
        var size = _systemParameterService.PrimaryScreenSize();
        var width = (int)(size.Width * scale);
        var height = (int)(size.Height * scale);

        var dict = new Dictionary<string, string>();
        dict["misc.common.terminal.osBitType"] = win64 ? "64" : "32";
        dict["misc.common.terminal.screen.bounds"] = "{0, 0}, {" + width.ToString() + ", " + height.ToString() + "}";
        dict["misc.common.terminal.screen.scale"] = scale.ToString();

        return dict;
    }

    /* private parts */

    private Dictionary<string, string> CollectCableObjectLog(List<IPtObj> ptObjs)
    {
        // Logs details for the first object only, and only when it is a cable object. An empty
        // list or a non-cable first object adds nothing.
        var log = new Dictionary<string, string>();

        // Any exception clears the entries gathered so far, so the cable part of the log is either
        // complete or absent.
        try
        {

            if (ptObjs.FirstOrDefault() is ICableObj cableObj)
            {
                var prop = cableObj.GetProperties();
                switch (prop.Type)
                {
                    case CableType.General:
                        log["object.cable.type"] = "General";
                        log["object.cable.general.orientation"] = prop.GeneralData.IsVertical ? "Vertical" : "Horizontal";
                        break;

                    case CableType.Faceplate:
                        log["object.cable.type"] = "Faceplate";
                        log["object.cable.faceplate.blocks"] = prop.FacePlateData.BlockCount.ToString();
                        log["object.cable.faceplate.orientation"] = prop.FacePlateData.IsVertical ? "Vertical" : "Horizontal";
                        break;

                    case CableType.Wrap:
                        log["object.cable.type"] = "CableWrap";
                        // The wrap counts as vertical when its angle is a multiple of 180. For
                        // example, 0 and 180 are vertical and 90 is horizontal.
                        bool isVertical = cableObj.GetPosProperty().Angle % 180 == 0;
                        log["object.cable.cablewrap.layout"] = isVertical ? "Vertical" : "Horizontal";
                        if (isVertical)
                        {
                            // The unit and its value are logged only for the vertical layout.
                            // Diameter uses the stored diameter, AWG uses the gauge number, and
                            // the other units use the object's width in millimetres.
                            log["object.cable.cablewrap.unit"] = prop.WrapData.UnitOfMeasure switch
                            {
                                UomType.Dia    => "CableDiameter",
                                UomType.LEN=> "CableCircumference",
                                UomType.CAT5_6        => "CAT5/6",
                                UomType.CAT6e        => "CAT6A",
                                UomType.COAX        => "COAX",
                                UomType.AWG         => "AWG",
                                _                   => "Undefined"
                            };
                            log["object.cable.cablewrap.value"] = prop.WrapData.UnitOfMeasure switch
                            {
                                UomType.Dia    => GetValueDisplayUnitString(prop.WrapData.Diameter),
                                UomType.LEN=> GetValueDisplayUnitString(cableObj.Position.Width),
                                UomType.CAT5_6        => GetValueDisplayUnitString(cableObj.Position.Width),
                                UomType.CAT6e        => GetValueDisplayUnitString(cableObj.Position.Width),
                                UomType.COAX        => GetValueDisplayUnitString(cableObj.Position.Width),
                                UomType.AWG         => prop.WrapData.Awg.ToString(),
                                _                   => "Undefined"
                            };
                        }
                        log["object.cable.cablewrap.repeattext"] = GetBoolString(prop.WrapData.Repeat);
                        break;

                    case CableType.Flag:
                        log["object.cable.type"] = "CableFlag";
                        log["object.cable.cableflag.length"] = GetValueDisplayUnitString(prop.FlagData.FlagLength);
                        log["object.cable.cableflag.diameter"] = GetValueDisplayUnitString(prop.FlagData.Diameter);
                        // The zero-based layout value is logged as one-based, so 0 becomes "1".
                        log["object.cable.cableflag.layout"] = ((int) prop.FlagData.Layout + 1).ToString();
                        break;

                    case CableType.Patchpanel:
                        log["object.cable.type"] = "PatchPanel";
                        log["object.cable.patchpanel.type"] = prop.PatchPanelData.UIType.ToString();
                        log["object.cable.patchpanel.length"] = GetValueDisplayUnitString(prop.PatchPanelData.BlockLength);
                        log["object.cable.patchpanel.blocks"] = prop.PatchPanelData.BlockCount.ToString();
                        // Multipliers are stored in tenths. When all values are the same, one
                        // ratio is logged: [10, 10] gives "1.0". Otherwise the distinct values are
                        // sorted: [15, 10, 15] gives "1.0,1.5". An empty array throws on First(),
                        // and the catch block then clears the cable log.
                        if (prop.PatchPanelData.Multipliers.Length == 1 ||
                            new HashSet<int>(prop.PatchPanelData.Multipliers).Count == 1) // all same multipliers
                        {
                            log["object.cable.patchpanel.blockratio"] = (prop.PatchPanelData.Multipliers.First()/10.0).ToString("0.0");
                        }
                        else
                        {
                            log["object.cable.patchpanel.blockratio"] = string.Join(",",
                                prop.PatchPanelData.Multipliers.Distinct().OrderBy(m=>m).Select(m => (m / 10.0).ToString("0.0")));
                        }
                        log["object.cable.patchpanel.orientation"] = prop.PatchPanelData.IsVertical ? "Vertical" : "Horizontal";
                        break;

                    case CableType.Punchdown:
                        log["object.cable.type"] = "PunchDownBlock";
                        log["object.cable.punchdownblock.width"] = GetValueDisplayUnitString(cableObj.Position.Width);
                        log["object.cable.punchdownblock.block"] = prop.PunchDownData.BlockType.ToString();
                        log["object.cable.punchdownblock.sequence"] = prop.PunchDownData.Sequence.ToString();
                        log["object.cable.punchdownblock.startvalue"] = prop.PunchDownData.StartValue.ToString();
                        break;

                    case CableType.Diecutflaglabel:
                        log["object.cable.type"] = "DieCutFlag";
                        log["object.cable.diecutflag.layout"] = ((int) prop.DiecutFlagLabelData.Layout + 1).ToString();
                        break;

                    case CableType.Selflami:
                        log["object.cable.type"] = "SelfLaminating";
                        break;

                    case CableType.Heatshrink:
                        log["object.cable.type"] = "HeatShrinkTube";
                        break;

                    case CableType.Pvctube:
                        log["object.cable.type"] = "PVCTube";
                        break;
                }
            }
        }
        catch
        {
            log.Clear();
        }
        return log;
    }


    /// <summary>
    /// Converts LBX units to millimetres and rounds to the given number of digits, which by default
    /// means whole millimetres.
    /// </summary>
    private string GetValueDisplayUnitString(int value, int digits = 0)
    {
        return Math.Round(UnitConverter.ToMmFromLbxUnit(value), digits).ToString();
    }

    /// <summary>
    /// Gives fixed lowercase text regardless of culture, unlike bool.ToString().
    /// </summary>
    private string GetBoolString(bool value)=> value ? "true" : "false";

    /* For Transfer log */
    public Dictionary<string, string> CollectTransferLog(string jobId, string transferKey, bool isTransferTemplate, string fileType, bool isShowPrinterFonts, int scriptLineCount)
    {
        // The file-type entry is a one-key JSON object built by string concatenation. For example,
        // "lbx" gives {"lbx":1}. The transition path records whether the transfer started from
        // label editing or from home.
        return new Dictionary<string, string>
        {
            ["transfer.jobid"]                      = jobId,
            ["transfer.file.extension"]             = "{\"" + fileType + "\":1}",
            ["transfer.template.key"]               = transferKey,
            ["winpte6.transition.path"]             = isTransferTemplate ? "transfer_editlabel" : "transfer_home",
            ["winpte6.transfer.option.misc"]        = JsonSerializer.Serialize(new Dictionary<string, string>()
                                                    {
                                                        { "ShowPrinterFonts", GetBoolString(isShowPrinterFonts) }
                                                    }),
            ["transfer.template.misc"]              = JsonSerializer.Serialize(new Dictionary<string, string>
                                                    {
                                                        { "FeatherScript", $"{scriptLineCount}" },
                                                    }),
        };
    }

    /// <summary>
    /// Needs consent and a latest printer that resolves. Label and object entries are added only
    /// for the file types "lbx" and "lbxs", compared case-sensitively.
    /// </summary>
    public Task SendTransferLog(string jobId, string transferKey, ILbx lbx,  string transferFilePath, bool isTransferTemplate, bool isShowPrinterFonts, string fileType, int scriptLineCount, LoadFileModel loadFile, string transferResult)
    {
        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return Task.CompletedTask;
        }

        var connectedPrinterName = _applicationInfoService.GetLatestPrinterName();
        if (string.IsNullOrEmpty(connectedPrinterName))
        {
            return Task.CompletedTask;
        }

        var connectedPrinter = _printerFactoryService.Get(connectedPrinterName);
        if (connectedPrinter == null)
        {
            return Task.CompletedTask;
        }

        return Task.Run(() =>
        {
            var logInfo = new Dictionary<string, string>();

            logInfo.Merge(
                CollectTransferLog(jobId, transferKey, isTransferTemplate, fileType, isShowPrinterFonts, scriptLineCount),
                CollectCommonLog(connectedPrinter)
            );
            if (fileType == "lbx" || fileType == "lbxs")
            {
                // For a non-template transfer the file path is wrapped as type Other, so its edit
                // source is decided from the label's app name.
                var tLoadFile= isTransferTemplate ? loadFile : new LoadFileModel(LoadFileType.Other, transferFilePath);
                logInfo.Merge(
                    CollectLabelLog(null, tLoadFile, lbx, null),
                    CollectObjectLog(lbx)
                );
            }
            logInfo.Merge(
                CollectMiscLog(),
                CollectPte6SpecificLog(transferResult)
            );

            if (logInfo.Any())
            {
                SendLog(logInfo);
            }
        });
    }

    /// <summary>
    /// Runs synchronously on the calling thread. Needs consent and a resolvable latest printer, and
    /// any exception while collecting is swallowed before the log is staged under "databaseEdit".
    /// </summary>
    public void StageDatabaseEditLog(DatabaseMode mode, int rows, int columns, bool isPasteFormattedTable, string result, int serializeCount)
    {
        if (!_applicationInfoService.GetAllowSendUsageInfomation())
        {
            return;
        }

        var printerName = _applicationInfoService.GetLatestPrinterName();
        if (string.IsNullOrEmpty(printerName))
        {
            return;
        }

        var printer = _printerFactoryService.Get(printerName);
        if (printer == null)
        {
            return;
        }

        try
        {
            var log = CollectDatabaseEditLog(mode, rows, columns, isPasteFormattedTable, result,serializeCount);
            log.Merge(CollectCommonLog(printer));

            StageLog(log, "databaseEdit");
        }
        catch { }
    }

    /// <summary>
    /// The row and column counts are added only in New mode. The other entries are logged in every
    /// mode.
    /// </summary>
    public Dictionary<string, string> CollectDatabaseEditLog(DatabaseMode mode, int rows, int columns, bool isPasteFormattedTable, string result, int serializeCount)
    {
        var dict = new Dictionary<string, string>
        {
            ["winpte6.database.mode"]               = mode.ToString(),
            ["winpte6.database.misc"]               = JsonSerializer.Serialize(new Dictionary<string, string>
                                                    {
                                                        { "pasteformattedtable", GetBoolString(isPasteFormattedTable) }
                                                    }),
            ["winpte6.database.result"]             = result,
            ["winpte6.database.serialize.count"]    = serializeCount.ToString(),
        };

        if (mode  == DatabaseMode.New)
        {
            dict.Add("winpte6.database.new.row", rows.ToString());
            dict.Add("winpte6.database.new.column", columns.ToString());
        }

        return dict;
    }
}
