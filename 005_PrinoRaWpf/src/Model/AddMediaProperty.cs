/*
 * Runs an elevated external tool that adds media for a printer, then reports the outcome through
 * AddMediaResult. ShowAddMediaProgressDialog starts ShowAddMediaUacWindow on a background task and
 * then opens a progress dialog. The task launches the tool, waits for it to exit, maps its exit
 * code to AddMediaResultType and publishes a ProgressTaskFinishEvent, and the dialog hands that
 * result back in its callback. AddMediaColorDialog sets the same property from a service call's
 * bool instead, and both paths raise PropertyChanged for it when done.
 */
using Prism.Events;
using System;
using PrinoRa.Wpf.Model.Events;
using System.Runtime.InteropServices;
using PrinoRa.Wpf.ViewModels;
using System.Text;
using Prism.Mvvm;
using System.Threading.Tasks;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Properties.Resx;
using System.Windows;

namespace PrinoRa.Wpf.Model;

public class AddMediaProperty : BindableBase
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IWindowService _windowService;
    private readonly IAddMediaColorService _addMediaService;

    /// <summary>
    /// Win32 values: nShow for a normal window, a wait with no timeout, the signalled return of
    /// WaitForSingleObject, and the ShellExecuteEx flag that returns the started process handle in
    /// hProcess.
    /// </summary>
    private const int SW_SHOWNORMAL = 1;
    private const uint INFINITE = 0xFFFFFFFF;
    private const uint WAIT_OBJECT_0 = 0;
    private const uint SEE_MASK_NOCLOSEPROCESS = 0x00000040;

    // プロセス起動中に、64bitのリダイレクトを一時的に解除
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);
    // 処理終了・中断時に、64bitのリダイレクト設定を元に戻す。
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);

    [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool ShellExecuteExW(ref SHELLEXECUTEINFO lpExecInfo);

    /// <summary>
    /// Sequential layout with Unicode strings mirrors the native structure that ShellExecuteExW
    /// expects, so field order must not change; cbSize is filled from Marshal.SizeOf before the
    /// call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SHELLEXECUTEINFO
    {
        public int cbSize;
        public uint fMask;
        public IntPtr hwnd;
        public string? lpVerb;
        public string? lpFile;
        public string? lpParameters;
        public string? lpDirectory;
        public int nShow;
        public IntPtr hInstApp;
        public IntPtr lpIDList;
        public string? lpClass;
        public IntPtr hkeyClass;
        public uint dwHotKey;
        public IntPtr hIcon;
        public IntPtr hProcess;
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern UInt32 WaitForSingleObject(IntPtr hHandle, UInt32 dwMilliseconds);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool GetExitCodeProcess(IntPtr hProcess, out int lpExitCode);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool CloseHandle(IntPtr hObject);

    /// <summary>
    /// Starts as ErrorGeneric and is overwritten only when a dialog callback carries an
    /// AddMediaResultType or AddMediaColorDialog runs, so otherwise it keeps its previous value.
    /// </summary>
    public AddMediaResultType AddMediaResult { get; private set; } = AddMediaResultType.ErrorGeneric;

    public enum AddMediaResultType
    {
        Success = 0,
        ErrorGeneric = 1,
        ErrorTimeout = 2,
        ErrorPaperListFull = 3,
        ErrorPaperAlreadyExists = 4,
        Cancel = -1,
    }

    public AddMediaProperty(IEventAggregator eventAggregator, IWindowService windowService, IAddMediaColorService addMediaService)
    {
        this._eventAggregator = eventAggregator;
        this._windowService = windowService;
        this._addMediaService = addMediaService;
    }

    public void ShowAddMediaProgressDialog(string printerName, Window owner)
    {
        // The returned task is not awaited: the tool runs on a thread-pool thread while the
        // progress dialog is shown, and the two meet through ProgressTaskFinishEvent.
        ShowAddMediaUacWindow(printerName);

        var param = new DialogParameters()
        {
            { "Message", Resource.Dialog_PaperAddProgressMessage },
            { "ShowCancelButton", false },
            { "IsCloseButtonEnabled", false },
            { "IsIndeterminate", true },
            { "IsUacShieldVisible", true },
            { "CurrentProgressType", ProgressType.AddMedia },
            { "Owner", owner },
        };

        // The callback copies the result only when the dialog's "Result" parameter is a
        // ProgressTaskResult whose Info is an AddMediaResultType, such as the one the background
        // task publishes.
        this._windowService.ShowProgressDialog(param, (IDialogResult result) =>
        {
            var progressTaskResult = result.Parameters.GetValue<ProgressTaskResult>("Result");
            if (progressTaskResult is not null)
            {
                if (progressTaskResult.Info is AddMediaResultType addMediaResult)
                {
                    this.AddMediaResult = addMediaResult;
                }
            }
        });

        this.RaisePropertyChanged(nameof(AddMediaResult));
    }

    private Task ShowAddMediaUacWindow(string printerName)
    {
        return Task.Run(() =>
        {
            // An empty driver directory ends the task before the tool is launched. Its result is
            // queued on the dispatcher, so it arrives once the progress dialog is open.
            string printDriverDirectory = GetPrinterDriverDirectory();
            if (string.IsNullOrEmpty(printDriverDirectory))
            {
                Application.Current.Dispatcher.BeginInvoke(() => _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(
                    Enums.ProgressResult.Error,
                    AddMediaResultType.ErrorGeneric,
                    ProgressType.AddMedia)));
                return;
            }

            string? exePath = System.IO.Path.Combine(printDriverDirectory, "3", "PTDEditTool.EXE");

            IntPtr oldValue = IntPtr.Zero;
            // True only for a 32-bit process on a 64-bit OS, where file system redirection would
            // otherwise send system-directory paths to the 32-bit folder.
            bool isD64 = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;

            // Stays Cancel when the launch fails, no process handle comes back or the wait does
            // not end signalled.
            var addMediaResult = AddMediaResultType.Cancel;

            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();

            try
            {
                info.cbSize = Marshal.SizeOf<SHELLEXECUTEINFO>();
                info.fMask = SEE_MASK_NOCLOSEPROCESS;
                // The runas verb asks for elevation, which brings up the UAC prompt; the printer
                // name is quoted so a name with spaces stays one argument.
                info.lpVerb = "runas";
                info.lpParameters = $"/add \"{printerName}\"";
                info.lpFile = exePath;
                info.lpDirectory = System.IO.Path.GetDirectoryName(exePath);
                info.nShow = SW_SHOWNORMAL;

                if (isD64)
                {
                    Wow64DisableWow64FsRedirection(out oldValue);
                }

                var isSuccess = ShellExecuteExW(ref info);

                if (isSuccess && info.hProcess != IntPtr.Zero &&
                    WaitForSingleObject(info.hProcess, INFINITE) == WAIT_OBJECT_0)
                {
                    // ExitCode (正常に完了すると 0、異常終了（キャンセルなど）すると -1) を取得
                    if (GetExitCodeProcess(info.hProcess, out var exitCode))
                    {
                        // The exit code maps straight onto AddMediaResultType, e.g. 0 to Success,
                        // 3 to ErrorPaperListFull and -1 to Cancel; the event below reports
                        // ProgressResult.Success only for Success.
                        addMediaResult = (AddMediaResultType)exitCode;
                    }
                }
            }
            finally
            {
                // Complete the task with the UAC result to resume the flow in ProgressDialog
                _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(
                    addMediaResult == AddMediaResultType.Success ? Enums.ProgressResult.Success : Enums.ProgressResult.Error,
                    addMediaResult,
                    ProgressType.AddMedia));

                // Redirection is per thread and is restored in finally, so it is not left off for
                // this pool thread even if a step above throws.
                if (isD64)
                {
                    //64bit から呼び出された時のみ、64bitリダイレクトを元に戻す。
                    Wow64RevertWow64FsRedirection(oldValue);
                }

                CloseHandle(info.hProcess);
            }
        });
    }

    /// <summary>
    /// The call's return value and pcbNeeded are ignored; if the buffer is left empty, the empty
    /// string comes back and ShowAddMediaUacWindow reports ErrorGeneric.
    /// </summary>
    private static string GetPrinterDriverDirectory()
    {
        var sb = new StringBuilder(260);
        WinSpoolNative.GetPrinterDriverDirectory(
            null,                    // pName (local)
            null,                    // pEnvironment (current)
            1,                       // Level
            sb,                      // pPrinterDriverDirectory
            (uint)sb.Capacity,       // cbBuf
            out uint pcbNeeded);     // pcbNeeded

        return sb.ToString();
    }

    /// <summary>
    /// Applies a media color change through the service and turns its bool into Success or
    /// ErrorGeneric, with no dialog or external process involved.
    /// </summary>
    public void AddMediaColorDialog(string modelName, int newMediaId, AddMediaColorCombination mediaColor)
    {
        var result = this._addMediaService.AddOrChangeMediaColorInfo(modelName, newMediaId, mediaColor);

        this.AddMediaResult = result ? AddMediaResultType.Success : AddMediaResultType.ErrorGeneric;
        this.RaisePropertyChanged(nameof(AddMediaResult));
    }
}
