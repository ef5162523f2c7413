using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using LibLbx;
using Prism.Regions;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Views;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// Opens the editor windows (each MainView with its own region manager and its MainViewModel
/// initialised before it loads), shows the home window, the registered dialogs through
/// IDialogService and the message boxes (DialogView). Dialogs are modal: a callback runs, and a
/// result is returned, once the dialog has closed. The *Async methods queue the dialog on the
/// dispatcher and return at once; their task completes when it closes.
/// </summary>
public class WindowService : IWindowService
{
    private const string MessageDialogName = "DialogView";

    private readonly IDialogService _dialogService;

    public WindowService(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    /// <summary>
    /// Sets the cursor shown over the window; a null window is left alone.
    /// </summary>
    public static void ChangeCursor(Window? window, Cursor cursor)
    {
        if (window != null)
        {
            window.Cursor = cursor;
        }
    }

    #region Windows

    public void LaunchMainWindow(PrinterInfo printerInfo)
    {
        LaunchMainView(vm => vm.InitializeNewLabel(printerInfo.Model, printerInfo.Name, new LoadFileModel(LoadFileType.New, "")));
    }

    public void LaunchMainWindowFromCurrentLabel(PrinterInfo printerInfo)
    {
        LaunchMainView(vm => vm.InitializeNewLabel(printerInfo.Model, printerInfo.Name, new LoadFileModel(LoadFileType.NewFromCurrentLabel, "")));
    }

    /// <summary>
    /// The label keeps the printer stored in the file.
    /// </summary>
    public void LaunchMainWindowFromLbxFile(LoadFileModel loadFile)
    {
        LaunchMainView(vm => vm.InitializeFromLbx(null, loadFile));
    }

    public void LaunchMainWindowFromLbxFile(PrinterInfo printerInfo, LoadFileModel loadFile)
    {
        LaunchMainView(vm => vm.InitializeFromLbx(printerInfo, loadFile));
    }

    /// <summary>
    /// Each editor window gets a region manager of its own, so its regions do not clash with
    /// another window's. A label that cannot be loaded shows the open error instead, and the home
    /// window again when no other window is visible.
    /// </summary>
    private void LaunchMainView(Action<MainViewModel> initialize)
    {
        var regionManager = new RegionManager();
        var mainView = new MainView(regionManager);
        RegionManager.SetRegionManager(mainView, regionManager);
        try
        {
            initialize((MainViewModel)mainView.DataContext);
        }
        catch
        {
            mainView.Close();
            ShowOpenErrorDialog();
            if (!Application.Current.Windows.OfType<Window>().Any(w => w.IsVisible))
            {
                App.HomeView?.Show();
            }
            return;
        }
        mainView.Show();
        mainView.Activate();
    }

    public void HideHomeWindow()
    {
        App.HomeView?.Hide();
    }

    /// <summary>
    /// While an editor window is open the home window only hides (HomeView.Window_Closing).
    /// </summary>
    public void CloseHomeWindow()
    {
        App.HomeView?.Close();
    }

    /// <summary>
    /// True when no editor window is still shown and the home window is hidden, so nothing would
    /// be left on screen.
    /// </summary>
    public bool ShouldCloseApp()
    {
        return !Application.Current.Windows.OfType<MainView>().Any(w => w.IsVisible) && App.HomeView?.IsVisible != true;
    }

    /// <summary>
    /// Closes the active window, else the editor window activated last.
    /// </summary>
    public void CloseCurrentWindow()
    {
        var window = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? MainView.LastActivatedMainView;
        window?.Close();
    }

    /// <summary>
    /// Each editor window asks about unsaved changes as it closes; if one of them is kept open,
    /// the application stays.
    /// </summary>
    public void CloseAllWindow()
    {
        foreach (var mainView in Application.Current.Windows.OfType<MainView>().ToList())
        {
            mainView.Close();
        }
        if (!Application.Current.Windows.OfType<MainView>().Any(w => w.IsVisible))
        {
            Application.Current.Shutdown();
        }
    }

    /// <summary>
    /// Runs the action once the window of vm is active: at once if it is, else on its next
    /// activation.
    /// </summary>
    public void InvokeAsyncOnActivatedWindow(MainViewModel vm, Action action)
    {
        var window = FindWindow(vm);
        if (window == null || window.IsActive)
        {
            Application.Current.Dispatcher.InvokeAsync(action);
            return;
        }
        EventHandler activated = null;
        activated = (sender, e) =>
        {
            window.Activated -= activated;
            window.Dispatcher.InvokeAsync(action);
        };
        window.Activated += activated;
    }

    /// <summary>
    /// The single-instance mutex is let go first, so the new process does not hand its start
    /// over to this one.
    /// </summary>
    public void RestartApplication()
    {
        ((App)Application.Current).MutexRelease();
        Process.Start(new ProcessStartInfo(Environment.ProcessPath!) { UseShellExecute = false });
        Application.Current.Shutdown();
    }

    #endregion

    #region Registered dialogs

    public void ShowEndUserLicenseAgreementDialog(Action<IDialogResult> action)
    {
        _dialogService.ShowDialog("EndUserLicenseAgreementView", new DialogParameters(), r => action?.Invoke(r));
    }

    public void ShowLicenseDialog()
    {
        _dialogService.ShowDialog("LicenseView", new DialogParameters(), null);
    }

    public void ShowSoftwareScanInfoDialog()
    {
        _dialogService.ShowDialog("SoftwareInfoScanView", new DialogParameters(), null);
    }

    public void ShowObjectNameTemplateHelpDialog()
    {
        _dialogService.ShowDialog("ObjectNameTemplateHelpView", new DialogParameters(), null);
    }

    /// <summary>
    /// An "Owner" window among the parameters owns the dialog.
    /// </summary>
    public void ShowProgressDialog(IDialogParameters dialogParameters, Action<IDialogResult> action)
    {
        ShowRegisteredDialog("ProgressView", dialogParameters, action);
    }

    public void ShowPrintProgressDialog(PrintProgressInfo printProgressInfo, Action<IDialogResult> action)
    {
        _dialogService.ShowDialog("PrintProgressView", new DialogParameters { { nameof(PrintProgressInfo), printProgressInfo } }, action);
    }

    public void ShowAddMediaDialog(string printerName, string modelName, MediaInfo mediaInfo, Window owner)
    {
        var parameters = new DialogParameters
        {
            { "PrinterName", printerName },
            { "ModelName", modelName },
            { "NewMediaInfo", mediaInfo },
            { "Owner", owner },
        };
        ShowRegisteredDialog("AddMediaView", parameters, null);
    }

    public void ShowDialogAsync(string name, IDialogParameters parameters, Action<IDialogResult>? callback)
    {
        Application.Current.Dispatcher.InvokeAsync(() => ShowRegisteredDialog(name, parameters, callback));
    }

    public Task ShowProgressDialogAsync(IDialogParameters parameters, Action<IDialogResult>? callback = null)
    {
        return Application.Current.Dispatcher.InvokeAsync(() => ShowProgressDialog(parameters, callback)).Task;
    }

    private void ShowRegisteredDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback)
    {
        if (parameters != null && parameters.TryGetValue<Window>("Owner", out var owner))
        {
            owner?.Activate();
        }
        _dialogService.ShowDialog(name, parameters, callback);
    }

