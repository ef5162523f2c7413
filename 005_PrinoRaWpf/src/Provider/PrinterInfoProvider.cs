/*
 * Filters the printers reported by a factory service down to a fixed list of supported model
 * names, registers those printers with a registration service during construction, and offers
 * model-info and firmware-text lookups by name. The constructor clears the registration service
 * and then fills it through SupportPrinters. SupportPrinters asks the factory once and caches the
 * filtered list in _supportPrinters, so every later call returns that same list object. Model info
 * is read from the container service. Firmware text is read from a printer that the factory
 * returns by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LibLbx;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Provider
{
    public class PrinterInfoProvider : IPrinterInfoProvider
    {
        private readonly IPrinterFactoryService _printerFactoryService;
        private readonly IModelInfoContainerService _modelInfoContainerService;
        public PrinterInfoProvider(
            IPrinterFactoryService printerFactoryService,
            IModelInfoContainerService modelInfoContainerService,
            IRegisterdPrinterService registerdPrinterService
            )
        {
            // Both fields must be assigned before the registration below, because SupportPrinters
            // reads _printerFactoryService.
            _printerFactoryService = printerFactoryService;
            _modelInfoContainerService = modelInfoContainerService;

            // Clear runs before the adds, so the registration service is emptied before this
            // instance's supported printers are added.
            registerdPrinterService.Clear();
            SupportPrinters().ForEach(e => registerdPrinterService.Add(e));
        }

        /// <summary>
        /// Holds the result of SupportPrinters. It stays null until the first call, which the
        /// constructor makes. An empty result is still a non-null list, so it is cached too.
        /// </summary>
        List<PrinterInfo> _supportPrinters;
        /// <summary>
        /// Passes the name straight to the container service, with no null or empty check here.
        /// </summary>
        public IModelInfo GetModelInfo(string modelName)
        {
            return _modelInfoContainerService.Get(modelName);
        }
        /// <summary>
        /// Each get builds a new list, so a caller that changes the returned list does not affect
        /// later reads. Matching against these names is exact and case-sensitive, so "Brother
        /// TD-2310D (300 dpi)" must be reported by the factory with that exact suffix.
        /// </summary>
        public static List<string> SupportModels
        {
            get
            {
                return
                [
                    // PT-D tape printer
                    "Brother PT-D410",
                    "Brother PT-D460BT",
                    "Brother PT-D610BT",
                    "Brother PT-D450",
                    "Brother PT-D600",

                    // PT-P tape printer
                    "Brother PT-P700",
                    "Brother PT-P910BT",
                    "Brother PT-P710BT",
                    "Brother PT-P750W",
                    "Brother PT-P750Wc",
                    "Brother PT-E310BT",
                    "Brother PT-E510",
                    "Brother PT-E560BT",
                    "Brother PT-E920BT",
                    "Brother PT-E720BT",

                    // PT-H tape printer
                    "Brother PT-P900",
                    "Brother PT-P900W",

                    // PT-DH tape printer
                    "Brother PT-P950NW",
                    "Brother PT-P950NWc",

                    "Brother TD-2310D (203 dpi)",
                    "Brother TD-2310D (300 dpi)",
                    "Brother TD-2320D (203 dpi)",
                    "Brother TD-2320D (300 dpi)",
                    "Brother TD-2320DF (203 dpi)",
                    "Brother TD-2320DF (300 dpi)",
                    "Brother TD-2320DSA (203 dpi)",
                    "Brother TD-2320DSA (300 dpi)",
                    "Brother TD-2350D (203 dpi)",
                    "Brother TD-2350D (300 dpi)",
                    "Brother TD-2350DF (203 dpi)",
                    "Brother TD-2350DF (300 dpi)",
                    "Brother TD-2350DSA (203 dpi)",
                    "Brother TD-2350DSA (300 dpi)",
                    "Brother TD-2350DFSA (203 dpi)",
                    "Brother TD-2350DFSA (300 dpi)",
                    "Brother TD-2020",
                    "Brother TD-2020A",
                    "Brother TD-2120N",
                    "Brother TD-2130N",
                    "Brother TD-2030A",
                    "Brother TD-2125N",
                    "Brother TD-2125NWB",
                    "Brother TD-2135N",
                    "Brother TD-2135NWB",

                    // RJ label printer
                    "Brother RJ-3235B",
                    "Brother RJ-3255WB",
                    "Brother RJ-4235B",
                    "Brother RJ-4255WB",

                    // TD label printer
                    "Brother TD-4215D",
                    "Brother TD-4415D",
                    "Brother TD-4425DN",
                    "Brother TD-4525DN",
                    "Brother TD-4455DNWB",
                    "Brother TD-4555DNWB",
                    "Brother TD-4425DNF",
                    "Brother TD-4555DNWBF",
                    "Brother RJ-3230B",
                    "Brother RJ-3250WB",
                    "Brother RJ-4230B",
                    "Brother RJ-4250WB",
                    "Brother TD-4210D",
                    "Brother TD-4410D",
                    "Brother TD-4510D",
                    "Brother TD-4420DN",
                    "Brother TD-4420DNFC",
                    "Brother TD-4520DN",
                    "Brother TD-4550DNWB",
                    "Brother TD-4550DNWBFC",

                    // QL
                    "Brother QL-2010",
                    "Brother QL-2110",
                    "Brother QL-2140NW",
                    "Brother QL-2150NWB",
                    "Brother QL-4110",
                    "Brother QL-4150NWB",

                    // QL-8xx
                    "Brother QL-800",
                    "Brother QL-810W",
                    "Brother QL-810Wc",
                    "Brother QL-820NWB",
                    "Brother QL-820NWBc",

                    // QL-11xx
                    "Brother QL-1100",
                    "Brother QL-1100c",
                    "Brother QL-1110NWB",
                    "Brother QL-1110NWBc",
                    "Brother QL-1115NWB",

                    // RJ-20xx
                    "Brother RJ-2030",
                    "Brother RJ-2050",
                    "Brother RJ-2140",
                    "Brother RJ-2150",
                    "Brother RJ-2031",
                    "Brother RJ-2131",
                ];
            }
        }
        public List<PrinterInfo> SupportPrinters()
        {
            // Reads the property once into a local, so the filter below does not build a new list
            // for each enumerated printer.
            var supportModels = SupportModels;
            // Because of ??=, the factory is enumerated only on the first call, and printers that
            // appear later are never included. Results keep the factory's enumeration order, not
            // the order of SupportModels. For example, if the factory reports "Brother QL-800" and
            // "Brother QL-700", only the first is kept.
            return _supportPrinters ??= [.. _printerFactoryService.EnumPrinterInfo().Where(e => supportModels.Contains(e.Model))];
        }

        public string GetFirmwareInformationString(string printerName)
        {
            // A null or empty name returns an empty string without calling the factory.
            if (string.IsNullOrEmpty(printerName)) return string.Empty;
            var p = _printerFactoryService.Get(printerName);
            // A name the factory cannot resolve also returns an empty string, so callers cannot
            // tell this case apart from an empty name.
            if (p == null) return string.Empty;

            // The printer returns raw bytes, which are decoded here as UTF-8.
            return Encoding.UTF8.GetString(p.GetFirmwareInformationString());
        }
    }
}
