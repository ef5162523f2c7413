using System;
using System.Runtime.InteropServices;

#nullable enable
namespace LibLbx;

/// <summary>
/// Internal wrapper around the native printer pointer p. The members shown return fixed results and
/// never dereference it.
/// </summary>
internal class Printer : IPrinter, IDisposable
{
    internal unsafe printsdk.IPrinter* p;

#region Methods
    void ReleaseUnmanagedResources()
    {
    }
#endregion

#region Properties

    public virtual PrinterInfo PrinterInfo
    {
        get { return printerInfo; }
    }

    /// <summary>
    /// These virtual members return constants: false for UpdateStatus and PageImageStream, and 0
    /// for StartPrint.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool UpdateStatus()
    {
        return false;
    }

    public virtual int StartPrint(PrintSettings settings)
    {
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool PageImageStream(byte[] stream, PrintSettings settings)
    {
        return false;
    }

    public virtual bool IsMulticolorMediaSupported
    {
        get { return isMulticolorMediaSupported; }
    }
#endregion

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }

    PrinterInfo printerInfo;

    bool isMulticolorMediaSupported;
}
