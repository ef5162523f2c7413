/*
 * Classifies printers by model name and numeric ID and picks per-model details. Model lists are
 * matched by exact, case-sensitive name. A model may belong to several lists, so the predicates
 * overlap rather than split models into groups. The numeric ID is split into bytes to choose a
 * series, firmware info keys depend on the model with its prefix removed, and port names map to a
 * connection type by prefix. The startup mode comes from the model of the last-used printer, found
 * among the supported printers by name.
 */
using LibLbx;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Provider;

#nullable enable
namespace PrinoRa.Wpf.Utils;

public static class PrinterUtil
{
    /// <summary>
    /// Every entry here also appears in PTSeriesPrinter. GetInitialMode uses this list to choose
    /// Civ mode.
    /// </summary>
    private static readonly List<string> CivModePrinter = ["Brother PT-E510", "Brother PT-E560BT", "Brother PT-E310BT", "Brother PT-E920BT", "Brother PT-E720BT"];

    private static readonly List<string> PTSeriesPrinter =
    [
        "Brother PT-D410", "Brother PT-D460BT", "Brother PT-D610BT", "Brother PT-D450", "Brother PT-D600", "Brother PT-P910BT",
        "Brother PT-P710BT", "Brother PT-P750W", "Brother PT-P750Wc", "Brother PT-P700", "Brother PT-P900", "Brother PT-P900W", "Brother PT-P950NW", "Brother PT-P950NWc",
        "Brother PT-E310BT", "Brother PT-E510", "Brother PT-E560BT", "Brother PT-E920BT", "Brother PT-E720BT"
    ];

    /// <summary>
    /// Some entries carry a resolution suffix in parentheses, and a lookup must give the name
    /// exactly as listed.
    /// </summary>
    public static readonly List<string> TDSeriesPrinter =
    [
        "Brother TD-2310D (203 dpi)", "Brother TD-2310D (300 dpi)", "Brother TD-2320D (203 dpi)", "Brother TD-2320D (300 dpi)",
        "Brother TD-2320DF (203 dpi)", "Brother TD-2320DF (300 dpi)", "Brother TD-2320DSA (203 dpi)", "Brother TD-2320DSA (300 dpi)",
        "Brother TD-2350D (203 dpi)", "Brother TD-2350D (300 dpi)", "Brother TD-2350DF (203 dpi)", "Brother TD-2350DF (300 dpi)",
        "Brother TD-2350DSA (203 dpi)", "Brother TD-2350DSA (300 dpi)", "Brother TD-2350DFSA (203 dpi)", "Brother TD-2350DFSA (300 dpi)",
        "Brother TD-2020", "Brother TD-2020A", "Brother TD-2120N", "Brother TD-2130N", "Brother TD-2030A", "Brother TD-2125N", "Brother TD-2125NWB", "Brother TD-2135N", "Brother TD-2135NWB",
        "Brother TD-4215D", "Brother TD-4415D", "Brother TD-4425DN", "Brother TD-4525DN", "Brother TD-4455DNWB", "Brother TD-4555DNWB", "Brother TD-4425DNF", "Brother TD-4555DNWBF",
        "Brother TD-4210D", "Brother TD-4410D", "Brother TD-4510D", "Brother TD-4420DN", "Brother TD-4420DNFC", "Brother TD-4520DN", "Brother TD-4550DNWB", "Brother TD-4550DNWBFC"
    ];

    public static readonly List<string> RJSeriesPrinter =
    [
        "Brother RJ-3235B", "Brother RJ-3255WB", "Brother RJ-4235B", "Brother RJ-4255WB",
        "Brother RJ-3230B", "Brother RJ-3250WB", "Brother RJ-4230B", "Brother RJ-4250WB",
        "Brother RJ-2031", "Brother RJ-2131", "Brother RJ-2030", "Brother RJ-2050", "Brother RJ-2140", "Brother RJ-2150",
    ];

    public static readonly List<string> QLSeriesPrinter =
    [
        "Brother QL-800", "Brother QL-810W", "Brother QL-810Wc", "Brother QL-820NWB", "Brother QL-820NWBc", "Brother QL-1100", "Brother QL-1100c", "Brother QL-1110NWB", "Brother QL-1110NWBc", "Brother QL-1115NWB",
    ];

    public static readonly List<string> QL2SeriesPrinter =
    [
        "Brother QL-2010", "Brother QL-2110", "Brother QL-2140NW", "Brother QL-2150NWB", "Brother QL-4110", "Brother QL-4150NWB",
    ];

