/*
 * Holds the state behind a printer transfer screen. It keeps a list of local layout, bundle,
 * bitmap and CSV files to send, the list of files already stored on the printer, and the
 * selection, preview and count values bound to the view. InitializeTemplateProperties and
 * Initialize must run before files are added or converted, because they set the transfer service,
 * the per-model template folder and the transfer folder. GetTransferListContent builds each list
 * entry: it gives the entry a transfer name and a key, and splits a bundled .lbxs into a layout
 * detail plus an optional CSV detail. A transfer runs in two phases: ConvertToPD3 turns each
 * selected item into converted files and records a result per item, and TransferFile sends those
 * files, or SaveTransferFile writes them to a BLF or PDZ file. Changes to the selection flow
 * through SelectedChangedHandler, which refreshes the file count, the preview and the tri-state
 * select-all value.
 */
using PrinoRa.Wpf.Model.Enums;
using System.Collections.ObjectModel;
using PrinoRa.Wpf.Utils;
using LbxViewBase.Wpf.Util;
using System.IO;
using LibLbx;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;
using System.Windows.Media.Imaging;
using PrinoRa.Wpf.Model.Events;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Services;
using DatabaseType = LibLbx.DatabaseType;
using System.Collections.Specialized;
using PrinoRa.Wpf.ViewModels;
using System.Data;
using PrinoRa.Wpf.Properties.Resx;
using System.Windows;
using System.Windows.Controls;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Text.RegularExpressions;
namespace PrinoRa.Wpf.Model;

