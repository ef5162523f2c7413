// Stands in for the native printer driver (printsdk): the printer type 002's Printer wraps.
namespace printsdk
{
    public class IPrinter { }
}
