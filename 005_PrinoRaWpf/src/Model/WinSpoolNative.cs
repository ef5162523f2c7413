/*
 * P/Invoke declaration for the spooler's GetPrinterDriverDirectory, with the Unicode character set
 * and last-error capture so Marshal.GetLastWin32Error works after a failure.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace PrinoRa.Wpf.Model;

internal static class WinSpoolNative
{
    [DllImport("winspool.drv", EntryPoint = "GetPrinterDriverDirectory", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool GetPrinterDriverDirectory(string pName, string pEnvironment, uint Level, StringBuilder pDriverDirectory, uint cbBuf, out uint pcbNeeded);
}
