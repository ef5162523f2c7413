/*
 * Central contract for opening, hiding and closing windows and for showing the application's
 * dialogs. The launch methods open the main window from a printer, from the current label or from
 * an lbx file. Dialogs answer in three ways: callbacks with ButtonResult or IDialogResult, direct
 * ButtonResult returns, or awaitable tasks. Many of them take an owner Window to parent the
 * dialog.
 */
using LibLbx;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.ViewModels;
using System.Windows;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// ウィンドウの表示と管理を行うインターフェイス
/// </summary>
public interface IWindowService
{
    /// <summary>
    /// The main-window launches differ by source: a new label for a printer, the current label, or
    /// a loaded file with or without an explicit printer.
    /// </summary>
    void LaunchMainWindow(PrinterInfo printerInfo);
    void LaunchMainWindowFromCurrentLabel(PrinterInfo printerInfo);
    void LaunchMainWindowFromLbxFile(LoadFileModel loadFile);
    void LaunchMainWindowFromLbxFile(PrinterInfo printerInfo, LoadFileModel loadFile);

    void HideHomeWindow();

    void CloseHomeWindow();

    void ShowNoPrinterErrorDialog();
    bool ShouldCloseApp();
    void ShowNewUpdateDialog(Action<ButtonResult> action);

    void ShowCancelInstallDialog(Window owner, Action<ButtonResult> action);
    void CloseCurrentWindow();
    void ShowInstallConfirmationDialog(Window owner, Action<ButtonResult> action);
    void ShowPrintErrorDialog();
    /// <summary>
    /// The unsaved-file prompt takes the label name, the owning MainViewModel and whether a cancel
    /// choice is offered, and answers through the callback.
    /// </summary>
    void ShowFileNotSaveDialog(Action<ButtonResult> action, string lbxName, MainViewModel vm, bool allowCancel);
    /// <summary>
    /// The layout-change prompt is awaitable, and its bool result comes from the dialog opened with
    /// the given Prism parameters.
    /// </summary>
    Task<bool> ShowLayoutChangedDialogAsync(IDialogParameters parameters);
    void ShowFileReplaceDialog(string fileName, Action<ButtonResult> action);
    void ShowSaveErrorDialog();
    void ShowOpenErrorDialog(Window? owner = null);
    void ShowInvalidPrinterSelectedDialog();
    void ShowDeleteSheetDialog(Action<ButtonResult> action);
    void ShowFileNotFoundErrorDialog(string fileName);
    void ShowFileNotSupportedErrorDialog(string fileName, MainViewModel vm);
    void ShowCreateCustomCommandSuccessDialog();
    /// <summary>
    /// Synchronous variants like this one return the ButtonResult directly instead of taking a
    /// callback.
    /// </summary>
    ButtonResult ShowEditCustomCommandDialog();
    void ShowSoftwareScanInfoDialog();
    void ShowSwitchToEditorModeDialog(string modelName, Action<ButtonResult> action);
    /// <summary>
    /// Only the main text is required; the title, message, web link and link text, owner window and
    /// action are optional.
    /// </summary>
    void ShowSimpleErrorDialog(string main, string? title = null, string? message = null, string? webUri = null, string? webUriText = null, Window? owner = null, Action? action = null);
    void ShowPrintOverLimitDialog(int maxCopies);
    ButtonResult ShowSimpleQuestionDialog(string main, string? title = null, string? message = null);
    void ShowEndUserLicenseAgreementDialog(Action<IDialogResult> action);
    void ShowLicenseDialog();
    void ShowProgressDialog(IDialogParameters dialogParameters, Action<IDialogResult> action);
    void ShowPrintProgressDialog(PrintProgressInfo printProgressInfo, Action<IDialogResult> action);
    void ShowLatestDialog(Window owner);
    /// <summary>
    /// Opens a Prism dialog by its registered name and returns void, so results come only through
    /// the optional callback.
    /// </summary>
    void ShowDialogAsync(string name, IDialogParameters parameters, Action<IDialogResult>? callback);
    /// <summary>
    /// Takes a MainViewModel and an action to invoke asynchronously on the activated window.
    /// </summary>
    void InvokeAsyncOnActivatedWindow(MainViewModel vm, Action action);
    void CloseAllWindow();
    
    /// <summary>
    /// The Task-returning dialogs let async callers await them, and the transfer warning yields a
    /// bool answer.
    /// </summary>
    Task<bool> ShowTransferWarningDialogAsync();
    Task ShowTransferCompleteDialogAsync(string main, Window owner);
    Task ShowProgressDialogAsync(IDialogParameters parameters, Action<IDialogResult>? callback = null);
    Task ShowSimpleErrorDialogAsync(string main, string? title = null, string? message = null, string? webUri = null, string? webUriText = null, Window? owner = null);
    void ShowSimpleCautionDialog(string main, Action<ButtonResult> action);
    void ShowFontAutoChangeDialog(Action? action = null);
    /// <summary>
    /// Receives the printer name, model name and MediaInfo, and is parented to the owner window.
    /// </summary>
    void ShowAddMediaDialog(string printerName, string modelName, MediaInfo mediaInfo, Window owner);
    void ShowRestartApplicationDialog(string main, Window owner, Action<ButtonResult> action);

    /// <summary>
    /// 自動調整ダイアログを表示する
    /// </summary>
    /// <returns>OK: 自動調整を続行する場合</returns>
    ButtonResult ShowAutoAdjustmentDialog(Window owner);

    /// <summary>
    /// アプリケーションを再起動する
    /// </summary>
    void RestartApplication();

    /// <summary>
    /// オブジェクト名称テンプレートの説明ポップアップを表示する
    /// </summary>
    void ShowObjectNameTemplateHelpDialog();
}