    /// <summary>
    /// Each entry also appears in QLSeriesPrinter or QL2SeriesPrinter.
    /// </summary>
    public static readonly List<string> QLSupportMultiColorPrinter =
    [
        "Brother QL-2110", "Brother QL-2140NW", "Brother QL-2150NWB", "Brother QL-800", "Brother QL-810W", "Brother QL-810Wc", "Brother QL-820NWB", "Brother QL-820NWBc",
    ];

    /// <summary>
    /// Entries come from the TD, RJ and QL2 lists, and membership is checked only by exact name.
    /// </summary>
    public static readonly List<string> CustomCommandSupportedPrinter =
    [
        "Brother TD-2310D (203 dpi)", "Brother TD-2310D (300 dpi)", "Brother TD-2320D (203 dpi)", "Brother TD-2320D (300 dpi)",
        "Brother TD-2320DF (203 dpi)", "Brother TD-2320DF (300 dpi)", "Brother TD-2320DSA (203 dpi)", "Brother TD-2320DSA (300 dpi)",
        "Brother TD-2350D (203 dpi)", "Brother TD-2350D (300 dpi)", "Brother TD-2350DF (203 dpi)", "Brother TD-2350DF (300 dpi)",
        "Brother TD-2350DSA (203 dpi)", "Brother TD-2350DSA (300 dpi)", "Brother TD-2350DFSA (203 dpi)", "Brother TD-2350DFSA (300 dpi)",
        "Brother RJ-3235B", "Brother RJ-3255WB", "Brother RJ-4235B", "Brother RJ-4255WB",
        "Brother TD-4215D", "Brother TD-4415D", "Brother TD-4425DN", "Brother TD-4525DN", "Brother TD-4455DNWB", "Brother TD-4555DNWB", "Brother TD-4425DNF", "Brother TD-4555DNWBF",
        "Brother QL-2140NW", "Brother QL-2150NWB", "Brother QL-4110", "Brother QL-4150NWB"
    ];

    /// <summary>
    /// Each entry also appears in PTSeriesPrinter.
    /// </summary>
    private static readonly List<string> ExportOnlyPdzPrinter =
    [
        "Brother PT-D610BT", "Brother PT-D600", "Brother PT-E310BT", "Brother PT-E510", "Brother PT-E560BT"
    ];

    public enum PortName
    {
        USB,
        Bluetooth,
        File,
        Network
    }

    /// <summary>
    /// The low byte selects the series, and the next byte only matters for module 48. Example:
    /// 0x4F30 gives module 0x30 = 48 and class 0x4F = 79, so QL; 0x1230 gives class 18, so PT.
    /// Higher bytes are ignored, and unlisted modules give _Unknown.
    /// </summary>
    public static PrinterSeries GetPrinterSeries(int printerID)
    {
        const int shiftBitNum = 8;

        byte moduleID = (byte)(printerID & 0x00FF);
        byte classID1 = (byte)((printerID >> shiftBitNum) & 0x00FF);

        switch (moduleID)
        {
            case 48: return classID1 is 79 or 80 or 81 or 82 or 83 ? PrinterSeries.QL : PrinterSeries.PT;
            case 50: return PrinterSeries.MW;
            case 52: return PrinterSeries.QL;
            case 53: return PrinterSeries.TD;
            case 54: return PrinterSeries.PJ;
            case 55: return PrinterSeries.RJ;
            case 66: return PrinterSeries.VC;
            case 68: return PrinterSeries.QL2;
        }
        return PrinterSeries._Unknown;
    }

    public static string SerialNumberKeyInFirmwareInfo(string? printerModel)
    {
        // Replace removes the prefix wherever it occurs in the name, not only at the start.
        printerModel = printerModel?.Replace("Brother ", "");
        // Models that are not listed, and a null model, fall through to the generic key.
        return printerModel switch
        {
            "PT-P700" or "PT-P750W" or "PT-P710BT" => "SeriaNo",
            "PT-D600" or "PT-D450" or "PT-P900" or "PT-P900W" or "PT-P950NW" or "PT-P950NWc" => "SerialNo",
            "TD-2020" or "TD-2120N" or "TD-2130N" or "TD-2125N" or "TD-2135N" => "SerialNo",
            "RJ-2030" or "RJ-2050" or "RJ-2031" or "RJ-2140" or "RJ-2150" or "RJ-2131" => "SerialNo",
            "QL-810W" or "QL-1100" or "QL-810Wc" or "QL-1100c" or "QL-820NWB" or "QL-820NWBc" or "QL-1110NWB" or "QL-1115NWB" or "QL-800" or "QL-1110NWBc" => "SerialNo",
            _ => "general_info_serialnumber"
        };
    }