    #endregion

    #region Message boxes

    public void ShowNoPrinterErrorDialog()
    {
        ShowMessage(MessageType.Error, Resource.MsgPrinterDriverNotInstalled, message: Resource.MsgInstallCompatibleDriver);
    }

    public void ShowNewUpdateDialog(Action<ButtonResult> action)
    {
        var result = ShowMessage(MessageType.Information, Resource.MsgLatestVerIsAvailable, message: Resource.MsgClickDlToDlItNow,
            buttons: [new(Resource.MsgDownload, ButtonResult.Yes, true), new(Resource.MsgCancel, ButtonResult.No)]);
        action?.Invoke(result);
    }

    public void ShowCancelInstallDialog(Window owner, Action<ButtonResult> action)
    {
        var result = ShowMessage(MessageType.Question, Resource.MsgQuitInstallation, owner: owner,
            buttons: [new(Resource.MsgOK, ButtonResult.Yes, true), new(Resource.MsgCancel, ButtonResult.No)]);
        action?.Invoke(result);
    }

    public void ShowInstallConfirmationDialog(Window owner, Action<ButtonResult> action)
    {
        var result = ShowMessage(MessageType.Information, Resource.MsgLatestVerHasBeenDl_,
            message: $"{Resource.MsgClickInstallToInstallItNow}{Environment.NewLine}{Resource.MsgPtEVersionUpdate}", owner: owner,
            buttons: [new(Resource.MsgInstall, ButtonResult.Yes, true), new(Resource.MsgCancel, ButtonResult.No)]);
        action?.Invoke(result);
    }

