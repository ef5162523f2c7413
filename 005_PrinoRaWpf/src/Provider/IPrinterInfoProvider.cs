/*
 * Contract for listing supported printers, getting a model's info by name, and reading firmware
 * information.
 */
using System.Collections.Generic;
using LibLbx;

namespace PrinoRa.Wpf.Provider;

public interface IPrinterInfoProvider
{
    List<PrinterInfo> SupportPrinters();

    IModelInfo GetModelInfo(string modelName);

    string GetFirmwareInformationString(string printerName);
}