    public static string FirmwareVersionKeyInFirmwareInfo(string? printerModel)
    {
        printerModel = printerModel?.Replace("Brother ", "");
        // Listed models use the short key; anything else, including null, gets the generic key.
        return printerModel switch
        {
            "PT-P700" or "PT-D600" or "PT-D450" or "PT-P900" or "PT-P750W" or "PT-P900W" or "PT-P710BT" or "PT-P950NW" or "PT-P950NWc" => "ProgVer",
            "TD-2020" or "TD-2120N" or "TD-2130N" or "TD-2125N" or "TD-2135N" => "ProgVer",
            "RJ-2030" or "RJ-2050" or "RJ-2031" or "RJ-2140" or "RJ-2150" or "RJ-2131" => "ProgVer",
            "QL-810W" or "QL-1100" or "QL-810Wc" or "QL-1100c" or "QL-820NWB" or "QL-820NWBc" or "QL-1110NWB" or "QL-1115NWB" or "QL-800" or "QL-1110NWBc" => "ProgVer",
            _ => "general_info_program_version",
        };
    }

    public static PortName IdentifyConnectedType(string portName)
    {
        // Prefixes are tested in order with case-sensitive StartsWith. Anything unmatched,
        // including an empty name, is treated as Network.
        return portName switch
        {
            _ when portName.StartsWith("USB") => PortName.USB,
            _ when portName.StartsWith("COM") || portName.StartsWith("BTH") => PortName.Bluetooth,
            _ when portName.StartsWith("FILE") => PortName.File,
            _ => PortName.Network,
        };
    }

    #region Mode

    public static AppMode GetInitialMode(IPrinterInfoProvider printerInfoProvider, string latestPrinterName)
    {
        // A null supported-printer list is treated as empty. When no model is found, the name is
        // null, Contains returns false and the mode is Home.
        var currentModelName = GetCurrentPrintersModelName(printerInfoProvider.SupportPrinters() ?? [], latestPrinterName);
        if (CivModePrinter.Contains(currentModelName))
        {
            return AppMode.Civ;
        }
        return AppMode.Home;
    }

    public static bool IsPTPrinter(string modelName)
        => PTSeriesPrinter.Contains(modelName);

    public static bool IsTDOrRJPrinter(string modelName)
        => TDSeriesPrinter.Contains(modelName) || RJSeriesPrinter.Contains(modelName);

    public static bool IsQLOrQL2Printer(string modelName)
        => QL2SeriesPrinter.Contains(modelName) || QLSeriesPrinter.Contains(modelName);

    public static bool IsQLPrinter(string modelName)
        => QLSeriesPrinter.Contains(modelName);

    public static bool IsQL2Printer(string modelName)
        => QL2SeriesPrinter.Contains(modelName);

    public static bool IsQLSupportMultiColorPrinter(string modelName)
        => QLSupportMultiColorPrinter.Contains(modelName);

    /// <summary>
    /// Solution mode covers the TD, RJ, QL and QL2 lists but not PT.
    /// </summary>
    public static bool IsSolutionModePrinter(string modelName)
        => TDSeriesPrinter.Contains(modelName) || RJSeriesPrinter.Contains(modelName) || QL2SeriesPrinter.Contains(modelName) || QLSeriesPrinter.Contains(modelName);

    public static bool IsCustomCommandSupportedPrinter(string modelName)
    => CustomCommandSupportedPrinter.Contains(modelName);

    public static bool IsExportOnlyPdzPrinter(string modelName)
    => ExportOnlyPdzPrinter.Contains(modelName);
    
    /// <summary>
    /// An exact name match wins; otherwise the first printer whose name ends with the given name is
    /// returned, so a shorter name can select a longer one. An empty name or an empty or null list
    /// gives null.
    /// </summary>
    public static PrinterInfo? FindPrinterByName(List<PrinterInfo>? printers, string name)
    {
        if (string.IsNullOrEmpty(name) || printers is null or { Count: 0 })
        {
            return null;
        }
        return printers.FirstOrDefault(p => p.Name == name) ??
               printers.FirstOrDefault(p => p.Name.EndsWith(name));
    }
    /// <summary>
    /// Uses the same exact-then-suffix search as FindPrinterByName, then falls back to the first
    /// supported printer and returns its Model. An empty list gives null. An empty
    /// latestPrinterName matches the first printer through EndsWith.
    /// </summary>
    private static string? GetCurrentPrintersModelName(List<PrinterInfo> supportPrinters, string latestPrinterName)
        => (supportPrinters.FirstOrDefault(p => p.Name == latestPrinterName) ??
            supportPrinters.FirstOrDefault(p => p.Name.EndsWith(latestPrinterName)) ??
            supportPrinters.FirstOrDefault())?.Model;
    #endregion
}
