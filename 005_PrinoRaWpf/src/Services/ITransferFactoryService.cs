/*
 * Contract that returns a LibLbx transfer service for a given printer.
 */
namespace PrinoRa.Wpf.Services;

public interface ITransferFactoryService
{
    LibLbx.ITransferService Get(LibLbx.PrinterInfo info);
}
