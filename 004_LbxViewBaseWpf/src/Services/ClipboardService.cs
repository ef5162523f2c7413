/*
 * Wraps the WPF clipboard so failures don't reach callers. Setting data and reading by format
 * swallow every exception. Whole-object reads and image checks absorb only the COM error raised
 * when the clipboard cannot be opened, and return a default value instead.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace LbxViewBase.Wpf.Services;

public class ClipboardService : IClipboardService
{
    private const uint ClipbrdECantOpen = 0x800401D0;

    public void SetDataObject(IDataObject data)
    {
        try
        {
            // Passing false for copy means the data is not kept on the clipboard after the
            // application exits.
            Clipboard.SetDataObject(data, false);
        }
        catch
        {
            // Intentionally swallow the exception to avoid crashing the application.
        }
    }

    public IDataObject GetDataObject()
    {
        return TryClipboard(() => Clipboard.GetDataObject());
    }

    public object? GetData(string format)
    {
        try
        {
            return Clipboard.GetData(format);
        }
        catch
        {
            // Intentionally swallow the exception to avoid crashing the application.
            return null;
        }
    }

    public bool ContainsImage()
    {
        return TryClipboard(() => Clipboard.ContainsImage());
    }

    /// <summary>
    /// Any other exception propagates. On this one, GetDataObject returns null and ContainsImage
    /// returns false.
    /// </summary>
    private static T TryClipboard<T>(Func<T> action, T? fallback = default)
    {
        try
        {
            return action();
        }
        catch (COMException e) when (e.ErrorCode == -2147221040) // 0x800401D0
        {
            return fallback!;
        }
    }
}
