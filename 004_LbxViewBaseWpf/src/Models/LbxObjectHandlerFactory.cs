/*
 * Wraps a printer name in an event argument, and builds the concrete `LbxObjectHandler` behind
 * `ILbxObjectHandler` by passing the document, canvas, undo manager and both services straight to
 * its constructor.
 */
using System;

namespace LbxViewBase.Wpf.Models
{
    public class PrinterChangedEventArgs : EventArgs
    {
        public string PrinterName { get; }

        public PrinterChangedEventArgs(string printerName)
        {
            PrinterName = printerName;
        }
    }

    public class LbxObjectHandlerFactory
    {
        public static ILbxObjectHandler Create(LibLbx.ILbx lbx, LibLbx.IPtCanvas canvas, IUndoManager undoManager,
            Services.IClipboardService clipboard, Services.IHeavyProcessService heavyProcess)
        {
            return new LbxObjectHandler(lbx, canvas, undoManager, clipboard, heavyProcess);
        }
    }
}
