/*
 * Contract that builds ILbx instances, either new from a printer and dwAlvarixID, or loaded from a
 * path with an optional serialize operation and current printer.
 */
using LibLbx;

namespace PrinoRa.Wpf.Services;

public interface ILbxFactoryService
{
    ILbx Create(string printer, uint dwAlvarixID);

    ILbx CreateFromPath(string lbxPath);

    ILbx CreateFromPath(string lbxPath, ILbx.SerializeOperation serializeOperation);

    ILbx CreateFromPath(string lbxPath, ILbx.SerializeOperation serializeOperation, PrinterInfo currentPrinter);
}
