/*
 * Checks an update server for a newer installer and, when the user agrees, downloads it, verifies
 * its signature and launches it elevated before ending this process. Control passes through a
 * chain of dialog callbacks: the update prompt, the progress dialog, the install confirmation, and
 * a cancel prompt that can loop back to the confirmation. The download runs on a pool thread and
 * reaches the progress dialog only through ProgressEvent and ProgressTaskFinishEvent on the event
 * aggregator. The dialog's cancel result reaches the download through a shared
 * CancellationTokenSource. When called at startup, the no-update and connection-failure cases stay
 * silent.
 */
using Prism.Common;
using Prism.Events;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Events;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.ViewModels;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using UpdateServerClientLibrary;

namespace PrinoRa.Wpf.Services
{
    public class UpdateAppService : IUpdateAppService
    {
        private readonly UpdateServerClient _updateServerClient;
        private readonly IWindowService _windowService;
        private readonly IDirectoryPathService _directoryPathService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IApplicationInfoService _appInfoService;

        public UpdateAppService(IUpdateServerService updateServerService, IWindowService windowService, IDirectoryPathService directoryPathService, IEventAggregator eventAggregator, IApplicationInfoService appInfoService)
        {
            _windowService = windowService;
            // The server client is built here from the injected server service, one per instance
            // of this class.
            _updateServerClient = new UpdateServerClient(updateServerService);
            _directoryPathService = directoryPathService;
            _eventAggregator = eventAggregator;
            _appInfoService = appInfoService;
        }

