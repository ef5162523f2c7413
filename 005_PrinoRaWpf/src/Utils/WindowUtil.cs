/*
 * Passes a file path between windows with WM_COPYDATA and can remove a window's system menu.
 * SendFilePath copies the string into unmanaged memory as null-terminated UTF-8 and sends it
 * synchronously. AddRecieveHook registers a message hook on a WPF window that decodes such
 * messages and queues the callback on that window's dispatcher.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PrinoRa.Wpf.Utils;

public class WindowUtil
{
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll")]
    private static extern Int32 SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

    public static void SendFilePath(IntPtr hWnd, string str)
    {
        COPYDATASTRUCT cds;
        var encodedStr = Marshal.StringToCoTaskMemUTF8(str);
        cds.dwData = IntPtr.Zero;
        cds.lpData = encodedStr;
        // The extra byte covers the terminating null that StringToCoTaskMemUTF8 writes, so "abc"
        // is sent as 4 bytes.
        cds.cbData = System.Text.Encoding.UTF8.GetByteCount(str) + 1;
        // SendMessage returns only after the receiver has processed the message, so the buffer can
        // be freed right afterwards.
        _ = SendMessage(hWnd, WM_COPYDATA, 0, ref cds);
        if (cds.lpData != IntPtr.Zero)
        {
            Marshal.FreeCoTaskMem(cds.lpData);
            cds.lpData = IntPtr.Zero;
            cds.cbData = 0;
        }
    }

    public static void AddRecieveHook(Window window, Action<Window, string> action)
    {
        // When no HwndSource exists for the window's handle, the null check skips registration and
        // no hook is added.
        var source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
        source?.AddHook(Hook);
        return;

        nint Hook(nint hWnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            if (msg == WM_COPYDATA)
            {
                // The sender's buffer is only valid during this message, so the string is copied
                // out here before the callback is queued with BeginInvoke.
                var cds = Marshal.PtrToStructure<COPYDATASTRUCT>(lParam);
                var data = Marshal.PtrToStringUTF8(cds.lpData);
                if (!string.IsNullOrEmpty(data))
                {
                    window.Dispatcher.BeginInvoke(() =>
                    {
                        action.Invoke(window, data);
                    });
                    // Only a non-empty string marks the message handled, and the hook returns zero
                    // in every case.
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }
    }

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    private const int SW_RESTORE = 9;
    private const int WM_COPYDATA = 74;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    private const int GWL_STYLE = -16;        // スタイルを示すフラグ
    private const int WS_SYSMENU = 0x00080000;  // システムメニューを表示させるフラグ

    public static void HideCloseButton(Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;

        var style = GetWindowLong(handle, GWL_STYLE);

        // Clearing WS_SYSMENU removes the system menu, and with it the close button on the
        // caption. All other style bits are kept, and the window must already have a handle.
        _ = SetWindowLong(handle, GWL_STYLE, style & ~WS_SYSMENU);
    }
}