public class TransferProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Key choices for CSV details. A database file takes no key, so "-" is its only option and
    /// also the key it is created with.
    /// </summary>
    private static readonly string[] CsvKeyList = new string[] { "-" };

    /// <summary>
    /// Number of files a transfer will send. A bundle that carries a CSV counts as two.
    /// UpdateTransferFileCount recomputes it, and the Phoenix path of TransferFile sets it to 1.
    /// </summary>
    private int _transferFileCount;
    private ILbxObjectHandler _lbxObjectHandler;
    /// <summary>
    /// Loader for the CSV preview, set by Initialize; the edit-view loader on the next line is read
    /// only when the layout's database is not a CSV file.
    /// </summary>
    private ITableSourceLoader _tableSourceLoader;
    private ITableSourceLoader _tableSourceLoaderFromEditView;
    private readonly IWindowService _windowService;
    private readonly IWin32Service _win32Service;
    private readonly ITransferInfoService _transferInfoService;
    private readonly ITransferFactoryService _transferFactoryService;
    private readonly ILbxFactoryService _lbxFactoryService;
    private readonly IEventAggregator _eventAggregator;
    private readonly ILbxsHelperService _lbxsHelperService;
    private readonly IDirectoryPathService _directoryPathService;
    /// <summary>
    /// Set by Cancel and read by TransferFile only between list items, so the files of the current
    /// item are still sent.
    /// </summary>
    private bool _isCanceled;
    private string _transferDirPath;
    private string _transferTemplateDirPath;
    /// <summary>
    /// Database file of the edited layout, empty for bundles. PutFileInTransferTemplateDir may
    /// replace it with a same-named file found near the layout.
    /// </summary>
    private string _databaseFileName;
    /// <summary>
    /// Stored by SavePhoenixTransferParameters and passed to TransferViaPhoenix and
    /// DeletePd3ContentsViaPhoenix.
    /// </summary>
    private string _password;
    private CommunicationType _communicationType;
    private PrinterInfo _printerInfo;
    private LbxFileOperator _lbxFileOperator;
    private SaveLbxsFileAgent _saveLbxsFileAgent;
    /// <summary>
    /// Transfer service for the current printer. InitializeTemplateProperties and
    /// LoadTransferFilePrinterFileList replace it whenever the printer info changes, so later calls
    /// go to the current printer.
    /// </summary>
    private ITransferService _transferService;

    public ObservableCollection<TransferListContent> TransferList { get; }

    public ObservableCollection<PrinterFileListContent> PrinterFileList { get; }

    /// <summary>
    /// Items selected in the view. Changes to this collection, not to TransferList, drive the file
    /// count, the preview and IsSelectedFiles.
    /// </summary>
    public ObservableCollectionExtended<TransferListContent> SelectedItems { get; }

    /// <summary>
    /// Last list read from the printer. It keeps the entries with KeyNo 0, which PrinterFileList
    /// leaves out.
    /// </summary>
    public Pd3Information[] PrinterFileInfo { get; private set; }

    /// <summary>
    /// Tri-state select-all value: true when every item is selected, false when none is selected or
    /// the list is empty, and null when only some are. For example, with 3 items and 1 selected it
    /// returns null.
    /// </summary>
    public bool? IsAllTransferFilesSelected
    {
        get
        {
            if (TransferList == null || TransferList.Count == 0) return false;

            var selectedCount = TransferList.Count(x => x.IsSelected);

            if (selectedCount == TransferList.Count) return true;
            if (selectedCount == 0) return false;
            return null;
        }
        set
        {
            // A null value comes from the indeterminate state of a three-state check box. It is
            // ignored so that a mixed selection is not overwritten.
            if (value == null) return;
            // Compares against the computed getter, so setting the state the list already has
            // changes nothing.
            if (IsAllTransferFilesSelected == value) return;
            ToggleAllSelection(value.Value);
            // Raised by hand because the value is computed from TransferList and has no backing
            // field to notify from.
            RaisePropertyChanged(nameof(IsAllTransferFilesSelected));
        }
    }

    public int TransferFileCount
    {
        get => _transferFileCount;
        private set => SetProperty(ref _transferFileCount, value);
    }

    public ReactiveProperty<bool> IsSelectedFiles { get; }

    public ReactiveProperty<bool> IsShowDatabase { get; }

    public ReactiveProperty<bool> IsShowImage { get; }

    public ReactiveProperty<bool> IsSelectedExist { get; }

    public ReactiveProperty<DataTable> DatabaseSource { get; }

    public ReactiveProperty<BitmapImage> PreviewImage { get; }

    public ReactiveProperty<bool> ContainsCustomCommand { get; }

    /// <summary>
    /// True when any listed item carries a transfer warning. TransferListChangedHandler re-raises
    /// it whenever the list changes.
    /// </summary>
    public bool IsWarningAreaVisible
    {
        get
        {
            if (TransferList == null || TransferList.Count == 0) return false;

            return TransferList.Any(x => x.IsShowTransferWarning);
        }
    }

    private readonly CompositeDisposable _disposables = new CompositeDisposable();

    /// <summary>
    /// Per-item results of the last non-Phoenix TransferFile run, cleared at the start of each run.
    /// </summary>
    public Dictionary<TransferListContent, TransferResultType> TransferResultDict { get; private set; }

    /// <summary>
    /// Per-item results of the last ConvertToPD3 run, cleared at its start and also returned by it.
    /// </summary>
    public Dictionary<TransferListContent, ConvertResultType> ConvertResultDict { get; private set; }

    /// <summary>
    /// Number of converted files sent so far in the current TransferFile run, updated after each
    /// successful send.
    /// </summary>
    public int TransferSuccessCount { get; private set; }

    public TransferProperty(IWindowService windowService,
                            IWin32Service win32Service,
                            ITransferInfoService transferInfoService,
                            ITransferFactoryService transferFactoryService,
                            ILbxFactoryService lbxFactoryService,
                            IEventAggregator eventAggregator,
                            ILbxsHelperService lbxsHelperService,
                            IDirectoryPathService directoryPathService)
    {
        _windowService = windowService;
        _win32Service = win32Service;
        _transferInfoService = transferInfoService;
        _transferFactoryService = transferFactoryService;
        _lbxFactoryService = lbxFactoryService;
        _eventAggregator = eventAggregator;
        _lbxsHelperService = lbxsHelperService;
        _directoryPathService = directoryPathService;

        TransferList = new ObservableCollection<TransferListContent>();
        PrinterFileList = new ObservableCollection<PrinterFileListContent>();
        IsSelectedFiles = new ReactiveProperty<bool>().AddTo(_disposables);
        IsShowDatabase = new ReactiveProperty<bool>().AddTo(_disposables);
        IsShowImage = new ReactiveProperty<bool>().AddTo(_disposables);
        // Starts true so that the missing-file state stays off before anything is selected;
        // UpdatePreview also resets it to true when the selection empties.
        IsSelectedExist = new ReactiveProperty<bool>(true).AddTo(_disposables);
        DatabaseSource = new ReactiveProperty<DataTable>().AddTo(_disposables);
        SelectedItems = new ObservableCollectionExtended<TransferListContent>();
        PreviewImage = new ReactiveProperty<BitmapImage>().AddTo(_disposables);
        ContainsCustomCommand = new ReactiveProperty<bool>().AddTo(_disposables);
        ConvertResultDict = new Dictionary<TransferListContent, ConvertResultType>();
        TransferResultDict = new Dictionary<TransferListContent, TransferResultType>();
        _isCanceled = false;

        // Both handlers are attached here and detached by the disposable added below, so Dispose
        // also unhooks them from the collections.
        TransferList.CollectionChanged += TransferListChangedHandler;
        ((ObservableCollection<TransferListContent>)SelectedItems).CollectionChanged += SelectedChangedHandler;
        _disposables.Add(Disposable.Create(() =>
        {
            ((ObservableCollection<TransferListContent>)SelectedItems).CollectionChanged -= SelectedChangedHandler;
            TransferList.CollectionChanged -= TransferListChangedHandler;
        }));
    }

    public void Dispose()
    {
        // Disposes the reactive properties and runs the disposable that detaches the collection
        // handlers.
        _disposables.Dispose();
    }

    /// <summary>
    /// Must run before the template and conversion methods. It sets the transfer service for the
    /// printer and creates the per-model template folder. For a bundle the database name is left
    /// empty, so PutFileInTransferTemplateDir copies no separate database.
    /// </summary>
    public void InitializeTemplateProperties(ILbxObjectHandler lbxObjectHandler, ITableSourceLoader tableSourceLoaderFromEditView, PrinterInfo printerInfo, LbxFileOperator lbxFileOperator, SaveLbxsFileAgent saveLbxsFileAgent)
    {
        _tableSourceLoaderFromEditView = tableSourceLoaderFromEditView;
        _lbxObjectHandler = lbxObjectHandler;
        _printerInfo = printerInfo;
        _lbxFileOperator = lbxFileOperator;
        _databaseFileName = _lbxFileOperator.IsLbxs ? "" : _lbxObjectHandler.Lbx.DatabaseFileName;
        _saveLbxsFileAgent = saveLbxsFileAgent;
        _transferService = _transferFactoryService.Get(_printerInfo);
        InitTransferTemplateDir(_printerInfo.Model);
    }

    /// <summary>
    /// Sets the loader for the CSV preview and the folder where converted CSV copies and PDZ
    /// staging folders are written. ConvertCsv, ConvertLbxs and SaveTransferFile depend on this
    /// folder.
    /// </summary>
    public void Initialize(ITableSourceLoader tableSourceLoader, string transferDirPath)
    {
        _tableSourceLoader = tableSourceLoader;
        _transferDirPath = transferDirPath;
    }

    private void InitTransferTemplateDir(string modelName)
    {
        // The template folder is one sub-folder per printer model under the application data
        // folder. It is created if missing so that later saves into it do not fail.
        _transferTemplateDirPath = Path.Combine(_directoryPathService.GetApplicationDataDirPath(SharedDirType.TransferTemplate), modelName);
        if (!Directory.Exists(_transferTemplateDirPath)) Directory.CreateDirectory(_transferTemplateDirPath);
    }

    /// <summary>
    /// Skips a file whose source path is already listed. Unsupported extensions make
    /// GetTransferListContent return null, so nothing is added for them.
    /// </summary>
    public void AddDisplayTransferContent(string sourceFile)
    {
        if (TransferList.Any(file => file.SourceFilePath == sourceFile)) return;
        TransferListContent transferListContent = GetTransferListContent(sourceFile);
        if (transferListContent != null) TransferList.Add(transferListContent);
    }

    /// <summary>Transfer対象のLBXファイルをTransfer用フォルダへ配置する。</summary>
    /// <param name="currentLbxFilePath">配置対象のLBXファイルパス</param>
    /// <returns>LBXファイルとデータベースファイルのパス</returns>
    /// <exception cref="Exception">LBXの保存処理で例外が発生した場合</exception>
    public (string LbxFilePath, string DatabaseFilePath) PutFileInTransferTemplateDir(string currentLbxFilePath, string defaultJobName)
    {
        // The edited layout or bundle is saved into the template folder first, so the database
        // handling below and the returned path refer to a real file.
        var lbxFilePath = PutLbxFileInTransferTemplateDir(currentLbxFilePath, defaultJobName);
        var databaseFilePath = "";

        // The database is copied only when the printer accepts CSV transfers and the layout names
        // a database file.
        if (_transferService.GetTransferableExtensions().Contains("csv") && !string.IsNullOrEmpty(_databaseFileName))
        {
            // If the stored name is not an existing absolute path, a file with the same name is
            // looked up relative to the layout. The stored name is replaced only when such a file
            // is found.
            if (!(Path.IsPathRooted(_databaseFileName) && File.Exists(_databaseFileName)))
            {
                var existsSameDatabaseFilePath = FileUtil.ExistsSameNameFileInSpecificFileLocation(Path.GetFileName(_databaseFileName), currentLbxFilePath);
                if (!string.IsNullOrEmpty(existsSameDatabaseFilePath)) _databaseFileName = existsSameDatabaseFilePath;
            }

            databaseFilePath = PutCsvFileInTransferTemplateDir(_databaseFileName);
        }
        // Repoints the saved layout copy at the copied CSV. When no CSV was copied, the layout
        // gets an empty database name.
        ChangeTemaplateDatabaseSource(lbxFilePath, databaseFilePath);
        return (lbxFilePath, databaseFilePath);
    }

    /// <summary>
    /// Ensures the layout and the optional CSV are both listed and selected. Existing entries are
    /// only marked selected, and missing ones are created and added; an empty csvFile stops after
    /// the layout.
    /// </summary>
    public void AddDisplayTransferTemplateContent(string lbxFile, string csvFile)
    {
        var lbxTransferContent = TransferList.FirstOrDefault(file => file.SourceFilePath == lbxFile);
        if (lbxTransferContent != null) lbxTransferContent.IsSelected = true;
        else
        {
            var transferListContent = GetTransferListContent(lbxFile);
            if (transferListContent != null)
            {
                transferListContent.IsSelected = true;
                TransferList.Add(transferListContent);
            }
        }

        if (string.IsNullOrEmpty(csvFile)) return;

        var csvTransferContent = TransferList.FirstOrDefault(file => file.SourceFilePath == csvFile);
        if (csvTransferContent != null) csvTransferContent.IsSelected = true;
        else
        {
            var transferListContent = GetTransferListContent(csvFile);
            if (transferListContent != null)
            {
                transferListContent.IsSelected = true;
                TransferList.Add(transferListContent);
            }
        }
    }

    /// <summary>
    /// Works only on .lbx files, so bundles are left unchanged. The table name, fields and merge
    /// styles are read before the database file name and type are changed, then written back
    /// unchanged, and the layout is saved over the same path.
    /// </summary>
    private void ChangeTemaplateDatabaseSource(string lbxFilePath, string csvFilePath)
    {
        if (Path.GetExtension(lbxFilePath) != ".lbx") return;

        var lbx = _lbxFactoryService.CreateFromPath(lbxFilePath);
        string tableName = lbx.DatabaseTableName;
        DatabaseField[] fields = lbx.GetDatabaseFields();
        DatabaseMergeFieldStyle[] styles = lbx.GetDatabaseMergeFieldStyles();
        lbx.DatabaseFileName = csvFilePath;
        lbx.DatabaseTableName = tableName;
        lbx.DatabaseType = DatabaseType.File;
        lbx.SetDatabaseFields(fields);
        lbx.SetDatabaseMergeFieldStyles(styles);
        lbx.Save(lbxFilePath);
    }

    /// <summary>
    /// Order matters here: the service is switched to the new printer first, then the printer list
    /// is cleared, the transfer list is rebuilt from stored info, and finally the printer is
    /// queried.
    /// </summary>
    public async Task LoadTransferFilePrinterFileList(PrinterInfo printerInfo)
    {
        _printerInfo = printerInfo;
        _transferService = _transferFactoryService.Get(_printerInfo);
        PrinterFileList.Clear();
        LoadTransferPrinterFileList();
        await LoadPrinterFileList();
    }

    /// <summary>
    /// Rebuilds the list from the stored per-model info, reusing the stored transfer names, keys
    /// and bundle CSV names. Files that yield null are skipped.
    /// </summary>
    public void LoadTransferPrinterFileList()
    {
        TransferList.Clear();
        foreach (var modelFile in _transferInfoService.GetModelFileInfo(_printerInfo.Model))
        {
            TransferListContent transferListContent = GetTransferListContent(modelFile.FilePath, null, modelFile.TransferName, modelFile.SelectedKey, modelFile.CsvTransferNameFromLbxs);
            if (transferListContent != null) TransferList.Add(transferListContent);
        }
    }

    public async Task LoadPrinterFileList(CancellationToken ct = default)
    {
        try
        {
            // The printer is read on a thread-pool task. The full result is kept in
            // PrinterFileInfo before it is filtered.
            PrinterFileInfo = await Task.Run(() => _transferService.GetPd3InformationList());
            var tempList = new List<PrinterFileListContent>();
            if (PrinterFileInfo != null)
            {
                foreach (var pd3 in PrinterFileInfo)
                {
                    // Entries with KeyNo 0 are left out of the displayed list.
                    if (pd3.KeyNo == 0) continue;
                    tempList.Add(new PrinterFileListContent(pd3.Name, pd3.Size, pd3.LastUpdated, pd3.Type, pd3.KeyNo, pd3.DatabaseName, pd3));
                }
            }
            // Cancellation is checked after the printer read and before the UI update, so a
            // canceled call leaves PrinterFileList as it was.
            ct.ThrowIfCancellationRequested();
            // Items are added through the application dispatcher, so the bound collection changes
            // on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (var item in tempList)
                {
                    PrinterFileList.Add(item);
                }
            }));
        }
        catch { }
    }

    /// <summary>
    /// Builds a list entry from the file extension; the comparisons lowercase the extension, so
    /// ".LBX" matches. It returns null for unknown extensions, and for .csv when the printer does
    /// not accept CSV. Names not given are generated so that they avoid names already in the list.
    /// </summary>
    private TransferListContent GetTransferListContent(string filePath, string sourcePath = null, string transferName = null, string selectedKey = null, string csvTransferNameFromLbxs = null)
    {
        // Collects the transfer names in use: the first detail of every item, plus the CSV detail
        // of each bundle that has one. Database names are also collected separately for
        // GenerateTransferName.
        var transferNameList = TransferList.Select(file => file.TransferListContentDetails[0].TransferName.Trim()).ToList();
        var transferNameListOnlyDatabase = TransferList.Where(f => f.IsCsv).Select(file => file.TransferListContentDetails[0].TransferName.Trim()).ToList();

        foreach (var transferListContentLbxs in TransferList.Where(f => f.IsLbxs && f.TransferListContentDetails.Length > 1))
        {
            transferNameList.Add(transferListContentLbxs.TransferListContentDetails[1].TransferName.Trim());
            transferNameListOnlyDatabase.Add(transferListContentLbxs.TransferListContentDetails[1].TransferName.Trim());
        }

        // A supplied name or key is kept as given. Otherwise the name is generated and the key is
        // the lowest free key from GetAssignKeyForLbx.
        transferName = string.IsNullOrEmpty(transferName) ? TransferFileUtil.GenerateTransferName(filePath, transferNameList, transferNameListOnlyDatabase) : transferName;
        selectedKey = string.IsNullOrEmpty(selectedKey) ? GetAssignKeyForLbx() : selectedKey;
        // The calls in this class never pass sourcePath, so the detail location is the file path
        // itself.
        var path = string.IsNullOrEmpty(sourcePath) ? filePath : sourcePath;
        var isSupportedCsv = _transferService.GetTransferableExtensions().Contains("csv");

        if (Path.GetExtension(filePath).ToLower() == ".lbx")
        {
            var fileDetail = new TransferListContentDetails(filePath, transferName, path, GetKeyList(), selectedKey, CheckDuplicateKey, UpdateTransferFileCount);
            // The layout is scanned for settings the transfer cannot carry. The flags travel with
            // the item, and ConvertLbx later acts on them through IsShowTransferWarning.
            var settings = InvalidTransferSettings(filePath);
            return new TransferListContent(filePath, settings, RemoveFile, fileDetail);
        }
        else if (Path.GetExtension(filePath).ToLower() == ".bmp")
        {
            var fileDetail = new TransferListContentDetails(filePath, transferName, path, GetKeyList(), selectedKey, CheckDuplicateKey, UpdateTransferFileCount);
            return new TransferListContent(filePath, InvalidTransferSetting.NONE, RemoveFile, fileDetail);
        }
        else if (isSupportedCsv && Path.GetExtension(filePath).ToLower() == ".csv")
        {
            // A CSV detail always gets the single "-" key, so it never competes for a numbered
            // key.
            var fileDetail = new TransferListContentDetails(filePath, transferName, path, CsvKeyList, "-", CheckDuplicateKey, UpdateTransferFileCount);
            return new TransferListContent(filePath, InvalidTransferSetting.NONE, RemoveFile, fileDetail);
        }
        else if (Path.GetExtension(filePath).ToLower() == ".lbxs")
        {
            // The bundle is unpacked into a temporary folder to read its layout and CSV. Both
            // success branches delete that folder before returning, so the details point at paths
            // that no longer exist.
            if (_lbxsHelperService.LoadLbxs(filePath, out var lbxFilePath, out var csvFilePath, out _))
            {
                var tempDirPath = Path.GetDirectoryName(lbxFilePath);
                var fileDetail = new TransferListContentDetails(lbxFilePath, transferName, path, GetKeyList(), selectedKey, CheckDuplicateKey, UpdateTransferFileCount);
                var settings = InvalidTransferSettings(lbxFilePath);

                // A second CSV detail is created only when the bundle holds a CSV and the printer
                // accepts CSV; otherwise the entry has a single layout detail.
                if (string.IsNullOrEmpty(csvFilePath) || !isSupportedCsv)
                {
                    DeleteTempDir(tempDirPath);
                    return new TransferListContent(filePath, settings, RemoveFile, fileDetail);
                }

                // A stored CSV name is reused; otherwise one is generated from the bundle's CSV
                // file against the names in use.
                var csvTransferName = string.IsNullOrEmpty(csvTransferNameFromLbxs) ? TransferFileUtil.GenerateTransferName(csvFilePath, transferNameList, transferNameListOnlyDatabase) : csvTransferNameFromLbxs;
                var fileDetailCsv = new TransferListContentDetails(csvFilePath, csvTransferName, path, CsvKeyList, "-", CheckDuplicateKey, UpdateTransferFileCount);
                DeleteTempDir(tempDirPath);
                return new TransferListContent(filePath, settings, RemoveFile, fileDetail, fileDetailCsv);
            }
            else
            {
                // When the bundle cannot be unpacked, the detail gets the placeholder path
                // "*.lbx". A CSV detail is added only when a stored CSV name was passed in, as
                // happens when reloading saved per-model info.
                var fileDetail = new TransferListContentDetails("*.lbx", transferName, path, GetKeyList(), selectedKey, CheckDuplicateKey, UpdateTransferFileCount);

                if (string.IsNullOrEmpty(csvTransferNameFromLbxs)) return new TransferListContent(filePath, InvalidTransferSetting.NONE, RemoveFile, fileDetail);
                var fileDetailCsv = new TransferListContentDetails("*.csv", csvTransferNameFromLbxs, path, CsvKeyList, "-", CheckDuplicateKey, UpdateTransferFileCount);
                return new TransferListContent(filePath, InvalidTransferSetting.NONE, RemoveFile, fileDetail, fileDetailCsv);
            }
        }
        else return null;
    }

    /// <summary>
    /// Deletes recursively and does nothing when the folder does not exist.
    /// </summary>
    private static void DeleteTempDir(string filePath)
    {
        if (Directory.Exists(filePath))
            Directory.Delete(filePath, recursive: true);
    }

    /// <summary>
    /// Saves the bundle or the layout into the template folder under the source file name, or under
    /// defaultJobName plus the matching extension when there is no file name. Returns the
    /// destination path.
    /// </summary>
    private string PutLbxFileInTransferTemplateDir(string fileName, string defaultJobName)
    {
        var destPath = "";

        if (_lbxFileOperator.IsLbxs)
        {
            destPath = Path.Combine(_transferTemplateDirPath, string.IsNullOrEmpty(fileName) ? defaultJobName + ".lbxs" : Path.GetFileName(fileName));
            _saveLbxsFileAgent.SaveLbxsFile(destPath, false, false);
        }
        else
        {
            destPath = Path.Combine(_transferTemplateDirPath, string.IsNullOrEmpty(fileName) ? defaultJobName + ".lbx" : Path.GetFileName(fileName));
            _lbxObjectHandler.Lbx.Save(destPath);
        }
        return destPath;
    }

    private string PutCsvFileInTransferTemplateDir(string fileName)
    {
        // For a CSV source, a header line is added to the copy when the layout does not take field
        // names from the top line; otherwise the copy is converted to UTF-16LE.
        if (Path.GetExtension(fileName).ToLower() == ".csv")
        {
            var destPath = Path.Combine(_transferTemplateDirPath, Path.GetFileName(fileName));
            if (!_lbxObjectHandler.Lbx.IsFieldNameFromDatabaseTopLine) CsvUtil.AddHeaderLineToCsvFile(fileName, destPath);
            else CsvUtil.ConvertCSVToUTF16LE(fileName, destPath);

            return destPath;
        }

        // For other database types, the current sheet of the edit view's loader is read, every
        // value is formatted as a string, column names are converted, and the table is saved as a
        // CSV with the same base name.
        var dataTable = DatabaseConverter.CreateColumnNameConvertedDataTable(GetFormatDataTable(_tableSourceLoaderFromEditView.GetDataSource(_tableSourceLoaderFromEditView.CurrentSheetName)));
        var destCsvPath = Path.Combine(_transferTemplateDirPath, Path.GetFileNameWithoutExtension(fileName) + ".csv");
        CsvUtil.SaveDataTableToCsvFile(destCsvPath, dataTable, true);
        return destCsvPath;
    }

    /// <summary>
    /// Builds "-" followed by "1" to the key count. For example, a count of 3 gives ["-", "1", "2",
    /// "3"], and a count of 0 gives only "-".
    /// </summary>
    private string[] GetKeyList()
    {
        var keyCount = _transferService.GetKeyCount();
        return Enumerable.Range(1, keyCount).Select(i => i.ToString()).Prepend("-").ToArray();
    }

    /// <summary>
    /// Picks the lowest numbered key that no listed item uses in its first detail; bitmap keys are
    /// excluded too. For example, with keys 1 to 3 and "1" and "3" taken, it returns "2". With all
    /// keys taken it returns "-". MinBy with int.Parse orders numerically, so "2" comes before
    /// "10".
    /// </summary>
    private string GetAssignKeyForLbx()
    {
        var assignedKeys = TransferList.Select(file => file.TransferListContentDetails[0].SelectedKey).ToList();
        var availableKeys = GetKeyList().Where(val => val != "-").Except(assignedKeys);
        if (!availableKeys.Any()) return "-";
        return availableKeys.MinBy(int.Parse);
    }

    /// <summary>
    /// Checks the key against the first-detail keys of the same kind of item. "-" is never a
    /// duplicate. The error dialog is queued on the dispatcher, and the method returns true without
    /// waiting for it.
    /// </summary>
    private bool CheckDuplicateKey(string selectedKey, bool isLbx)
    {
        var isDuplicateKey = false;
        // Layouts and bundles share one key space, and bitmaps have a separate one.
        var targetKeys = isLbx ? TransferList.Where(file => file.IsLbx || file.IsLbxs) : TransferList.Where(file => file.IsBmp);

        if (selectedKey != "-")
        {
            if (targetKeys.Select(file => file.TransferListContentDetails[0].SelectedKey).Contains(selectedKey))
            {
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _windowService.ShowSimpleErrorDialog(Resource.DlgTransferErrorAlreadyMappedMsg.Replace("%s", selectedKey));
                }));

                isDuplicateKey = true;
            }
        }

        return isDuplicateKey;
    }

    /// <summary>
    /// Passed to each TransferListContent as the callback that removes it from the list.
    /// </summary>
    private void RemoveFile(TransferListContent file)
    {
        TransferList.Remove(file);
    }

    /// <summary>
    /// Sets IsSelected on every item inside the scope returned by SelectedItems.StopUpdating; the
    /// using block ends that scope after the loop.
    /// </summary>
    private void ToggleAllSelection(bool isSelected)
    {
        using (SelectedItems.StopUpdating())
        {
            foreach (var transferFile in TransferList)
                transferFile.IsSelected = isSelected;
        }
    }

    /// <summary>
    /// Runs on every selection change: it updates the has-selection flag, recounts files, previews
    /// the last selected item and re-raises the select-all value.
    /// </summary>
    private void SelectedChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        IsSelectedFiles.Value = !SelectedItems.Count.Equals(0);
        UpdateTransferFileCount();
        // The preview follows the last item in SelectedItems. With an empty selection,
        // UpdatePreview receives null and hides both preview areas.
        UpdatePreview(SelectedItems.LastOrDefault());
        RaisePropertyChanged(nameof(IsAllTransferFilesSelected));
    }

    /// <summary>
    /// Both properties are computed from TransferList, so they are re-raised on every list change.
    /// </summary>
    private void TransferListChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsAllTransferFilesSelected));
        RaisePropertyChanged(nameof(IsWarningAreaVisible));
    }

    /// <summary>
    /// Counts the files a transfer will send. For example, one layout, one CSV and one bundle
    /// carrying a CSV give 1 + 1 + 2 = 4.
    /// </summary>
    private void UpdateTransferFileCount()
    {
        var lbxItemCount = SelectedItems.Count(file => file.IsLbx);
        var csvItemCount = SelectedItems.Count(file => file.IsCsv);
        var bmpItemCount = SelectedItems.Count(file => file.IsBmp);

        var lbxsItems = SelectedItems.Where(file => file.IsLbxs);
        var lbxsItemCount = lbxsItems.Count(f => f.TransferListContentDetails.Length == 1) + (2 * lbxsItems.Count(f => f.TransferListContentDetails.Length > 1));

        TransferFileCount = lbxItemCount + bmpItemCount + csvItemCount + lbxsItemCount;
    }

    /// <summary>
    /// Chooses the preview by file kind. If the source file is missing, only IsSelectedExist goes
    /// false, and the show flags keep their previous values.
    /// </summary>
    private void UpdatePreview(TransferListContent selectedFile)
    {
        if (selectedFile is null)
        {
            IsShowImage.Value = false;
            IsShowDatabase.Value = false;
            IsSelectedExist.Value = true;
            return;
        }

        IsSelectedExist.Value = File.Exists(selectedFile.SourceFilePath);

        if (IsSelectedExist.Value)
        {
            if (selectedFile.IsCsv)
            {
                IsShowDatabase.Value = true;
                IsShowImage.Value = false;
                UpdateCsvPreview(selectedFile);
            }
            if (selectedFile.IsLbx || selectedFile.IsLbxs)
            {
                IsShowImage.Value = true;
                IsShowDatabase.Value = false;
                UpdateLbxPreview(selectedFile);
            }
            if (selectedFile.IsBmp)
            {
                IsShowImage.Value = true;
                IsShowDatabase.Value = false;
                UpdateBmpPreview(selectedFile);
            }
        }
    }

    private void UpdateCsvPreview(TransferListContent file)
    {
        // Table names are generated before the table data is read from the same path; the first
        // item of the returned tuple is the table shown.
        _tableSourceLoader.GenerateTableNames(file.SourceFilePath, false);
        var dataTable = _tableSourceLoader.GenerateTableData(file.SourceFilePath, "-", true, DelimiterType.Comma).Item1;
        DatabaseSource.Value = DatabaseConverter.CreateColumnNameConvertedDataTable(dataTable);

        // A null converted table is treated like a missing file.
        if (DatabaseSource.Value == null) IsSelectedExist.Value = false;
    }

    /// <summary>
    /// For a bundle, the layout is unpacked first and the preview is taken from the unpacked
    /// layout. A bundle that cannot be unpacked clears the preview and is marked missing.
    /// </summary>
    private void UpdateLbxPreview(TransferListContent file)
    {
        var path = file.SourceFilePath;
        ContainsCustomCommand.Value = false;
        var tempDirPath = string.Empty;

        if (file.IsLbxs)
        {
            if (_lbxsHelperService.LoadLbxs(file.SourceFilePath, out var lbxFilePath, out var csvFilePath, out var _))
            {
                tempDirPath = Path.GetDirectoryName(lbxFilePath);
                path = lbxFilePath;
            }
            else
            {
                PreviewImage.Value = null;
                IsSelectedExist.Value = false;
                return;
            }
        }

        var lbx = _lbxFactoryService.CreateFromPath(path);
        // The preview comes back as a file path from the transfer service of the current printer.
        // An empty path means no preview and is treated as a missing file.
        var preview = _transferFactoryService.Get(_printerInfo).GetTransferPreview(lbx);
        if (string.IsNullOrEmpty(preview))
        {
            PreviewImage.Value = null;
            IsSelectedExist.Value = false;
        }
        else
        {
            PreviewImage.Value = SaveBitmapUtil.GenerateBitmapPreview(preview);
            // The custom-command flag is set only when the printer model supports custom commands
            // and the layout has a transfer script.
            ContainsCustomCommand.Value = PrinterUtil.IsCustomCommandSupportedPrinter(_printerInfo.Model) && !string.IsNullOrEmpty(lbx.GetSummaryInformation().TransferScript);
            // The preview folder and the unpacked bundle folder are removed only after
            // GenerateBitmapPreview has returned.
            DeleteTempDir(Path.GetDirectoryName(preview));
            DeleteTempDir(tempDirPath);
        }
    }

    private void UpdateBmpPreview(TransferListContent file)
    {
        ContainsCustomCommand.Value = false;
        // Any failure to read the bitmap clears the preview and marks the file missing.
        try
        {
            PreviewImage.Value = SaveBitmapUtil.GenerateBitmapPreview(file.SourceFilePath);
        }
        catch
        {
            PreviewImage.Value = null;
            IsSelectedExist.Value = false;
        }
    }

    /// <summary>
    /// Clones the schema, retypes every column to string while the copy has no rows (ADO.NET allows
    /// a DataType change only then), and then copies every value through FormatDataByOS.
    /// </summary>
    private static DataTable GetFormatDataTable(DataTable data)
    {
        var copiedTable = data.Clone();

        foreach (DataColumn column in copiedTable.Columns)
        {
            column.DataType = typeof(string);
        }

        foreach (DataRow row in data.Rows)
        {
            var copiedRow = copiedTable.NewRow();

            for (int i = 0; i < data.Columns.Count; i++)
            {
                copiedRow[i] = DatabaseConverter.FormatDataByOS(row[i]);
            }

            copiedTable.Rows.Add(copiedRow);
        }

        return copiedTable;
    }

    /// <summary>
    /// Collects flags with |=. One flag is for a merge into a joined database field. For printers
    /// without custom-command support, further flags are for print-time date/time objects whose
    /// addition period exceeds ±999, whose period comes from a database field, or which use
    /// half-width digits.
    /// </summary>
    private InvalidTransferSetting InvalidTransferSettings(string filePath)
    {
        var settings = InvalidTransferSetting.NONE;
        var lbx = _lbxFactoryService.CreateFromPath(filePath);

        var allObjects = lbx.GetPtObjects().EnumerateAllPtObjects(true, false, false, true).ToList();
        foreach (var obj in allObjects)
        {
            if (obj.IsDbMerge)
            {
                var fieldStyle = obj.GetDbMergeProperty().MergeFieldStyle;
                var field = lbx.GetDatabaseFields().FirstOrDefault(s => s.FieldName == fieldStyle);
                if (field != null && field.IsJoinedField) settings |= InvalidTransferSetting.JOINTFIELD;
            }
            if (!PrinterUtil.IsCustomCommandSupportedPrinter(_printerInfo.Model))
            {
                if (obj is IDateTimeObj dateTimeObj)
                {
                    var prop = dateTimeObj.GetDateTimeProperty();
                    if (prop.IsCurrentDateTimeWhenPrinting && Math.Abs(prop.AdditionPeriod) > 999) settings |= InvalidTransferSetting.DATETIMEVALUE;
                    if (prop.IsCurrentDateTimeWhenPrinting && prop.AdditionPeriodSourceType == DateTimeAdditionPeriodSourceType.DatabaseField) settings |= InvalidTransferSetting.DATETIMEDBFIELD;
                    if (prop.IsCurrentDateTimeWhenPrinting && prop.IsHalfWidthDigits) settings |= InvalidTransferSetting.DATETIMEHALFWIDTH;
                }
            }
        }
        return settings;
    }

    /// <summary>
    /// Used at conversion when an item shows a warning. It clears the merge field of joined fields
    /// and, for printers without custom-command support, resets periods beyond ±999 to 0 (for
    /// example, -1200 becomes 0 while 999 stays). The database-field and half-width flags are left
    /// unchanged.
    /// </summary>
    private ILbx ChangeInvalidTransferSetting(ILbx lbx)
    {
        var allObjects = lbx.GetPtObjects().EnumerateAllPtObjects(true, false, false, true).ToList();
        foreach (var obj in allObjects)
        {
            if (obj.IsDbMerge)
            {
                var dbProp = obj.GetDbMergeProperty();
                var field = lbx.GetDatabaseFields().FirstOrDefault(s => s.FieldName == dbProp.MergeFieldStyle);
                if (field != null && field.IsJoinedField)
                {
                    dbProp.MergeFieldStyle = "";
                    obj.SetDbMergeProperty(dbProp);
                }
            }
            if (!PrinterUtil.IsCustomCommandSupportedPrinter(_printerInfo.Model))
            {
                if (obj is IDateTimeObj dateTimeObj)
                {
                    var prop = dateTimeObj.GetDateTimeProperty();
                    if (prop.IsCurrentDateTimeWhenPrinting && Math.Abs(prop.AdditionPeriod) > 999)
                    {
                        prop.AdditionPeriod = 0;
                        dateTimeObj.SetDateTimeProperty(prop);
                    }
                }
            }
        }
        return lbx;
    }

    /// <summary>
    /// Applies only to printers that support custom commands. It turns on half-width digits for
    /// date/time objects that have them off, unless their font is a multibyte font. Objects with no
    /// date/time property are skipped.
    /// </summary>
    private void NormalizeHalfWidthDigits(ILbx lbx)
    {
        if (!PrinterUtil.IsCustomCommandSupportedPrinter(_printerInfo.Model)) return;

        var allObjects = lbx.GetPtObjects().EnumerateAllPtObjects(true, false, false, true).ToList();
        foreach (var obj in allObjects)
        {
            if (obj is IDateTimeObj dateTimeObj)
            {
                var prop = dateTimeObj.GetDateTimeProperty();
                if (prop is not null && prop.IsHalfWidthDigits is false)
                {
                    /* MultiBytes */
                    var fontname = dateTimeObj.GetFontProperty()?.FontName;
                    if (FontUtil.IsMultiByteFont(fontname) is false)
                    {
                        prop.IsHalfWidthDigits = true;
                        dateTimeObj.SetDateTimeProperty(prop);
                    }
                }
            }
        }
    }

    /// <summary>Transferファイルを作成する。</summary>
    public ConvertResultType ConvertLbxs(TransferListContent transferListContent, List<string> pd3FileList, uint countryCode)
    {
        // Declared outside the try so the finally block can delete the unpacked folder in every
        // outcome.
        var lbxFilePath = string.Empty;
        try
        {
            var convertResult = ConvertResultType.UNKNOWN_ERROR;

            // If the bundle cannot be unpacked, the result stays UNKNOWN_ERROR.
            if (_lbxsHelperService.LoadLbxs(transferListContent.SourceFilePath, out lbxFilePath, out var csvFilePath, out var _))
            {
                var lbx = _lbxFactoryService.CreateFromPath(lbxFilePath);

                var dbPath = "";
                // Walks the details from last to first, so the CSV detail at index 1 is converted
                // before the layout and sets dbPath for it. With a single layout detail, dbPath
                // stays empty and ConvertLbx uses the overload without a database.
                for (int i = transferListContent.TransferListContentDetails.Length - 1; i >= 0; i--)
                {
                    var fileDetail = transferListContent.TransferListContentDetails[i];

                    if (!fileDetail.IsLbx)
                    {
                        // Same path ConvertCsv writes its copy to, so the layout is linked to the
                        // converted CSV copy.
                        dbPath = Path.Combine(_transferDirPath, $"{fileDetail.TransferName}.csv");
                        convertResult = (ConvertResultType)ConvertCsv(fileDetail, csvFilePath, pd3FileList, countryCode, lbx.IsFieldNameFromDatabaseTopLine);
                    }
                    else
                    {
                        // A key of "-" or any non-numeric key ends the method with
                        // KEY_NOT_SET_ERROR; the finally block still removes the unpacked folder.
                        if (!uint.TryParse(fileDetail.SelectedKey, out uint transferKey)) return ConvertResultType.KEY_NOT_SET_ERROR;
                        convertResult = (ConvertResultType)ConvertLbx(transferKey, fileDetail.TransferName, pd3FileList, countryCode, lbx, transferListContent.IsShowTransferWarning, dbPath);
                    }

                    // Stops at the first failing detail.
                    if (convertResult != ConvertResultType.NOT_ERROR) break;
                }

                if (convertResult != ConvertResultType.NOT_ERROR)
                {
                    // The caller's list is emptied on failure, so no partial set of converted
                    // files remains.
                    pd3FileList.Clear();
                }
            }

            return convertResult;
        }
        catch
        {
            return ConvertResultType.UNKNOWN_ERROR;
        }
        finally
        {
            // Removes the unpacked folder in every outcome: success, error result or exception.
            if (Directory.Exists(Path.GetDirectoryName(lbxFilePath))) Directory.Delete(Path.GetDirectoryName(lbxFilePath), recursive: true);
        }
    }

    /// <summary>
    /// Normalizes half-width digits, then, when the item shows a warning, changes the settings the
    /// transfer cannot carry. It converts with the layout's generator, author and the current
    /// culture's LCID, and uses the database overload only when dbPath is given. The layout object
    /// is changed in memory, not saved, and exceptions become UNKNOWN_ERROR.
    /// </summary>
    public ConvertResult ConvertLbx(uint transferKey, string transferName, List<string> pd3FileList, uint countryCode, ILbx lbx, bool isShowTransferrWarning = false, string dbPath = null)
    {
        NormalizeHalfWidthDigits(lbx);
        if (isShowTransferrWarning) lbx = ChangeInvalidTransferSetting(lbx);
        
        var generator = lbx.Generator;
        var author = lbx.GetSummaryInformation().Author;
        int lcid = CultureInfo.CurrentCulture.LCID;
        var newPd3FilePath = string.Empty;

        try
        {
            var convertResult = string.IsNullOrEmpty(dbPath) ? _transferService.ConvertLbxToPd3(ref newPd3FilePath, lbx, transferKey, generator, author, transferName, lcid, countryCode) : _transferService.ConvertLbxToPd3(ref newPd3FilePath, lbx, transferKey, generator, author, transferName, lcid, countryCode, dbPath);

            if (convertResult == ConvertResult.NOT_ERROR)
            {
                // The new converted path is added only on success, so the list holds only files
                // that exist.
                pd3FileList.Add(newPd3FilePath);
            }
            return convertResult;
        }
        catch
        {
            return ConvertResult.UNKNOWN_ERROR;
        }
    }

    /// <summary>
    /// Writes a copy named after the transfer name into the transfer folder, adding a header or
    /// converting to UTF-16LE, then converts the copy with key 0. The copy step sits outside the
    /// try, so its exceptions reach the caller.
    /// </summary>
    public ConvertResult ConvertCsv(TransferListContentDetails fileDetail, string csvPath, List<string> pd3FileList, uint countryCode, bool isFieldNameFromDatabaseTopLine = true)
    {
        var destPath = Path.Combine(_transferDirPath, $"{fileDetail.TransferName}.csv");
        if (!isFieldNameFromDatabaseTopLine) CsvUtil.AddHeaderLineToCsvFile(csvPath, destPath);
        else CsvUtil.ConvertCSVToUTF16LE(csvPath, destPath);

        try
        {
            var newPd3FilePath = string.Empty;
            var convertResult = _transferService.ConvertCsvToPd3(ref newPd3FilePath, destPath, 0, countryCode);
            if (convertResult == ConvertResult.NOT_ERROR)
            {
                pd3FileList.Add(newPd3FilePath);
            }
            return convertResult;
        }
        catch
        {
            return ConvertResult.UNKNOWN_ERROR;
        }
    }

    /// <summary>
    /// Converts a bitmap under the given key and name. The path is added only on success, and
    /// exceptions become UNKNOWN_ERROR.
    /// </summary>
    public ConvertResult ConvertBmp(string bmpPath, uint transferKey, string transferName, List<string> pd3FileList, uint countryCode)
    {
        try
        {
            var newPd3FilePath = string.Empty;
            var convertResult = _transferService.ConvertBmpToPd3(ref newPd3FilePath, bmpPath, transferKey, transferName, countryCode);
            if (convertResult == ConvertResult.NOT_ERROR)
            {
                pd3FileList.Add(newPd3FilePath);
            }
            return convertResult;
        }
        catch
        {
            return ConvertResult.UNKNOWN_ERROR;
        }
    }

    /// <summary>
    /// The printer's country code, passed on to every conversion.
    /// </summary>
    public uint GetCountryCode()
    {
        return _transferService.GetPrinterCountryCode();
    }

    /// <summary>Pd3ファイルリストを作成する。</summary>
    public (Dictionary<TransferListContent, List<string>> Item1, Dictionary<TransferListContent, ConvertResultType> ConvertResultDict) ConvertToPD3(uint countryCode)
    {
        // One result is recorded per selected item, and only items with NOT_ERROR enter the
        // returned dictionary with their converted paths.
        ConvertResultDict.Clear();
        Dictionary<TransferListContent, List<string>> pd3FileDict = new Dictionary<TransferListContent, List<string>>();

        try
        {
            // Each selected item is converted on its own, so a failure in one does not stop the
            // others.
            foreach (var file in SelectedItems)
            {
                var pd3FileList = new List<string>();
                var convertResult = ConvertResultType.UNKNOWN_ERROR;

                // A missing source file is recorded as FILE_NOT_EXIST_ERROR without any conversion
                // attempt.
                if (!File.Exists(file.SourceFilePath))
                {
                    convertResult = ConvertResultType.FILE_NOT_EXIST_ERROR;
                }
                else
                {
                    try
                    {
                    if (file.IsLbx)
                    {
                        if (!uint.TryParse(file.TransferListContentDetails[0].SelectedKey, out uint transferKey))
                        {
                            convertResult = ConvertResultType.KEY_NOT_SET_ERROR;
                        }
                        else
                        {
                            var lbx = _lbxFactoryService.CreateFromPath(file.SourceFilePath);
                            // If a selected item's first-detail Location equals the layout's
                            // database path, the layout is linked to that item's CSV copy in the
                            // transfer folder. The copy is created as UTF-16LE only if it does not
                            // exist yet, for example when ConvertCsv already wrote it earlier in
                            // the loop. Otherwise the original database path is passed.
                            var dbPath = lbx.DatabaseFileName;
                            if (!string.IsNullOrEmpty(dbPath))
                            {
                                var combinedTransfer = SelectedItems.Where(f => f.TransferListContentDetails[0].Location == dbPath).FirstOrDefault();
                                if (combinedTransfer != null)
                                {
                                    dbPath = Path.Combine(_transferDirPath, $"{combinedTransfer.TransferListContentDetails[0].TransferName}.csv");
                                    if (!File.Exists(dbPath)) CsvUtil.ConvertCSVToUTF16LE(combinedTransfer.SourceFilePath, dbPath);
                                }
                            }
                            convertResult = (ConvertResultType)ConvertLbx(transferKey, file.TransferListContentDetails[0].TransferName, pd3FileList, countryCode, lbx, file.IsShowTransferWarning, dbPath);
                        }
                    }
                    else if (file.IsCsv)
                    {
                        // CSV items use the default header setting, so the copy is only converted
                        // to UTF-16LE.
                        convertResult = (ConvertResultType)ConvertCsv(file.TransferListContentDetails[0], file.SourceFilePath, pd3FileList, countryCode);
                    }
                    else if (file.IsLbxs)
                    {
                        convertResult = ConvertLbxs(file, pd3FileList, countryCode);
                    }
                    else if (file.IsBmp)
                    {
                        if (!uint.TryParse(file.TransferListContentDetails[0].SelectedKey, out uint transferKey))
                        {
                            convertResult = ConvertResultType.KEY_NOT_SET_ERROR;
                        }
                        else
                        {
                            convertResult = (ConvertResultType)ConvertBmp(file.SourceFilePath, transferKey, file.TransferListContentDetails[0].TransferName, pd3FileList, countryCode);
                        }
                    }
                    }
                    catch
                    {
                        convertResult = ConvertResultType.UNKNOWN_ERROR;
                    }

                    if (convertResult == ConvertResultType.NOT_ERROR)
                    {
                        pd3FileDict.Add(file, pd3FileList);
                    }
                }

                // Every selected item gets a result, including missing files and failed
                // conversions.
                ConvertResultDict.Add(file, convertResult);
            }
        }
        catch
        {
        }
        return (pd3FileDict, ConvertResultDict);
    }

    /// <summary>
    /// Runs the sending on a thread-pool task and returns that task. Progress and finish events are
    /// published through the event aggregator, and error dialogs are shown through the window
    /// service.
    /// </summary>
    public Task TransferFile(Dictionary<TransferListContent, List<string>> pd3FileDict, CommunicationType communicationType, Window owner)
    {
        _communicationType = communicationType;
        var transferSuccessFileCount = 0;
        // Total file count used as the progress denominator. For example, two items with 1 and 2
        // converted files give 3.
        var pd3FileCount = pd3FileDict.Sum(pair => pair.Value.Count);
        var progressType = ProgressType.Transfer;
        TransferResultDict.Clear();
        _isCanceled = false;

        return Task.Run(async () =>
        {
            if (_communicationType != CommunicationType.Phoenix)
            {
                foreach (var pair in pd3FileDict)
                {
                    var succeeded = false;
                    var pd3FileList = pair.Value;

                    for (var i = 0; i < pd3FileList.Count; i++)
                    {
                        // Files of an item are sent in order. The first failure shows a connection
                        // error and skips the rest of that item's files.
                        succeeded = _transferService.Transfer(pd3FileList[i]);
                        if (succeeded)
                        {
                            _eventAggregator.GetEvent<ProgressEvent>().Publish((++transferSuccessFileCount, pd3FileCount, progressType));
                            TransferSuccessCount = transferSuccessFileCount;
                        }
                        else
                        {
                            await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, owner: owner);
                            break;
                        }
                    }

                    // The item's result reflects its last send. An item with an empty file list
                    // keeps succeeded false and is recorded as TRANSFER_ERROR.
                    TransferResultDict.Add(pair.Key, succeeded ? TransferResultType.NOT_ERROR : TransferResultType.TRANSFER_ERROR);
                    // Any failure ends the whole run, and Cancel takes effect only here, after the
                    // current item finishes.
                    if (!succeeded || _isCanceled) break;
                }
                var isTransferError = TransferResultDict.Any(item => item.Value == TransferResultType.TRANSFER_ERROR);
                _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(isTransferError ? ProgressResult.Error : ProgressResult.Success, transferSuccessFileCount, progressType));
            }

            else
            {
                var transferSuccessful = false;
                // The Phoenix path bundles all converted files into one .blf file in the folder of
                // the first file. It sends that file once with a fixed user name and the stored
                // password, and a null dictionary becomes an empty list.
                var pd3List = pd3FileDict?.Values.SelectMany(list => list).ToList() ?? new List<string>();
                var pd3FilePath = Path.Combine(Path.GetDirectoryName(pd3List.FirstOrDefault()), "phoenixTransferTempFile.blf");
                _transferService.SaveBlf(pd3FilePath, pd3List.ToArray());
                // The bundle counts as one file for progress.
                TransferFileCount = 1;
                var errorCode = _transferService.TransferViaPhoenix(pd3FilePath, "admin", _password);

                // Success publishes progress. Expired credentials, authentication errors and other
                // codes each show their own dialog.
                transferSuccessful = (errorCode == PhoenixTransferErrorCode.Success);

                if (transferSuccessful)
                {
                    _eventAggregator.GetEvent<ProgressEvent>().Publish((++transferSuccessFileCount, TransferFileCount, progressType));
                    TransferSuccessCount = transferSuccessFileCount;
                }
                else if (errorCode == PhoenixTransferErrorCode.CredentialsExpired)
                {
                    var informativeText = Resource.MsgTransferInitialPasswordErrorMessage1 + Environment.NewLine 
                                        + Resource.MsgTransferInitialPasswordErrorMessage2 + Environment.NewLine 
                                        + Resource.MsgTransferInitialPasswordErrorMessage3;
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.MsgTransferInitialPasswordErrorMain, message: informativeText + Environment.NewLine + Resource.MsgTransferInitialPasswordErrorMessage4, owner: owner);
                }
                else if (errorCode == PhoenixTransferErrorCode.AuthError)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.MsgTransferIncorrectPasswordErrorMain, owner: owner);
                }
                else
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, owner: owner);
                }

                // A finish event is published in every case, but this path leaves
                // TransferResultDict empty.
                _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(transferSuccessful ? ProgressResult.Success : ProgressResult.Error, transferSuccessFileCount, progressType));
            }
        });
    }

    /// <summary>
    /// Stored in a field and used by later Phoenix transfer and delete calls.
    /// </summary>
    public void SavePhoenixTransferParameters(string password)
    {
        _password = password;
    }

    /// <summary>
    /// Shows a save dialog with the first selected item's base name in the documents folder.
    /// Returns true only when the callback reaches its end, so a canceled dialog or a save error
    /// returns false.
    /// </summary>
    public bool SaveTransferFile(List<string> pd3FileList)
    {
        var title = Resource.DlgSaveAsTitle;
        var saveFileName = Path.GetFileNameWithoutExtension(SelectedItems.FirstOrDefault().SourceFilePath);
        var savePath = _directoryPathService.GetSystemDocumentDirPath();
        var exportOnlyPdz = PrinterUtil.IsExportOnlyPdzPrinter(_printerInfo.Model);
        // With both filters, index 1 is BLF and index 2 is PDZ. For printers that export only PDZ,
        // the single filter has index 1.
        var fileFilter = exportOnlyPdz ? Resource.DlgExportTransferFileFilterPdz : $"{Resource.DlgExportTransferFileFilterBlf}|{Resource.DlgExportTransferFileFilterPdz}";

        var result = false;
        _win32Service.SaveFileDialog(title, fileFilter, saveFileName, (string filePath, int filterIndex) =>
        {
            /* バルクセーブ時はBLF＆PDZへの対応が必要 */
            if (!exportOnlyPdz && filterIndex == 1) /* BLF */
            {
                var ext = Path.GetExtension(filePath).ToLower();
                // A missing extension is appended. If the resulting name already exists, an error
                // is shown and nothing is written.
                if (ext != ".blf")
                {
                    filePath = filePath + ".blf";
                    if (File.Exists(filePath))
                    {
                        _windowService.ShowSaveErrorDialog();
                        return;
                    }
                }
                // SaveBlf writes all converted files into the chosen .blf. A false result shows
                // the save error and leaves the result false.
                if (!_transferFactoryService.Get(_printerInfo).SaveBlf(filePath, pd3FileList.ToArray()))
                {
                    _windowService.ShowSaveErrorDialog();
                    return;
                }
            }
            else if (exportOnlyPdz && filterIndex == 1 || filterIndex == 2) /* PDZ */
            {
                var ext = Path.GetExtension(filePath).ToLower();
                if (ext != ".pdz")
                {
                    filePath = filePath + ".pdz";
                    if (File.Exists(filePath))
                    {
                        _windowService.ShowSaveErrorDialog();
                        return;
                    }
                }
                // The converted files are staged in a folder under the transfer folder, named
                // after the chosen file, zipped to a sibling .zip, and the zip is copied to the
                // chosen path, overwriting it.
                var tempPath = Path.Combine(_transferDirPath, Path.GetFileNameWithoutExtension(filePath));
                _ = Directory.CreateDirectory(tempPath);
                foreach (var f in pd3FileList)
                {
                    FileUtil.CopyToFolder(f, tempPath);
                }
                var tempFile = tempPath + ".zip";
                ZipFile.CreateFromDirectory(tempPath, tempFile, CompressionLevel.Optimal, false, Encoding.GetEncoding(0));
                File.Copy(tempFile, filePath, true);
            }
            // Reached only when no earlier step returned.
            result = true;
        }, savePath);

        return result;
    }

    /// <summary>
    /// USB ports map to USB. Network printers with authentication support map by command access
    /// status (enabled gives Port9100, disabled gives Phoenix), and other network printers use
    /// Port9100. Any other port gives Other.
    /// </summary>
    public CommunicationType GetCommunicationType()
    {
        var portName = PrinterUtil.IdentifyConnectedType(_printerInfo.Port);
        if (portName == PrinterUtil.PortName.USB) return CommunicationType.USB;
        else if (portName == PrinterUtil.PortName.Network)
        {
            if (_transferService.GetPhoenixCapabilityStatus(PhoenixCapabilityType.Auth) == PhoenixCapabilityStatus.Supported)
            {
                return _transferService.GetCommandAccessStatus() switch
                {
                    CommandAccessStatus.Enabled => CommunicationType.Port9100,
                    CommandAccessStatus.Disabled => CommunicationType.Phoenix,
                    CommandAccessStatus.Unsupported => CommunicationType.Unsupported,
                    _ => CommunicationType.Unknown,
                };
            }
            else
            {
                return CommunicationType.Port9100;
            }
        }
        return CommunicationType.Other;
    }

    public async Task<PrinterFileDeleteResult> DeletePrinterFiles(IEnumerable<PrinterFileListContent> contents, CommunicationType communicationType)
    {
        // Re-reads the printer list so that only entries still present are deleted, matched on
        // type, key number and name. A null list is treated as empty.
        var currentPd3Infos = await Task.Run(() => _transferService.GetPd3InformationList()) ?? Array.Empty<Pd3Information>();
        var pd3Infos = contents
            .Select(content => content.Pd3Info)
            .Where(info => currentPd3Infos.Any(current => current.Type == info.Type && current.KeyNo == info.KeyNo && current.Name == info.Name))
            .ToArray();
        // When nothing to delete remains on the printer, Success is returned without contacting
        // it.
        if (pd3Infos.Length == 0) return PrinterFileDeleteResult.Success;

        if (communicationType != CommunicationType.Phoenix)
        {
            // Non-Phoenix deletion returns a bool, mapped to Success or ConnectionError.
            return await Task.Run(() => _transferService.DeletePd3Contents(pd3Infos)) ? PrinterFileDeleteResult.Success : PrinterFileDeleteResult.ConnectionError;
        }

        // Phoenix deletion uses the same fixed user name and stored password as the Phoenix
        // transfer, and its error codes are mapped below.
        var errorCode = await Task.Run(() => _transferService.DeletePd3ContentsViaPhoenix(pd3Infos, "admin", _password));

        return errorCode switch
        {
            PhoenixTransferErrorCode.Success => PrinterFileDeleteResult.Success,
            PhoenixTransferErrorCode.CredentialsExpired => PrinterFileDeleteResult.ExpiredCredentialError,
            PhoenixTransferErrorCode.AuthError => PrinterFileDeleteResult.InvalidCredentialError,
            _ => PrinterFileDeleteResult.ConnectionError,
        };
    }

    /// <summary>
    /// Uses the same dialogs as the Phoenix branch of TransferFile. Success shows nothing.
    /// </summary>
    public async Task ShowDeletePrinterFilesErrorDialogAsync(PrinterFileDeleteResult result, Window owner)
    {
        if (result == PrinterFileDeleteResult.ConnectionError)
        {
            await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, owner: owner);
        }
        else if (result == PrinterFileDeleteResult.ExpiredCredentialError)
        {
            var informativeText = Resource.MsgTransferInitialPasswordErrorMessage1 + Environment.NewLine
                                + Resource.MsgTransferInitialPasswordErrorMessage2 + Environment.NewLine
                                + Resource.MsgTransferInitialPasswordErrorMessage3;
            await _windowService.ShowSimpleErrorDialogAsync(Resource.MsgTransferInitialPasswordErrorMain, message: informativeText + Environment.NewLine + Resource.MsgTransferInitialPasswordErrorMessage4, owner: owner);
        }
        else if (result == PrinterFileDeleteResult.InvalidCredentialError)
        {
            await _windowService.ShowSimpleErrorDialogAsync(Resource.MsgTransferIncorrectPasswordErrorMain, owner: owner);
        }
    }

    /// <summary>
    /// TransferFile reads the flag only between items, and resets it at the start of each run.
    /// </summary>
    public void Cancel()
    {
        _isCanceled = true;
    }

    /// <summary>
    /// Commnadリストのあるフォーマットを選択した場合の、Transfer回数をカウントする。
    /// </summary>
    public int GetScriptLineCount(string transferScript)
    {
        //コメント行'//'で始まる行は除外し残りでカウント
        var replaced = System.Text.RegularExpressions.Regex.Replace(transferScript, @"^//.*\n?", "", RegexOptions.Multiline);
        // The multiline regex drops each line that starts with "//" together with its newline, and
        // the rest is split on "\n" with empty entries removed. For example, "A\n// note\nB\n\n"
        // becomes "A\nB\n\n", which splits into ["A", "B"], so the count is 2.
        return replaced.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Length;
    }
}