        public async Task CheckAndInstallIfRequired(bool fromStartup, Window? owner = null)
        {
            try
            {
                using var ct = new CancellationTokenSource();

                // The query is keyed on the latest printer model name, normalized in
                // GetLatestInfoParam.
                var ret = await _updateServerClient.GetLatestInfoListAsync(GetLatestInfoParam(_appInfoService.GetLatestPrinterModelName()), ct.Token);

                // Only the first returned entry is considered, and it must be marked supported and
                // carry a URL. An empty list or any other entry counts as already up to date.
                if (ret.Count > 0 && ret[0].IsSupported && ret[0].Url != null)
                {
                    // Swaps the URL's extension for ".EXE", e.g. ".../setup.zip" becomes
                    // ".../setup.EXE".
                    var url = Path.ChangeExtension(ret[0].Url, ".EXE");
                    // The installer is saved under the download directory, with the file name
                    // taken from the rewritten URL.
                    var downloadPath = Path.Combine(_directoryPathService.GetDownloadInstallerDirPath(), Path.GetFileName(url));

                    _windowService.ShowNewUpdateDialog((ButtonResult result) =>
                    {
                        // Any answer other than Yes ends the flow without downloading.
                        if (result != ButtonResult.Yes) return;

                        // The download runs in the background while the progress dialog is open;
                        // the dialog's cancel action cancels this token. It starts once the dialog
                        // is up (queued behind it), so its finish event cannot come first.
                        var cancelTokenSource = new CancellationTokenSource();
                        // The queued dispatcher operation is discarded, so this callback returns
                        // once the progress dialog has been requested. Task.Run keeps the download
                        // itself off the UI thread.
                        _ = Application.Current.Dispatcher.InvokeAsync(() => Task.Run(async () =>
                        {
                            try
                            {
                                using var client = new HttpClientDownloadService(url, downloadPath,
                                    cancelTokenSource.Token);

                                // Byte counts are cast to int for ProgressEvent, and the total
                                // size is taken as present.
                                client.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                                {
                                    // Reaching 100 percent publishes the finish event instead of a
                                    // progress step. For example, 2048 of 2048 bytes sends Success
                                    // rather than (2048, 2048).
                                    if (progressPercentage == 100)
                                    {
                                        _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(Model.Enums.ProgressResult.Success, null, ProgressType.UpdateDownload));
                                        return;
                                    }

                                    _eventAggregator.GetEvent<ProgressEvent>().Publish(((int)totalBytesDownloaded, (int)totalFileSize!.Value, ProgressType.UpdateDownload));
                                };

                                await client.StartDownload();
                            }
                            catch (Exception e)
                            {
                                // Cancel only happens from the progress dialog's Cancel or None
                                // result, after that dialog has closed, so no finish event is
                                // sent.
                                if (e is TaskCanceledException) return;

                                await Task.Delay(500);
                                // Any other exception reaches the dialog as an Error result that
                                // carries the exception.
                                _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(Model.Enums.ProgressResult.Error, e, ProgressType.UpdateDownload));
                            }
                        }), DispatcherPriority.Background);

                        ShowProgressDialog(downloadPath, owner, cancel: () =>
                        {
                            cancelTokenSource.Cancel();
                        });
                    });
                }
                else
                {
                    // A manual check tells the user the app is current, while a startup check
                    // stays quiet.
                    if (!fromStartup)
                    {
                        _windowService.ShowLatestDialog(owner);
                    }
                }
            }
            catch (UsclException)
            {
                // Only UsclException is caught here, and other exceptions propagate to the caller.
                if (!fromStartup)
                {
                    _windowService.ShowSimpleErrorDialog(Resource.MsgCannotConnectToServer, owner: owner);
                }
            }
        }

        private void ShowProgressDialog(string installerPath, Window? owner, Action cancel)
        {
            // CurrentProgressType carries the same ProgressType.UpdateDownload value that every
            // event from the download carries.
            var parameters = new DialogParameters
            {
                { "Title", Resource.MsgPtEVersionUpdate },
                { "Message", Resource.MsgDownloading },
                { "CurrentProgressType", ProgressType.UpdateDownload },
                { "Owner", owner }
            };

            _windowService.ShowProgressDialog(parameters, (IDialogResult result) =>
            {
                // A None result is handled like Cancel: it cancels the download and ends the flow.
                if (result.Result is ButtonResult.Cancel or ButtonResult.None)
                {
                    cancel?.Invoke();
                    return;
                }

                // Otherwise the dialog returns the ProgressTaskResult under the key Result.
                var value = result.Parameters.GetValue<ProgressTaskResult>("Result");

                // The installer is offered only after a successful download whose file signature
                // passes TrustVerifierUtil. An Error result or a failed check ends the flow
                // silently and leaves the file in place.
                if (value.Result == Model.Enums.ProgressResult.Success &&
                    TrustVerifierUtil.VerifyFileSignature(installerPath))
                {
                    ShowInstallConfirmationDialog(installerPath, owner);
                }
            });
        }

        private void ShowInstallConfirmationDialog(string installerPath, Window? owner)
        {
            _windowService.ShowInstallConfirmationDialog(owner: owner, (ButtonResult ret) =>
            {
                // Declining does not end the flow directly. It asks whether to cancel the install,
                // and answering No there returns here, so the two dialogs alternate until one gets
                // Yes.
                if (ret == ButtonResult.Yes)
                {
                    StartInstallation(installerPath);
                }
                else
                {
                    ShowCancelInstallDialog(installerPath, owner);
                }
            });
        }

        private void ShowCancelInstallDialog(string installerPath, Window? owner)
        {
            _windowService.ShowCancelInstallDialog(owner: owner, (ButtonResult ret) =>
            {
                // Yes in this dialog confirms the cancel and deletes the downloaded installer.
                if (ret == ButtonResult.Yes)
                {
                    try
                    {
                        File.Delete(installerPath);
                    }
                    catch
                    {
                        //ファイル削除失敗しても何もしない
                    }
                }
                else
                {
                    ShowInstallConfirmationDialog(installerPath, owner);
                }
            });
        }

        /// <summary>
        /// プロセスを開始してインストーラーを起動し、アプリ本体を終了させます。
        /// </summary>
        /// <param name="installerPath"></param>
        private void StartInstallation(string installerPath)
        {
            // The current process is captured before the installer starts so it can be ended right
            // after.
            var thisProcess = Process.GetCurrentProcess();

            var process = new Process();
            process.StartInfo.FileName = installerPath;
            // RunAs with UseShellExecute asks Windows for elevation. If Start throws, for example
            // when the user declines the prompt, Kill is skipped and this app keeps running.
            process.StartInfo.Verb = "RunAs";
            process.StartInfo.UseShellExecute = true;
            try
            {
                process.Start();
                thisProcess.Kill();
            }
            catch
            {
                //インストーラー起動失敗。何もしない。
                return;
            }
        }

        private GetLatestInfoParam GetLatestInfoParam(string modelName)
        {
            // A fixed source code and software name are sent with every query.
            var srcCd = "ALL_ALL";
            var softName = "PP-PTEDIT6";
            var ver = Assembly.GetExecutingAssembly().GetName().Version!;
            // The version is formatted with all four parts of the executing assembly's version,
            // e.g. 1.2.3.4.
            var softVersion = $"{ver.Major}.{ver.Minor}.{ver.Build}.{ver.Revision}";

            var updateEnvSettings = new UpdateServerEnvSettings();
            var isTest = updateEnvSettings.IsTestMode();

            // Each space-prefixed parenthesis that starts with digits collapses to an underscore
            // and those digits. For example, "Label X (24mm)" becomes "Label X_24": \s* takes the
            // space, (\d+) captures 24, [^\)]* takes "mm". A parenthesis that starts with letters
            // stays unchanged.
            modelName = System.Text.RegularExpressions.Regex.Replace(modelName, @"\s*\((\d+)[^\)]*\)", "_$1");

            // One SoftInfo entry is sent, pairing the software name with that version.
            return new GetLatestInfoParam(modelName, srcCd, isTest, new List<GetLatestInfoParam.SoftInfo>
                {
                    new(softName, softVersion)
                }
            );
        }
    }
}
