/*
 * Backs a dialog that picks a database or delimited text file by file dialog or drag-and-drop,
 * lists its sheets, previews the chosen sheet in a DataGrid and, on OK, either hands the choice to
 * the edit view's loader or returns it as a pending connection. Two loaders are involved: the
 * preview loader is injected and closed when the dialog closes, while the edit-view loader arrives
 * through OnDialogOpened, which must run before OK or CanCloseDialog is used. Changes to the
 * header flag, sheet index or delimiter all re-run GetTableData, which rebuilds DatabaseSource and
 * the enable flags. Reactive properties and subscriptions share one CompositeDisposable that
 * OnDialogClosed disposes.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using LbxViewBase.Wpf.Util;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Converters;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

public class ImportDatabaseViewModel : BindableBase, IDialogAware
{
    #region プロパティ

    public DelegateCommand CancelCommand { get; }
    public DelegateCommand OKCommand { get; }
    public DelegateCommand OpenFileCommand { get; }
    public DelegateCommand DelimiterChangedCommand { get; }
    public DelegateCommand<DragEventArgs> FileDragOverCommand { get; }
    public DelegateCommand<DragEventArgs> FileDropCommand { get; }
    public DelegateCommand<DataGridRowEventArgs> LoadingRowCommand { get; }
    public DelegateCommand<DataGridAutoGeneratingColumnEventArgs> AutoGeneratingColumnCommand { get; }

    public ReactiveProperty<string> FilePath { get; }
    public ReactiveProperty<bool> FirstDataIsChecked { get; }
    public ReactiveProperty<bool> FirstDataIsEnabled { get; }
    public ReactiveProperty<LocalizedEnum<DelimiterType>> SelectedDelimiter { get; }
    public ReactiveProperty<bool> DelimiterIsVisible { get; }
    public ReactiveProperty<bool> OkIsEnabled { get; }
    public ReactiveProperty<int> SelectedSheetIndex { get; }
    public ReactiveProperty<bool> PreviewIsEnabled { get; }
    public ReactiveProperty<DataTable> DatabaseSource { get; }
    public ReactiveProperty<string> OkButtonText { get; }

    public ObservableCollection<string> SheetNameCollection { get; }

    public ObservableCollection<LocalizedEnum<DelimiterType>> DelimiterCollection { get; }

    public string Title => Properties.Resx.Resource.DlgDbCnctOpenDb;
    #endregion プロパティ

    #region コンストラクタ

    public ImportDatabaseViewModel(
        IWin32Service win32Service,
        OptionModel optionModel,
        ITableSourceLoader tableSourceLoader,
        IWindowService windowService,
        ILogManager logManager,
        ISystemInfoService systemInfoService)
    {
        _win32Service = win32Service;
        _optionData = optionModel.OptionData;
        _tableSourceLoaderForPreview = tableSourceLoader;

        _windowService = windowService;
        _logManager = logManager;
        _systemInfoService = systemInfoService;

        DelimiterCollection = new ObservableCollection<LocalizedEnum<DelimiterType>>(LocalizedEnum.CreateList<DelimiterType>());
        SheetNameCollection = new ObservableCollection<string>();

        FilePath = new ReactiveProperty<string>().AddTo(_disposables);
        FirstDataIsChecked = new ReactiveProperty<bool>(true).AddTo(_disposables);
        FirstDataIsEnabled = new ReactiveProperty<bool>().AddTo(_disposables);
        // Starts on the first entry of the localized delimiter list, so its order decides the
        // default delimiter.
        SelectedDelimiter = new ReactiveProperty<LocalizedEnum<DelimiterType>>(DelimiterCollection[0]).AddTo(_disposables);
        DelimiterIsVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        OkIsEnabled = new ReactiveProperty<bool>().AddTo(_disposables);
        // Holds -1 while no sheet is selected; GetTableData returns early for that value and
        // InitializeTable selects sheet 0 only from that state.
        SelectedSheetIndex = new ReactiveProperty<int>(-1).AddTo(_disposables);
        PreviewIsEnabled = new ReactiveProperty<bool>().AddTo(_disposables);
        DatabaseSource = new ReactiveProperty<DataTable>().AddTo(_disposables);
        // The label can later be replaced in OnDialogOpened when a deferred connection has
        // mergeable objects.
        OkButtonText = new ReactiveProperty<string>(Properties.Resx.Resource.DlgDbCnctOK).AddTo(_disposables);

        OpenFileCommand = new DelegateCommand(ShowFileOpen);
        // Closing leaves _buttonResult at Cancel, so CanCloseDialog may still ask for confirmation
        // and the log records the cancel.
        CancelCommand = new DelegateCommand(() =>
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        });
        OKCommand = new DelegateCommand(() =>
        {
            // ファイルを開いてないor別のファイルが入力された場合
            if (_tableSourceLoaderForPreview.FilePath != FilePath.Value && !InitializeTable(true))
            {
                // Officeが破損している場合error表示しない
                if (_installedAccessVersion != InstalledAccessVersion.X86 &&
                    _tableSourceLoaderForPreview.GetFileType(FilePath.Value) == DatabaseFileType.Database)
                {
                    return;
                }

                // An empty path is not reported as missing; it falls through to the generic open
                // error below.
                if (!string.IsNullOrEmpty(FilePath.Value) && !File.Exists(FilePath.Value))
                {
                    _windowService.ShowFileNotFoundErrorDialog(Path.GetFileName(FilePath.Value));
                    return;
                }

                _windowService.ShowOpenErrorDialog();
                return;
            }

            // The result is kept because the deferred path passes it back to the caller as
            // IsDatabaseSwitch.
            var needsShowChangeDatabaseDialog = NeedsShowChangeDatabaseDialog();
            if (needsShowChangeDatabaseDialog)
            {
                var result = _windowService.ShowSimpleQuestionDialog(Properties.Resx.Resource.MsgChangeAnotherDb, null, Properties.Resx.Resource.MsgDbFieldReset);
                if (result != ButtonResult.OK)
                {
                    return;
                }
            }

            // CSVファイルをタブで保存します。上書きしますか？等
            if (NeedsSaveAsNewCSVFile())
            {
                // On success SaveAsNewCSVFile has pointed FilePath at the new comma-separated
                // copy, and switching the delimiter to Comma makes the subscription reload the
                // preview from that copy before the values below are read.
                var ret = SaveAsNewCSVFile();
                if (!ret)
                {
                    return;
                }

                SelectedDelimiter.Value = DelimiterCollection.From(DelimiterType.Comma);
            }

            // Indexes the sheet list directly, so a selected sheet must exist by the time OK gets
            // here.
            var sheetName = SheetNameCollection[SelectedSheetIndex.Value];
            var useFirstRowAsHeader = FirstDataIsChecked.Value;
            var delimiter = SelectedDelimiter.Value.ModelValue;

            // In deferred mode the data is read once more and returned to the caller inside a
            // PendingDatabaseConnection instead of being applied to the edit-view loader; when the
            // read yields null, execution falls through to the direct connection below.
            if (_deferConnect)
            {
                var (data, _) = _tableSourceLoaderForPreview.GenerateTableData(FilePath.Value, sheetName, useFirstRowAsHeader, delimiter);
                if (data != null)
                {
                    var pending = new PendingDatabaseConnection
                    {
                        FilePath = FilePath.Value,
                        SheetName = sheetName,
                        UseFirstRowAsHeader = useFirstRowAsHeader,
                        Delimiter = delimiter,
                        Data = data
                    };
                    _buttonResult = ButtonResult.OK;
                    RequestClose.Invoke(new DialogResult(ButtonResult.OK, new DialogParameters
                    {
                        { "PendingConnection", pending },
                        { "IsDatabaseSwitch", needsShowChangeDatabaseDialog }
                    }));
                    return;
                }
            }

            // The edit-view loader is closed only when the file changes, so choosing another sheet
            // or delimiter of the same file keeps its open file.
            if (_tableSourceLoaderForEditView.FilePath != FilePath.Value)
            {
                _tableSourceLoaderForEditView.CloseFile();
            }
            _tableSourceLoaderForEditView.SetDataSources(FilePath.Value, sheetName, useFirstRowAsHeader, delimiter, true);
            _buttonResult = ButtonResult.OK;
            RequestClose.Invoke(new DialogResult(ButtonResult.OK));
        });
        LoadingRowCommand = new DelegateCommand<DataGridRowEventArgs>(LoadingRow);
        AutoGeneratingColumnCommand = new DelegateCommand<DataGridAutoGeneratingColumnEventArgs>(AutoGeneratingColumn);
        DelimiterChangedCommand = new DelegateCommand(GetTableData);
        FileDropCommand = new DelegateCommand<DragEventArgs>(
            e =>
            {
                // The final argument asks for data converted to the file-drop format, which yields
                // an array of paths.
                if (e.Data.GetData(DataFormats.FileDrop, true) is string[] cFileList)
                {

                    // Only the first dropped path with a supported extension is used; others are
                    // ignored, and with none the drop does nothing.
                    var accdbPath = cFileList.FirstOrDefault(FileKindUtil.IsSupportedDatabaseExtension);
                    if (accdbPath != null)
                    {
                        FilePath.Value = accdbPath;
                        // Runs without the data probe, so a drop that fails to read shows no open
                        // error from this command.
                        InitializeTable();
                    }
                }
            });
        FileDragOverCommand = new DelegateCommand<DragEventArgs>(
            e =>
            {
                if (e.Data.GetData(DataFormats.FileDrop, true) is string[] fileList)
                {
                    // The copy cursor is shown if any dragged file is supported, matching the drop
                    // handler, which picks the first supported one.
                    if (fileList.Any(FileKindUtil.IsSupportedDatabaseExtension))
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }

                    e.Handled = true;
                }
            });

        // Setup event streams
        FirstDataIsChecked.Subscribe(_ => GetTableData()).AddTo(_disposables);
        // ReactiveProperty replays its current value on subscribe by default, so each of these
        // subscriptions calls GetTableData once at once; with the index still -1 those calls
        // return without loading.
        SelectedSheetIndex.Subscribe(_ => GetTableData()).AddTo(_disposables);
        SelectedDelimiter.Subscribe(_ => GetTableData()).AddTo(_disposables);

        // Initialize
        InitEnable();
    }

    #endregion コンストラクタ

    #region IDialogAware
    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        // Confirmation is asked only when the dialog is leaving without OK, the edit-view loader
        // has no connection and merged objects exist; the answer decides whether it closes.
        if (_buttonResult != ButtonResult.OK && !_tableSourceLoaderForEditView.IsConnected && _hasMergedObjs)
        {
            var result = _windowService.ShowSimpleQuestionDialog(Properties.Resx.Resource.MsgCloseDb, null, Properties.Resx.Resource.MsgDbFieldReset);
            return result == ButtonResult.OK;
        }

        // Set only on the path that does not ask, and it makes ReloadFilePath ignore later reload
        // requests.
        _isDialogClosing = true;
        return true;
    }

    public void OnDialogClosed()
    {
        // ログ記録
        _logManager.StageDatabaseEditLog(DatabaseMode.Open, DatabaseSource.Value?.Rows.Count ?? 0, DatabaseSource.Value?.Columns.Count ?? 0, isPasteFormattedTable: false, result: _buttonResult.ToString());

        _tableSourceLoaderForPreview.CloseFile();
        // After this the reactive properties and their subscriptions no longer work, so the view
        // model is not reusable.
        _disposables.Dispose();
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Must be read first: OK, CanCloseDialog and NeedsShowChangeDatabaseDialog all use this
        // loader.
        _tableSourceLoaderForEditView = parameters.GetValue<TableSourceLoader>("TableSourceLoader");
        if (parameters.ContainsKey("useFirstRowAsHeader"))
        {
            // Set before the file is loaded so that GenerateTableNames and the preview use the
            // caller's header choice.
            FirstDataIsChecked.Value = parameters.GetValue<bool>("useFirstRowAsHeader");
        }

        if (parameters.ContainsKey("filename"))
        {
            FilePath.Value = parameters.GetValue<string>("filename");
            InitializeTable();
            if (parameters.ContainsKey("sheetname"))
            {
                var sheetName = parameters.GetValue<string>("sheetname");
                if (SheetNameCollection.Count > 0)
                {
                    var index = SheetNameCollection.IndexOf(sheetName);
                    // A sheet name not found in the new list falls back to the first sheet; with
                    // an empty list the index is left unchanged.
                    SelectedSheetIndex.Value = index == -1 ? 0 : index;
                }
            }
        }

        _hasMergedObjs = parameters.GetValue<bool>("HasMergedObjs");
        _lbxDatabaseFilePath = parameters.GetValue<string>("CurrentDatabaseFilePath");
        _lbxDatabaseTableName = parameters.GetValue<string>("CurrentDatabaseTableName");
        _deferConnect = parameters.GetValue<bool>("deferConnect");
        if (_deferConnect)
        {
            var hasMergeableObjs = parameters.GetValue<bool>("hasMergeableObjs");
            if (hasMergeableObjs)
            {
                // Only in deferred mode with mergeable objects does the OK button show the
                // DlgDbCnctNext text.
                OkButtonText.Value = Properties.Resx.Resource.DlgDbCnctNext;
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// True only for CSV/TXT files read with a non-comma delimiter, e.g. a tab-delimited text file;
    /// a database file or a comma CSV never needs a copy.
    /// </summary>
    private bool NeedsSaveAsNewCSVFile()
    {
        return _tableSourceLoaderForPreview.GetFileType(FilePath.Value) == DatabaseFileType.CsvTxt &&
               SelectedDelimiter.Value.ModelValue != DelimiterType.Comma;
    }

    private bool SaveAsNewCSVFile()
    {
        // The copy goes next to the source file when that folder is writable, otherwise into the
        // configured database folder; if neither is writable an error is shown and the save fails.
        var directoryName = Path.GetDirectoryName(FilePath.Value);
        if (!FileUtil.IsDirectoryWriteable(directoryName))
        {
            if (!FileUtil.IsDirectoryWriteable(_optionData.BasePath.DatabasePath))
            {
                _windowService.ShowSaveErrorDialog();
                return false;
            }
            directoryName = _optionData.BasePath.DatabasePath;
        }

        var path = FileUtil.GenerateNewFileName(Path.Combine(directoryName, Path.GetFileName(FilePath.Value)), ".csv");
        // %1 is replaced by the source file name and %2 by the name of the copy.
        var message = Properties.Resx.Resource.MsgSaveNewCsvMessage
            .Replace("%1", Path.GetFileName(FilePath.Value))
            .Replace("%2", Path.GetFileName(path));

        var bt = _windowService.ShowSimpleQuestionDialog(message);
        if (bt != ButtonResult.OK)
        {
            return false;
        }

        // Writes the already-converted preview table, with the header flag deciding whether the
        // first row holds column names.
        var ret = CsvUtil.SaveDataTableToCsvFile(path, DatabaseSource.Value, FirstDataIsChecked.Value, false);
        if (!ret)
        {
            var msg = Properties.Resx.Resource.MsgFailedToSaveNewCsv.Replace("%s", path);
            _windowService.ShowSimpleErrorDialog(msg);
            return false;
        }

        // Any cancel or failure returns false before this point, which makes OK abort without
        // changing the path.
        FilePath.Value = path;
        return true;
    }

    /// <summary>
    /// Reloads the current path unless the dialog is already closing.
    /// </summary>
    public void ReloadFilePath()
    {
        if (_isDialogClosing)
        {
            return;
        }

        InitializeTable();
    }

    private bool NeedsShowChangeDatabaseDialog()
    {
        // A file path in the edit-view loader counts as a live connection; otherwise the database
        // path and table name passed in through OnDialogOpened describe the current source.
        var isConnected = !string.IsNullOrEmpty(_tableSourceLoaderForEditView.FilePath);
        var connectedFilePath = isConnected ? _tableSourceLoaderForEditView.FilePath : _lbxDatabaseFilePath;
        var connectedTableName = isConnected ? _tableSourceLoaderForEditView.CurrentSheetName : _lbxDatabaseTableName;

        if (string.IsNullOrEmpty(connectedFilePath))
        {
            return false;
        }

        // Switching needs confirmation only when merged objects depend on the current source; with
        // no source or no merged objects the answer is false.
        if (!_hasMergedObjs)
        {
            return false;
        }

        var connectedTable = _tableSourceLoaderForEditView.GetDataSource(_tableSourceLoaderForEditView.CurrentSheetName);
        var hasScratchPad = false;
        // When merged objects exist but the edit-view loader has no table loaded, the new side is
        // compared without its DataTable.
        if (_hasMergedObjs && connectedTable == null)
        {
            hasScratchPad = true;
        }

        var isSameDatabase = DatabaseMergeFieldUtil.IsDatabaseSameAsCurrent(
            new DatabaseMergeFieldUtil.DatabaseDataTableSettings { FilePath = connectedFilePath, TableName = connectedTableName, DataTable = connectedTable },
            new DatabaseMergeFieldUtil.DatabaseDataTableSettings
            {
                FilePath = _tableSourceLoaderForPreview.FilePath,
                TableName = _tableSourceLoaderForPreview.GetFileType(FilePath.Value) == DatabaseFileType.CsvTxt
                    ? connectedTableName
                    : SheetNameCollection.Get(SelectedSheetIndex.Value),
                DataTable = hasScratchPad ? null : DatabaseSource.Value
            });

        return !isSameDatabase;
    }

    private void LoadingRow(DataGridRowEventArgs e)
    {
        // DataGrid row indexes start at 0, so the first row's header shows 1.
        e.Row.Header = e.Row.GetIndex() + 1;
    }

    private void AutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
    {
        // A bracketed binding path indexes the row by column name, so names containing dots or
        // other path characters still bind; the header shows the column's Caption.
        e.Column = new DataGridTextColumn
        {
            Binding = new System.Windows.Data.Binding("[" + e.PropertyName + "]")
            {
                Converter = new DataGridConverter()
            },
            Header = DatabaseSource.Value!.Columns[e.PropertyName]!.Caption
        };
    }

    private void ShowFileOpen()
    {
        var dirName = Path.GetDirectoryName(FilePath.Value);
        // The dialog starts in the current file's folder when it exists, otherwise in the
        // configured database folder.
        dirName = Directory.Exists(dirName) ? dirName : _optionData.BasePath.DatabasePath;
        _win32Service.OpenFileDialog(Properties.Resx.Resource.DlgOpenDbTitle, Properties.Resx.Resource.DlgOpenDbFilter, filename =>
        {
            FilePath.Value = filename;
            // A failed open shows an error except for a database-type file when the cached engine
            // version is not X86, the same rule the OK command applies.
            if (!InitializeTable(true) &&
                (_tableSourceLoaderForPreview.GetFileType(FilePath.Value) != DatabaseFileType.Database || _installedAccessVersion == InstalledAccessVersion.X86))
            {
                _windowService.ShowOpenErrorDialog();
            }
        }, dirName, false);
    }

    private bool InitializeTable(bool needCheckData = false)
    {
        // Each load starts from a clean state: preview file closed, sheet list empty and every
        // control disabled until GetTableData succeeds.
        _tableSourceLoaderForPreview.CloseFile();
        SheetNameCollection.Clear();
        InitEnable();
        var list = _tableSourceLoaderForPreview.GenerateTableNames(FilePath.Value, FirstDataIsChecked.Value);
        // A null list means the file could not be read, which leads to the engine check; an empty
        // list still returns true with no sheet selected.
        if (list != null)
        {
            SheetNameCollection.AddRange(list);
            if (SheetNameCollection.Count > 0 && SelectedSheetIndex.Value == -1)
            {
                // With needCheckData the first sheet's data is probed before anything is selected,
                // so an unreadable file returns false and leaves the index at -1.
                if (needCheckData && _tableSourceLoaderForPreview.GenerateTableData(FilePath.Value, SheetNameCollection[0],
                        FirstDataIsChecked.Value, SelectedDelimiter.Value.ModelValue).Item1 == null)
                {
                    return false;
                }

                // Changing the index from -1 fires the subscription, which loads the preview
                // through GetTableData.
                SelectedSheetIndex.Value = 0;
            }

            return true;
        }

        ShowInstalledAccessError();
        return false;
    }

    private void GetTableData()
    {
        // The grid is cleared by swapping in an empty table, but only once a table exists, so
        // DatabaseSource stays null until the first load.
        if (DatabaseSource.Value != null)
        {
            DatabaseSource.Value = new DataTable();
        }

        if (SelectedSheetIndex.Value == -1 || FilePath.Value == null)
        {
            return;
        }

        // A sheet name containing an apostrophe is refused: the error is shown, the path and sheet
        // list are reset and the index set to -1, which re-enters this method and returns at the
        // check above.
        if (SheetNameCollection[SelectedSheetIndex.Value].Contains("'"))
        {
            _windowService.ShowOpenErrorDialog();
            FilePath.Value = null;
            InitializeTable();
            SelectedSheetIndex.Value = -1;
            return;
        }

        var (table, _) = _tableSourceLoaderForPreview.GenerateTableData(FilePath.Value, SheetNameCollection[SelectedSheetIndex.Value],
            FirstDataIsChecked.Value, SelectedDelimiter.Value.ModelValue);
        // On a failed read the error is shown, but the enable flags are left as they were.
        if (table == null)
        {
            _windowService.ShowOpenErrorDialog();
            return;
        }

        // The grid shows a copy whose column names have been converted; AutoGeneratingColumn reads
        // captions from this copy.
        DatabaseSource.Value = DatabaseConverter.CreateColumnNameConvertedDataTable(table);
        SetEnable();
    }

    private void SetEnable()
    {
        // Database-type files enable the preview and hide the delimiter choice; any other type
        // shows the delimiter choice instead.
        if (_tableSourceLoaderForPreview.GetFileType(FilePath.Value) == DatabaseFileType.Database)
        {
            PreviewIsEnabled.Value = true;
            DelimiterIsVisible.Value = false;
        }
        else
        {
            PreviewIsEnabled.Value = false;
            DelimiterIsVisible.Value = true;
        }
        FirstDataIsEnabled.Value = true;
        OkIsEnabled.Value = true;
    }

    private void InitEnable()
    {
        FirstDataIsEnabled.Value = false;
        PreviewIsEnabled.Value = false;
        DelimiterIsVisible.Value = false;
        OkIsEnabled.Value = false;
    }

    private void ShowInstalledAccessError()
    {
        // Nothing is shown for an empty or missing path; the caller decides on any file-not-found
        // message.
        if (string.IsNullOrEmpty(FilePath.Value) || !File.Exists(FilePath.Value))
        {
            return;
        }

        // The cached version is what the OK command and ShowFileOpen later check to decide whether
        // to stay silent.
        _installedAccessVersion = _systemInfoService.GetInstalledAccessInfo();
        if (_tableSourceLoaderForPreview.GetFileType(FilePath.Value) == DatabaseFileType.Database)
        {
            // 必要Accessあり／32bit版未インストール
            if (_installedAccessVersion == InstalledAccessVersion.None)
            {
                // Need x86 version of Access Database Engine
                _windowService.ShowSimpleErrorDialog(Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessage1,
                    null,
                    Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessage2 + Environment.NewLine +
                    Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessage3 + Environment.NewLine +
                    Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessage4 + Environment.NewLine +
                    Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessage5,
                    Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessageUrl,
                    Properties.Resx.Resource.Msg32bitAccessNotInstalledErrorMessageUrlText);
            }
            // 必要Accessあり／64bit版MicrosoftOfficeインストール
            else if (_installedAccessVersion == InstalledAccessVersion.X64)
            {
                // Need x86 version of Office
                _windowService.ShowSimpleErrorDialog(Properties.Resx.Resource.Msg64bitOfficeEnvironmentErrorMessage1,
                    null,
                    Properties.Resx.Resource.Msg64bitOfficeEnvironmentErrorMessage2 + Environment.NewLine +
                    Properties.Resx.Resource.Msg64bitOfficeEnvironmentErrorMessage3);
            }
        }
    }

    #endregion

    private readonly IWin32Service _win32Service;
    private readonly ILogManager _logManager;
    private readonly ITableSourceLoader _tableSourceLoaderForPreview;
    /// <summary>
    /// Not readonly because it is assigned in OnDialogOpened; it stays null until then.
    /// </summary>
    private ITableSourceLoader _tableSourceLoaderForEditView;
    private readonly IWindowService _windowService;
    private readonly ISystemInfoService _systemInfoService;

    private readonly Preference _optionData;

    /// <summary>
    /// Set to OK just before closing with a result, which lets CanCloseDialog skip its question and
    /// puts OK in the close log.
    /// </summary>
    private ButtonResult _buttonResult = ButtonResult.Cancel;

    private readonly CompositeDisposable _disposables = new();

    private bool _hasMergedObjs = false;
    private bool _isDialogClosing = false;
    private string _lbxDatabaseFilePath = string.Empty;
    private string _lbxDatabaseTableName = string.Empty;
    private bool _deferConnect = false;

    /// <summary>
    /// Starts at None and is refreshed only by ShowInstalledAccessError for an existing file.
    /// </summary>
    private InstalledAccessVersion _installedAccessVersion = InstalledAccessVersion.None;
}
