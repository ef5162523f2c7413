using LibLbx;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// Hands on to the label engine's LbxFactory; the methods return null where it does.
/// </summary>
public class LbxFactoryService : ILbxFactoryService
{
    public ILbx Create(string printer, uint dwAlvarixID)
    {
        return LbxFactory.Create(printer, dwAlvarixID);
    }

    public ILbx CreateFromPath(string lbxPath)
    {
        return LbxFactory.CreateFromPath(lbxPath);
    }

    public ILbx CreateFromPath(string lbxPath, ILbx.SerializeOperation serializeOperation)
    {
        return LbxFactory.CreateFromPath(lbxPath, serializeOperation);
    }

    public ILbx CreateFromPath(string lbxPath, ILbx.SerializeOperation serializeOperation, PrinterInfo currentPrinter)
    {
        return LbxFactory.CreateFromPath(lbxPath, serializeOperation, currentPrinter);
    }
}