    public void ShowLatestDialog(Window owner)
    {
        ShowMessage(MessageType.Information, Resource.MsgLatestVerAlreadyInstalled, owner: owner);
    }

    public void ShowPrintErrorDialog()
    {
        ShowMessage(MessageType.Error, Resource.MsgPrinterIsOfflineNoMediaIsInst);
    }

    /// <summary>
    /// Save gives Yes, Don't save No, Cancel (offered only when allowCancel) Cancel.
    /// </summary>
    public void ShowFileNotSaveDialog(Action<ButtonResult> action, string lbxName, MainViewModel vm, bool allowCancel)
    {
        List<DialogWindowButtonParam> buttons = [new(Resource.MsgSave, ButtonResult.Yes, true), new(Resource.MsgDontSave, ButtonResult.No)];
        if (allowCancel)
        {
            buttons.Add(new(Resource.MsgCancel, ButtonResult.Cancel));
        }
        var result = ShowMessage(MessageType.Question, Resource.MsgSaveChangesTo.Replace("%1", lbxName), owner: FindWindow(vm), buttons: buttons);
        action?.Invoke(result);
    }

    /// <summary>
    /// True when the user goes on with the label on this printer.
    /// </summary>
    public Task<bool> ShowLayoutChangedDialogAsync(IDialogParameters parameters)
    {
        var owner = parameters.TryGetValue<MainViewModel>("MainViewModel", out var vm) ? FindWindow(vm) : null;
        return Application.Current.Dispatcher.InvokeAsync(() =>
            ShowMessage(MessageType.Caution, Resource.MsgNotCompatiblePrinterMessage1, message: Resource.MsgLayoutAdjustMessage3, owner: owner,
                buttons: [new(Resource.MsgContinue, ButtonResult.OK, true), new(Resource.MsgCancel, ButtonResult.Cancel)]) == ButtonResult.OK).Task;
    }

    public void ShowFileReplaceDialog(string fileName, Action<ButtonResult> action)
    {
        var result = ShowMessage(MessageType.Question, Resource.DlgExportOverrideMsg, message: fileName,
            buttons: [new(Resource.DlgExportOverrideYes, ButtonResult.Yes, true), new(Resource.DlgExportOverrideNo, ButtonResult.No)]);
        action?.Invoke(result);
    }

    public void ShowSaveErrorDialog()
    {
        ShowMessage(MessageType.Error, Resource.MsgCannotSave);
    }

    public void ShowOpenErrorDialog(Window? owner = null)
    {
        ShowMessage(MessageType.Error, Resource.MsgCannotOpen, owner: owner);
    }

    public void ShowInvalidPrinterSelectedDialog()
    {
        ShowMessage(MessageType.Error, Resource.MsgInvalidPrinterSelected, message: Resource.MsgNotCompatiblePrinterMessage2);
    }

    public void ShowDeleteSheetDialog(Action<ButtonResult> action)
    {
        action?.Invoke(ShowOkCancel(MessageType.Question, Resource.MsgDeleteSheet));
    }

    public void ShowFileNotFoundErrorDialog(string fileName)
    {
        ShowMessage(MessageType.Error, Resource.MsgFileNotFound, message: fileName);
    }

    public void ShowFileNotSupportedErrorDialog(string fileName, MainViewModel vm)
    {
        ShowMessage(MessageType.Error, Resource.MsgCannotOpen, message: fileName, owner: FindWindow(vm));
    }

    public void ShowCreateCustomCommandSuccessDialog()
    {
        ShowMessage(MessageType.Information, Resource.MsgCompleteGenerateCustomCommandMessage1, title: Resource.MsgCompleteGenerateCustomCommand);
    }

    public ButtonResult ShowEditCustomCommandDialog()
    {
        return ShowOkCancel(MessageType.Caution, Resource.DlgCustomCommandEditMessage,
            message: $"{Resource.DlgCustomCommandEditMessageContent1}{Environment.NewLine}{Resource.DlgCustomCommandEditMessageContent2}");
    }

