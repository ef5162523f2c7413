/*
 * Copies a layout file, and its CSV file when one was passed in, into a chosen folder.
 * OnDialogOpened takes the source paths from the LbxFilePath and CsvFilePath parameters. The
 * target folder starts at the option model's layout path and can be replaced through a folder
 * browser. ExportLbxsFile copies each checked file with ExportFile and merges the results, with
 * Failed taking priority over Cancel. The dialog then closes on Success, shows a save error on
 * Failed, stays open on Cancel, and sends a misc log in every case.
 */
using System;
using System.Reactive.Disposables;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using System.IO;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class ExportViewModel : BindableBase, IDialogAware
{
    private readonly IWin32Service _win32Service;
    private readonly IWindowService _windowService;
    private readonly ILogManager _logManager;
    private readonly CompositeDisposable _disposables = [];

    public string Title { get { return Resource.DlgExportLbxsTitle; } }

    public DelegateCommand SelectExportPathCommand { get; }
    public DelegateCommand ExportCommand { get; }
    public DelegateCommand CancelCommand { get; }
    public event Action<IDialogResult>? RequestClose;

    public ReactiveProperty<string> ExportPath { get; }
    public ReactiveProperty<string> LbxFileName { get; }
    public ReactiveProperty<string> CSVFileName { get; }
    public ReactiveProperty<bool> IsLBXFileChecked { get; }
    public ReactiveProperty<bool> IsCSVFileChecked { get; }
    public ReactiveProperty<bool> IsShowCSVCheckBox { get; }
    public ReactiveProperty<bool> IsExportEnabled { get; }

    private string? _lbxFilePath;
    private string? _csvFilePath;

    public ExportViewModel(IWin32Service win32Service, IWindowService windowService, ILogManager logManager, OptionModel optionModel)
    {
        SelectExportPathCommand = new DelegateCommand(SelectExportPath);
        ExportCommand = new DelegateCommand(() =>
        {
            var ret = ExportLbxsFile();
            // A Cancel result neither closes the dialog nor shows an error, so the user can choose
            // another folder.
            if (ret == ExportResult.Success)
            {
                RequestClose?.Invoke(null);
            }
            else if (ret == ExportResult.Failed)
            {
                _windowService.ShowSaveErrorDialog();
            }

            var isExportLbx = IsLBXFileChecked.Value;
            var isExportCsv = IsCSVFileChecked.Value;
            // The log type follows only the checkboxes, not the result. For example, LBX checked
            // and CSV unchecked gives ExportLbx, and neither checked gives Unsupported.
            var miscLog = isExportLbx
                ? isExportCsv ? MiscLogType.ExportAll : MiscLogType.ExportLbx
                : isExportCsv ? MiscLogType.ExportCsv : MiscLogType.Unsupported;
            _logManager.SendMiscLog(miscLog);
        });

        CancelCommand = new DelegateCommand(() =>
        {
            RequestClose?.Invoke(null);
        });

        ExportPath = new ReactiveProperty<string>(optionModel.OptionData.BasePath.LayoutPath).AddTo(_disposables);
        LbxFileName = new ReactiveProperty<string>().AddTo(_disposables);
        CSVFileName = new ReactiveProperty<string>().AddTo(_disposables);
        IsLBXFileChecked = new ReactiveProperty<bool>(true).AddTo(_disposables);
        IsCSVFileChecked = new ReactiveProperty<bool>(true).AddTo(_disposables);
        IsShowCSVCheckBox = new ReactiveProperty<bool>(true).AddTo(_disposables);
        IsExportEnabled = new ReactiveProperty<bool>(true).AddTo(_disposables);

        _win32Service = win32Service;
        _windowService = windowService;
        _logManager = logManager;
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed() { }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("LbxFilePath"))
        {
            _lbxFilePath = parameters.GetValue<string>("LbxFilePath");
            // Only the file name is shown, and it is reused as the target name inside ExportPath.
            // The full source path stays private.
            LbxFileName.Value = Path.GetFileName(_lbxFilePath);
        }
        if (parameters.ContainsKey("CsvFilePath"))
        {
            _csvFilePath = parameters.GetValue<string>("CsvFilePath");
            CSVFileName.Value = Path.GetFileName(_csvFilePath);
        }
        // Without a CsvFilePath parameter, CSVFileName keeps its default value. The checkbox is
        // then hidden and unchecked, so ExportLbxsFile skips the CSV copy.
        IsShowCSVCheckBox.Value = !string.IsNullOrEmpty(CSVFileName.Value);
        IsCSVFileChecked.Value = IsShowCSVCheckBox.Value;
    }

    /// <summary>
    /// Returns Failed when the source is missing, the copy fails or anything throws. It returns
    /// Cancel when the user declines to replace the target, and Success otherwise.
    /// </summary>
    private ExportResult ExportFile(string sourceFilePath, string destFilePath)
    {
        ExportResult result = ExportResult.Success;

        try
        {
            if (!File.Exists(sourceFilePath))
            {
                return ExportResult.Failed;
            }

            if (File.Exists(destFilePath))
            {
                // Yes overwrites the existing file. No or None gives Cancel. Any other answer
                // leaves the result as Success without copying.
                _windowService.ShowFileReplaceDialog(destFilePath, (ret) =>
                {
                    if (ret == ButtonResult.Yes)
                    {
                        if (!FileUtil.CopyFile(sourceFilePath, destFilePath, true))
                        {
                            result = ExportResult.Failed;
                        }
                    }
                    else if (ret == ButtonResult.No || ret == ButtonResult.None)
                    {
                        result = ExportResult.Cancel;
                    }
                });
            }
            else
            {
                // Overwrite is false here because the target was just seen to be absent.
                if (!FileUtil.CopyFile(sourceFilePath, destFilePath, false))
                {
                    result = ExportResult.Failed;
                }
            }
        }
        catch
        {
            // Every exception from the checks or the copy is reported as Failed rather than
            // thrown.
            result = ExportResult.Failed;
        }

        return result;
    }

    private ExportResult ExportLbxsFile()
    {
        // The folder is checked before any copy, so an unwritable folder fails without touching
        // either file.
        if (!FileUtil.IsDirectoryWriteable(ExportPath.Value))
        {
            return ExportResult.Failed;
        }

        // An unchecked file counts as Success, so it never changes the merged result.
        ExportResult lbxExportResult = ExportResult.Success;
        ExportResult csvExportResult = ExportResult.Success;
        if (IsLBXFileChecked.Value)
        {
            lbxExportResult = ExportFile(_lbxFilePath!, Path.Combine(ExportPath.Value, LbxFileName.Value));
        }

        if (IsCSVFileChecked.Value)
        {
            csvExportResult = ExportFile(_csvFilePath!, Path.Combine(ExportPath.Value, CSVFileName.Value));
        }

        ExportResult ret = ExportResult.Success;
        // Example: LBX Cancel and CSV Failed gives Failed. LBX Cancel and CSV Success gives
        // Cancel.
        if ((lbxExportResult == ExportResult.Failed) || (csvExportResult == ExportResult.Failed))
        {
            ret = ExportResult.Failed;
        }
        else if ((lbxExportResult == ExportResult.Cancel) || (csvExportResult == ExportResult.Cancel))
        {
            ret = ExportResult.Cancel;
        }

        return ret;
    }

    private void SelectExportPath()
    {
        // ExportPath changes only when the browser invokes the callback with a path.
        _win32Service.FolderBrowserDialog((path) =>
        {
            ExportPath.Value = path;
        });
    }

    public void Destroy()
    {
        _disposables.Dispose();
    }
}
