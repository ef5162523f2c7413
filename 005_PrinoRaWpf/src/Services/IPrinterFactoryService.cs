/*
 * Contract that lists printers and gets an IPrinter by name or PrinterInfo.
 */
using LibLbx;

namespace PrinoRa.Wpf.Services;

public interface IPrinterFactoryService
{
    List<PrinterInfo> EnumPrinterInfo();

    IPrinter Get(string name);

    IPrinter Get(PrinterInfo info);
}