    /// <summary>
    /// The printer is switched out of its own editing mode on OK.
    /// </summary>
    public void ShowSwitchToEditorModeDialog(string modelName, Action<ButtonResult> action)
    {
        action?.Invoke(ShowOkCancel(MessageType.Caution, Resource.MsgChangeEditorLiteMode1, title: modelName, message: Resource.MsgChangeEditorLiteMode2));
    }

    public void ShowSimpleErrorDialog(string main, string? title = null, string? message = null, string? webUri = null, string? webUriText = null, Window? owner = null, Action? action = null)
    {
        ShowMessage(MessageType.Error, main, title, message, owner, webUri: webUri, webUriText: webUriText);
        action?.Invoke();
    }

    public void ShowPrintOverLimitDialog(int maxCopies)
    {
        ShowMessage(MessageType.Error, string.Format(Resource.MsgNumberOfPrintOverLimit, maxCopies));
    }

    public ButtonResult ShowSimpleQuestionDialog(string main, string? title = null, string? message = null)
    {
        return ShowOkCancel(MessageType.Question, main, title, message);
    }

    /// <summary>
    /// True when the user goes on with the transfer.
    /// </summary>
    public Task<bool> ShowTransferWarningDialogAsync()
    {
        return Application.Current.Dispatcher.InvokeAsync(() =>
            ShowMessage(MessageType.Caution, Resource.DlgTransferWarningMessage,
                buttons: [new(Resource.MsgContinue, ButtonResult.OK, true), new(Resource.MsgCancel, ButtonResult.Cancel)]) == ButtonResult.OK).Task;
    }

    public Task ShowTransferCompleteDialogAsync(string main, Window owner)
    {
        return Application.Current.Dispatcher.InvokeAsync(() => ShowMessage(MessageType.Information, main, owner: owner)).Task;
    }

    public Task ShowSimpleErrorDialogAsync(string main, string? title = null, string? message = null, string? webUri = null, string? webUriText = null, Window? owner = null)
    {
        return Application.Current.Dispatcher.InvokeAsync(() => ShowSimpleErrorDialog(main, title, message, webUri, webUriText, owner)).Task;
    }

    public void ShowSimpleCautionDialog(string main, Action<ButtonResult> action)
    {
        action?.Invoke(ShowOkCancel(MessageType.Caution, main));
    }

    public void ShowFontAutoChangeDialog(Action? action = null)
    {
        ShowMessage(MessageType.Information, Resource.MsgFontNotCompatibleWithDateTimeFormat);
        action?.Invoke();
    }

    public void ShowRestartApplicationDialog(string main, Window owner, Action<ButtonResult> action)
    {
        action?.Invoke(ShowOkCancel(MessageType.Information, main, owner: owner));
    }

    /// <summary>
    /// OK adopts the media in the printer.
    /// </summary>
    public ButtonResult ShowAutoAdjustmentDialog(Window owner)
    {
        return ShowOkCancel(MessageType.Question, Resource.DlgOptEditAutoAdjustOnPaperChange, owner: owner);
    }

    private ButtonResult ShowOkCancel(MessageType messageType, string main, string? title = null, string? message = null, Window? owner = null)
    {
        return ShowMessage(messageType, main, title, message, owner,
            [new(Resource.MsgOK, ButtonResult.OK, true), new(Resource.MsgCancel, ButtonResult.Cancel)]);
    }

    /// <summary>
    /// Shows DialogView and returns the button pressed (None when closed by the window frame);
    /// with no buttons given it has one OK button.
    /// </summary>
    private ButtonResult ShowMessage(MessageType messageType, string main, string? title = null, string? message = null, Window? owner = null,
        List<DialogWindowButtonParam>? buttons = null, string? webUri = null, string? webUriText = null)
    {
        var parameters = new DialogParameters
        {
            { "Title", title ?? "" },
            { "Main", main },
            { "Message", message },
            { "MessageType", messageType },
            { "RightSideButtonCollection", buttons ?? new List<DialogWindowButtonParam> { new(Resource.MsgOK, ButtonResult.OK, true) } },
        };
        if (!string.IsNullOrEmpty(webUri))
        {
            parameters.Add("WebUri", webUri);
            parameters.Add("WebUriText", webUriText);
        }
        owner?.Activate();
        var result = ButtonResult.None;
        _dialogService.ShowDialog(MessageDialogName, parameters, r => result = r?.Result ?? ButtonResult.None);
        return result;
    }

    #endregion

    private static Window? FindWindow(object dataContext)
    {
        return Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == dataContext);
    }
}
