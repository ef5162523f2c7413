/*
 * Contract that takes PrinterInfo entries one at a time and clears all of them.
 */
using LibLbx;

namespace PrinoRa.Wpf.Services;

public interface IRegisterdPrinterService
{
    void Add(PrinterInfo printerInfo);

    void Clear();
}
