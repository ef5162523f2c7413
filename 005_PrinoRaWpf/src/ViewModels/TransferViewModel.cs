/*
 * Backs a Prism dialog that gathers label files (lbx, lbxs, csv, bmp) for one printer, converts
 * them with a country code, and then either sends them to the printer or saves them through an
 * export step. It also lists, refreshes and deletes the files already stored on the printer. Most
 * list and preview state lives in a TransferProperty instance whose collections and reactive
 * properties this class re-exposes, while this class drives dialogs, Phoenix passwords, logging
 * and command availability. OnDialogOpened must run first, because it initialises that helper, the
 * printer and the allowed extensions. A transfer or delete can outlive the dialog, so the teardown
 * in OnDialogClosed is held back by in-progress flags and redone when that work ends.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Model.Events;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media.Imaging;
using static LbxViewBase.Wpf.Util.FileKindUtil;

namespace PrinoRa.Wpf.ViewModels
{
    /// <summary>
    /// Implements IDialogAware, so the dialog service passes the caller's parameters to
    /// OnDialogOpened, asks CanCloseDialog before closing, calls OnDialogClosed afterwards, and
    /// closes the window when RequestClose is raised.
    /// </summary>
    public class TransferViewModel : BindableBase, IDialogAware
    {
        private readonly TransferProperty _transferProperty;
        private readonly ITransferInfoService _transferInfoService;
        private readonly ITransferFactoryService _transferFactoryService;
        private readonly string _transferDirPath;
        private readonly IWin32Service _win32Service;
        private readonly IWindowService _windowService;
        private readonly ITableSourceLoader _tableSourceLoader;
        private readonly OptionModel _optionModel;
        private readonly ILbxFactoryService _lbxFactoryService;
        private readonly ILogManager _logManager;
        private readonly ILbxsHelperService _lbxsHelperService;
        private readonly IPrinterFactoryService _printerFactoryService;
        private readonly IDialogService _dialogService;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Reads and writes the per-printer saved passwords used for Phoenix communication. It is
        /// created from the same directory path service as the transfer folder.
        /// </summary>
        private readonly PasswordOperator _passwordOperator;
        /// <summary>
        /// Only set in template mode, from the "ILbxObjectHandler" dialog parameter.
        /// SendTransferLog falls back to its Lbx when a source file is not on disk.
        /// </summary>
        private ILbxObjectHandler _lbxObjectHandler;
        private PrinterInfo _printerInfo;
        private LoadFileModel _loadFile;
        /// <summary>
        /// Copied from the "FontProperty" parameter in template mode and only passed through to the
        /// transfer log.
        /// </summary>
        private bool _isPrinterFontChecked;
        /// <summary>
        /// Set only by the password input dialog. It decides whether a password typed for Phoenix
        /// is stored after a successful transfer or delete.
        /// </summary>
        private bool _isSavePasswordChecked;
        /// <summary>
        /// The password found in the saved password store when the transfer started, or empty if
        /// none was stored. A non-empty value means a failed transfer or delete removes that stored
        /// entry.
        /// </summary>
        private string _initialPassword = string.Empty;
        /// <summary>
        /// The password actually sent to the printer: the stored one, or the one typed into the
        /// password dialog.
        /// </summary>
        private string _currentPassword = string.Empty;
        /// <summary>
        /// Set by each Transfer and DeletePrinterFiles call. The password handlers read it
        /// afterwards to decide whether any Phoenix handling applies.
        /// </summary>
        private CommunicationType _communicationType = CommunicationType.Unknown;
        /// <summary>
        /// File extensions with a leading dot that may be added to the list. It is built in
        /// OnDialogOpened from the printer's transferable types plus ".lbxs", and ShowFileOpen,
        /// FileDrop and FileDragOver all rely on it having been set there.
        /// </summary>
        private List<string> _transferableExtensions;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// True while a transfer or export started from this window still needs the transfer folder
        /// and the helper. ReleaseTransferResource does nothing while it is set.
        /// </summary>
        private bool _isCurrentWindowTransferring;
        /// <summary>
        /// True while DeletePrinterFiles is running. It blocks teardown in the same way, so the
        /// delete can finish after the dialog has closed.
        /// </summary>
        private bool _isDeletingPrinterFiles;
        /// <summary>
        /// Set first thing in OnDialogClosed. Async work that resumes later checks it to skip
        /// dialogs and list reloads for a window that is gone.
        /// </summary>
        private bool _isDialogClosed;
        /// <summary>
        /// Created by each UpdatePrinterFiles call so that OnDialogClosed can cancel a refresh that
        /// is still running.
        /// </summary>
        private CancellationTokenSource? _cts;

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand TransferCommand { get; }
        public DelegateCommand ExportCommand { get; }
        public DelegateCommand OpenFileCommand { get; }
        public DelegateCommand UpdatePrinterFilesCommand { get; }
        public DelegateCommand<PrinterFileListContent> DeletePrinterFileCommand { get; }
        public DelegateCommand DeleteSelectedPrinterFilesCommand { get; }
        public DelegateCommand ContextMenu_Remove { get; }

        public ObservableCollection<PrinterInfoDisplayModel> TransferPrinters { get; }
        public ReactiveProperty<PrinterInfoDisplayModel> SelectedPrinter { get; }
        public ObservableCollection<TransferListContent> TransferList { get; }
        public ObservableCollection<PrinterFileListContent> PrinterFileList { get; }
        public ObservableCollectionExtended<TransferListContent> SelectedItems { get; }
        public ObservableCollectionExtended<PrinterFileListContent> SelectedPrinterFiles { get; }

        public DelegateCommand<DragEventArgs> FileDragOverCommand { get; }
        public DelegateCommand<DragEventArgs> FileDropCommand { get; }

        public ReactiveProperty<string> PrinterName { get; }
        public ReactiveProperty<bool> IsTransferTemplate { get; }
        /// <summary>
        /// Static, so one flag is shared by every open instance: a transfer or delete in any window
        /// disables Transfer, Export, Update and Delete in all of them, through each instance's
        /// subscription in the constructor.
        /// </summary>
        public static ReactiveProperty<bool> IsTransferring { get; } = new ReactiveProperty<bool>(false);
        public ReadOnlyReactiveProperty<int> TransferFileCount { get; }
        public ReactiveProperty<bool> IsSelectedFiles { get; }
        public ReactiveProperty<bool?> IsAllTransferFilesSelected { get; }
        public ReactiveProperty<bool> IsShowDatabase { get; }
        public ReactiveProperty<bool> IsShowImage { get; }
        public ReactiveProperty<bool> IsSelectedExist { get; }
        public ReactiveProperty<DataTable?> DatabaseSource { get; }
        public ReactiveProperty<BitmapImage?> PreviewImage { get; }
        public ReactiveProperty<bool> ContainsCustomCommand { get; }
        public ReadOnlyReactiveProperty<bool> IsWarningAreaVisible { get; }
        public ReactiveProperty<bool> IsUpdateButtonVisible { get; }
        public ReactiveProperty<bool> IsCurrentWindowGettingPrinterInfo { get; }

        public ZoomControlViewModel Zoom { get; }

        public ObservableCollection<double> ColumnSizes { get; }

        /// <summary>
        /// Picks the window caption from the template flag that OnDialogOpened sets.
        /// </summary>
        public string Title => IsTransferTemplate.Value ? Resource.DlgTransferTitleTemplate : Resource.DlgTransferTitle;

        public event Action<IDialogResult>? RequestClose;

        /// <summary>
        /// Passed to ZoomControlViewModel as its change callback, so every zoom change is stored as
        /// the latest preview zoom for the next time the dialog opens.
        /// </summary>
        private void OnZoomPercentChanged(int percent) => _applicationInfoService.UpdateLatestTransferPreviewZoomPercent(percent);

        public TransferViewModel(
            IWindowService windowService,
            IWin32Service win32Service,
            IDialogService dialogService,
            ITransferInfoService transferInfoService,
            ITransferFactoryService transferFactoryService,
            ITableSourceLoader tableSourceLoader,
            OptionModel optionModel,
            ILbxFactoryService lbxFactoryService,
            ILogManager logManager,
            ILbxsHelperService lbxsHelperService,
            IPrinterFactoryService printerFactoryService,
            IApplicationInfoService applicationInfoService,
            IEventAggregator eventAggregator,
            IDirectoryPathService directoryPathService)
        {
            _windowService = windowService;
            _win32Service = win32Service;
            _dialogService = dialogService;
            _transferInfoService = transferInfoService;
            _transferFactoryService = transferFactoryService;
            _tableSourceLoader = tableSourceLoader;
            _optionModel = optionModel;
            _lbxFactoryService = lbxFactoryService;
            _logManager = logManager;
            _lbxsHelperService = lbxsHelperService;
            _printerFactoryService = printerFactoryService;
            _applicationInfoService = applicationInfoService;
            _eventAggregator = eventAggregator;
            _passwordOperator = new PasswordOperator(directoryPathService);
            // Each window has its own folder: a transfer still running after its dialog closed keeps
            // reading from it while another window tears down its own.
            _transferDirPath = Path.Combine(directoryPathService.GetTransferTempDirPath(), Guid.NewGuid().ToString("N"));
            _transferProperty = new TransferProperty(windowService, win32Service, transferInfoService, transferFactoryService,
                lbxFactoryService, eventAggregator, lbxsHelperService, directoryPathService);

            // Most of the collections and reactive properties below are the helper's own
            // instances, re-exposed for binding. An edit made through either object is therefore
            // seen by both.
            TransferPrinters = new ObservableCollection<PrinterInfoDisplayModel>();
            SelectedPrinter = new ReactiveProperty<PrinterInfoDisplayModel>().AddTo(_disposables);
            TransferList = _transferProperty.TransferList;
            PrinterFileList = _transferProperty.PrinterFileList;
            SelectedItems = _transferProperty.SelectedItems;
            SelectedPrinterFiles = new ObservableCollectionExtended<PrinterFileListContent>();
            PrinterName = new ReactiveProperty<string>().AddTo(_disposables);
            IsTransferTemplate = new ReactiveProperty<bool>().AddTo(_disposables);
            // A read-only mirror of the helper's count, refreshed from its property change
            // notifications.
            TransferFileCount = _transferProperty.ObserveProperty(x => x.TransferFileCount).ToReadOnlyReactiveProperty().AddTo(_disposables);
            IsSelectedFiles = _transferProperty.IsSelectedFiles;
            // Two-way: a tri-state header checkbox writes back into the helper, and changes made
            // by the helper flow back to the view.
            IsAllTransferFilesSelected = _transferProperty.ToReactivePropertyAsSynchronized(x => x.IsAllTransferFilesSelected).AddTo(_disposables);
            IsShowDatabase = _transferProperty.IsShowDatabase;
            IsShowImage = _transferProperty.IsShowImage;
            IsSelectedExist = _transferProperty.IsSelectedExist;
            DatabaseSource = _transferProperty.DatabaseSource;
            PreviewImage = _transferProperty.PreviewImage;
            ContainsCustomCommand = _transferProperty.ContainsCustomCommand;
            IsWarningAreaVisible = _transferProperty.ObserveProperty(x => x.IsWarningAreaVisible).ToReadOnlyReactiveProperty().AddTo(_disposables);
            IsUpdateButtonVisible = new ReactiveProperty<bool>().AddTo(_disposables);
            IsCurrentWindowGettingPrinterInfo = new ReactiveProperty<bool>().AddTo(_disposables);
            // Starts at the last stored zoom percent. Each change is persisted through
            // OnZoomPercentChanged, and the value is saved again in OnDialogClosed.
            Zoom = new ZoomControlViewModel(applicationInfoService.GetLatestTransferPreviewZoomPercent(), OnZoomPercentChanged).AddTo(_disposables);
            // One width per sized column of the list headers and rows (Grid.Column in TransferView.xaml).
            ColumnSizes = new ObservableCollection<double> { 0.0 };

            // Update only depends on the shared IsTransferring flag. Transfer, Export and both
            // delete commands also wait for the printer file list to finish loading.
            CancelCommand = new DelegateCommand(Cancel);
            TransferCommand = new DelegateCommand(Transfer, CanTransfer);
            ExportCommand = new DelegateCommand(Export, CanExport);
            OpenFileCommand = new DelegateCommand(ShowFileOpen);
            UpdatePrinterFilesCommand = new DelegateCommand(UpdatePrinterFiles, () => !IsTransferring.Value);
            DeletePrinterFileCommand = new DelegateCommand<PrinterFileListContent>(DeletePrinterFile, CanDeletePrinterFile);
            DeleteSelectedPrinterFilesCommand = new DelegateCommand(DeleteSelectedPrinterFiles, CanDeleteSelectedPrinterFiles);
            ContextMenu_Remove = new DelegateCommand(RemoveSelectedFiles);
            FileDragOverCommand = new DelegateCommand<DragEventArgs>(FileDragOver);
            FileDropCommand = new DelegateCommand<DragEventArgs>(FileDrop);

            // Each subscription re-evaluates exactly the commands whose CanExecute reads that
            // property. The subscriptions go into _disposables, so teardown ends them.
            IsSelectedFiles.Subscribe(RaiseTransferCanExecuteChanged).AddTo(_disposables);
            IsTransferring.Subscribe(RaiseAllCommandsCanExecuteChanged).AddTo(_disposables);
            IsCurrentWindowGettingPrinterInfo.Subscribe(RaiseTransferAndDeleteCanExecuteChanged).AddTo(_disposables);
        }

        /// <summary>
        /// Converts the listed files and hands them to the helper's save step instead of sending
        /// them to a printer. Any conversion error cancels the whole export with one save error
        /// dialog, not the per-type messages that Transfer shows.
        /// </summary>
        private async void Export()
        {
            // The wait cursor is set on the owner of this dialog's window, because this dialog
            // closes partway through the export.
            WindowService.ChangeCursor(Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this)?.Owner, Cursors.Wait);
            try
            {
                InitTransferDir();

                // A country code of zero means none was obtained from the printer. Export still
                // continues from the UI culture, while Transfer stops with a connection error in
                // the same case.
                uint countryCode = _transferProperty.GetCountryCode();

                if (countryCode == 0)
                {
                    // Fallback by UI culture: "zh-Hans" gives 50, "ja" gives 49, and any other
                    // culture gives 48. For example, a German UI exports with 48.
                    countryCode = Resource.Culture.Name == "zh-Hans" ? 50u : Resource.Culture.Name == "ja" ? 49u : 48u;
                }

                (var list, var statusDict) = _transferProperty.ConvertToPD3(countryCode);

                // A single file with any result other than NOT_ERROR aborts the export, so nothing
                // is saved.
                if (statusDict.Any(r => r.Value != ConvertResultType.NOT_ERROR))
                {
                    _windowService.ShowSaveErrorDialog();
                    RequestClose.Invoke(null!);

                    return;
                }

                // The dialog is closed before the save step, so SaveTransferFile runs with this
                // window already gone. The in-progress flag keeps OnDialogClosed from deleting the
                // converted files before they are saved.
                _isCurrentWindowTransferring = true;
                RequestClose.Invoke(null!);

                // ConvertToPD3 returns a list of output paths per entry, which are flattened here.
                // For example, entries with 2 and 1 output files give 3 paths, and a null result
                // gives an empty list.
                var fileList = list?.Values.SelectMany(list => list).ToList() ?? new List<string>();

                // The usage log is only sent when the helper reports that the files were saved.
                if (_transferProperty.SaveTransferFile(fileList))
                {
                    // The log type depends on whether the current printer model only exports PDZ.
                    var misclogType = PrinterUtil.IsExportOnlyPdzPrinter(_printerInfo.Model) ? MiscLogType.ExportPdz : MiscLogType.ExportBlf;
                    _logManager.SendMiscLog(misclogType);
                }
            }
            catch
            {
                _windowService.ShowSaveErrorDialog();

                RequestClose.Invoke(null!);
            }
            finally
            {
                // Teardown always runs at the end of an export. The in-progress flag is cleared
                // first, so this deletes the transfer directory.
                _isCurrentWindowTransferring = false;
                ReleaseTransferResource();
                WindowService.ChangeCursor(Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this)?.Owner, Cursors.Arrow);
            }
        }

        /// <summary>
        /// Shows an open-file dialog whose filter matches what the selected printer accepts, and
        /// adds the chosen file to the transfer list.
        /// </summary>
        private void ShowFileOpen()
        {
            var title = Resource.DlgOpenLbxTitle;
            string filter;
            // The count includes the ".lbxs" entry added in OnDialogOpened. For example, printer
            // types ["lbx", "csv"] give [".lbx", ".csv", ".lbxs"], so count 3 keeps the resource
            // filter unchanged. Count 2 drops csv from the filter, while 4 and any other count add
            // bmp. Each Replace only takes effect if the resource contains that exact text.
            switch (_transferableExtensions.Count)
            {
                case 4:
                    filter = Resource.DlgSelectTransferFileFilterAll.Replace("(*.lbx; *.lbxs; *.csv)|*.lbx; *.lbxs; *.csv", "(*.lbx; *.lbxs; *.bmp; *.csv)|*.lbx; *.lbxs; *.bmp; *.csv");
                    break;
                case 3:
                    filter = Resource.DlgSelectTransferFileFilterAll;
                    break;
                case 2:
                    filter = Resource.DlgSelectTransferFileFilterAll.Replace("(*.lbx; *.lbxs; *.csv)|*.lbx; *.lbxs; *.csv", "(*.lbx; *.lbxs)|*.lbx; *.lbxs");
                    break;
                default:
                    filter = Resource.DlgSelectTransferFileFilterAll.Replace("(*.lbx; *.lbxs; *.csv)|*.lbx; *.lbxs; *.csv", "(*.lbx; *.lbxs; *.bmp; *.csv)|*.lbx; *.lbxs; *.bmp; *.csv");
                    break;
            }

            // The callback gets the chosen path. The extension is checked again, because a typed
            // name can get past the filter. The layout folder from the options is the starting
            // folder.
            _win32Service.OpenFileDialog(title, filter, (filename) =>
            {
                // Any failure while reading the file shows the same open error as an unsupported
                // extension, and the list is left as it was.
                if (HasExtension(filename, _transferableExtensions))
                {
                    try
                    {
                        _transferProperty.AddDisplayTransferContent(filename);
                    }
                    catch
                    {
                        _windowService.ShowOpenErrorDialog();
                    }
                }
                else
                {
                    _windowService.ShowOpenErrorDialog();
                }
            }, _optionModel.OptionData.BasePath.LayoutPath);
        }

        /// <summary>
        /// Goes through a copy of the selection, so removing items from TransferList cannot disturb
        /// the enumeration even if the selection changes as a result.
        /// </summary>
        public void RemoveSelectedFiles()
        {
            foreach (var item in SelectedItems.ToList())
            {
                TransferList.Remove(item);
            }
        }

        /// <summary>
        /// Stores the current transfer list for the current printer model, so the list can be
        /// restored for that model later. Every entry must have at least one detail, because detail
        /// 0 is always read.
        /// </summary>
        private void UpdatePrinterFilesInfo()
        {
            var transferFileListContent = new List<TransferFileInfo>();

            foreach (var fileInfo in TransferList)
            {
                // An lbxs entry with two or more details also stores the transfer name of its
                // second detail. Every other entry passes null there.
                if (fileInfo.IsLbxs && fileInfo.TransferListContentDetails.Length > 1)
                {
                    transferFileListContent.Add(new TransferFileInfo(fileInfo.SourceFilePath, fileInfo.TransferListContentDetails[0].TransferName,
                        fileInfo.TransferListContentDetails[0].SelectedKey, fileInfo.TransferListContentDetails[1].TransferName));
                }
                else
                {
                    transferFileListContent.Add(new TransferFileInfo(fileInfo.SourceFilePath, fileInfo.TransferListContentDetails[0].TransferName,
                        fileInfo.TransferListContentDetails[0].SelectedKey, null));
                }
            }

            // Keyed by _printerInfo.Model. When the printer changes, this runs before _printerInfo
            // is replaced, so the list is saved under the printer being left.
            _transferInfoService.AddOrChangeModelFileInfo(_printerInfo.Model, transferFileListContent);
        }

        // ダイアログを閉じてもいいかどうかの判断
        // true なら閉じれる
        public bool CanCloseDialog()
        {
            // Closing is never blocked, even during a transfer or delete. This is why teardown is
            // guarded by the in-progress flags instead.
            return true;
        }

        // ダイアログが閉じたとき
        public void OnDialogClosed()
        {
            // The flag is set before anything else, so async work that resumes later sees the
            // window as closed.
            _isDialogClosed = true;
            Zoom.Save();
            // Stops a printer file refresh started by UpdatePrinterFiles, so its completion shows
            // no connection error for a closed window.
            _cts?.Cancel();
            _cts?.Dispose();
            // The list is saved before teardown, because ReleaseTransferResource disposes the
            // helper that owns TransferList.
            UpdatePrinterFilesInfo();
            ReleaseTransferResource();
        }

        /// <summary>
        /// Creates this window's transfer folder on demand before a conversion. It is called by
        /// both Export and Transfer.
        /// </summary>
        private void InitTransferDir()
        {
            if (!Directory.Exists(_transferDirPath))
            {
                Directory.CreateDirectory(_transferDirPath);
            }
        }

        /// <summary>
        /// Final teardown: it closes the table source, deletes this window's transfer folder, ends
        /// all subscriptions and disposes the helper. It is reached from OnDialogClosed, the end of
        /// Export, the end of a background transfer and the end of a delete.
        /// </summary>
        private void ReleaseTransferResource()
        {
            // While a transfer, export or delete from this window is still running, teardown is
            // skipped. The code that clears the flag calls this method again.
            if (_isCurrentWindowTransferring || _isDeletingPrinterFiles)
            {
                return;
            }

            // The table source is closed before the folder is deleted.
            _tableSourceLoader.CloseFile();

            if (Directory.Exists(_transferDirPath))
            {
                Directory.Delete(_transferDirPath, true);
            }

            // This also ends the static IsTransferring subscription, so a closed window no longer
            // reacts to transfers in other windows.
            _disposables.Dispose();
            _transferProperty.Dispose();
        }

        // ダイアログが開かれたときに呼ばれます
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Two modes. In template mode the label open in the editor is transferred to its own
            // printer. Otherwise the user chooses from the printers passed in, and the file list
            // is reloaded whenever the choice changes.
            IsTransferTemplate.Value = parameters.GetValue<bool>("IsTransferTemplate");

            // Without a "LoadFileModel" parameter, an Other entry with an empty path is used. It
            // is only passed on to the transfer logs.
            _loadFile = parameters.ContainsKey("LoadFileModel") ? parameters.GetValue<LoadFileModel>("LoadFileModel") :
                                                           new LoadFileModel(LoadFileType.Other, "");

            // Must come before any helper call below, because it gives the helper the table loader
            // and this window's transfer folder.
            _transferProperty.Initialize(_tableSourceLoader, _transferDirPath);

            if (IsTransferTemplate.Value)
            {
                _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("ILbxObjectHandler");

                if (_lbxObjectHandler is not null)
                {
                    // Disables Transfer, Export and the delete commands until the asynchronous
                    // printer file list load below completes.
                    GetPrinterFilesBeginHandler();
                    PrinterName.Value = _lbxObjectHandler.Lbx.CurrentPrinterName;

                    var tableSourceLoader = parameters.GetValue<TableSourceLoader>("TableSourceLoader");
                    var defaultJobName = parameters.GetValue<string>("DefaultJobName");
                    _printerInfo = parameters.GetValue<PrinterInfo>("PrinterInfo");
                    var lbxFileOperator = parameters.GetValue<LbxFileOperator>("LbxFileOperator");
                    var handler = parameters.GetValue<SaveLbxsFileAgent>("SaveLbxsFileAgent");

                    _transferProperty.InitializeTemplateProperties(_lbxObjectHandler, tableSourceLoader, _printerInfo, lbxFileOperator, handler);

                    // For example, printer types ["lbx", "csv"] become [".lbx", ".csv", ".lbxs"].
                    _transferableExtensions = _transferFactoryService.Get(_printerInfo).GetTransferableExtensions().Select(type => "." + type).Append(".lbxs").ToList();

                    (string addedLbxfile, string lbxfilename) = _transferProperty.PutFileInTransferTemplateDir(lbxFileOperator.CurrentLbxfilePath, defaultJobName);

                    // The end handler runs when the load task completes, whether it succeeded or
                    // failed, and re-enables the commands.
                    _transferProperty.LoadTransferFilePrinterFileList(_printerInfo).ContinueWith((_) =>
                    {
                        GetPrinterFilesEndHandler();
                    });

                    _transferProperty.AddDisplayTransferTemplateContent(addedLbxfile, lbxfilename);
                }

                // Read in both template cases, including when no object handler was passed.
                var fontProp = parameters.GetValue<PtFontObjectProperty>("FontProperty");

                if (fontProp is not null)
                {
                    _isPrinterFontChecked = fontProp.IsPrinterFontChecked;
                }
            }
            else
            {
                // The printer list and the initial selection come from the caller. The selection
                // is set before subscribing.
                var PrinterModelDisplayList = parameters.GetValue<List<PrinterInfoDisplayModel>>("availableTransferPrinters");

                TransferPrinters.AddRange(PrinterModelDisplayList);
                SelectedPrinter.Value = parameters.GetValue<PrinterInfoDisplayModel>("SelectedPrinter");

                // The subscription also fires once right away with the printer just assigned,
                // which loads its file list. After that it fires on every change of printer.
                SelectedPrinter.Subscribe(p =>
                {
                    // If the newly chosen printer is no longer available, the user is told and all
                    // windows are closed.
                    if (!_printerFactoryService.Get(p.Value).IsAvailableNow())
                    {
                        _windowService.ShowInvalidPrinterSelectedDialog();
                        _windowService.CloseAllWindow();
                    }

                    if (PrinterName.Value is not null)  // SelectedPrinter の初回設定では null
                    {
                        UpdatePrinterFilesInfo();
                    }

                    // The printer's name, allowed extensions and file list are all refreshed from
                    // the new selection.
                    _printerInfo = (PrinterInfo)p;
                    PrinterName.Value = _printerInfo.Name;

                    GetPrinterFilesBeginHandler();
                    // Rebuilt for each printer, so drag, drop and the open dialog follow the
                    // current printer's supported types.
                    _transferableExtensions = _transferFactoryService.Get(_printerInfo).GetTransferableExtensions().Select(type => "." + type).Append(".lbxs").ToList();
                    _transferProperty.LoadTransferFilePrinterFileList(_printerInfo).ContinueWith((_) =>
                    {
                        GetPrinterFilesEndHandler();
                    });
                }).AddTo(_disposables);
            }
        }

        /// <summary>
        /// Shows one error dialog per distinct failure type, one after another, and does nothing
        /// for a null result or when every file is NOT_ERROR.
        /// </summary>
        private async Task ShowConvertErrorAsync(Dictionary<TransferListContent, ConvertResultType>? convertResults)
        {
            if (convertResults is not null)
            {
                // For example, two files with KEY_NOT_SET_ERROR and one with
                // BARCODE_TOO_MANY_ERROR give two groups, and so two dialogs.
                var errorTransfers = convertResults.GroupBy(item => item.Value)
                                                   .Where(g => g.Key != ConvertResultType.NOT_ERROR);

                foreach (var group in errorTransfers)
                {
                    // Types without their own text fall back to the common transfer error message.
                    string mainMessage = group.Key switch
                    {
                        ConvertResultType.BARCODE_TOO_MANY_ERROR => Resource.DlgTransferErrorBarcodeExceedingMsg,
                        ConvertResultType.KEY_NOT_SET_ERROR => Resource.DlgTransferErrorKeyNotSetMsg,
                        ConvertResultType.INVALID_SETTING_ERROR => Resource.DlgTransferWarningMessage,
                        ConvertResultType.FILENAME_WCHAR_TO_CHAR_CONVERSION_FAILED => Resource.MsgInvalidDoubleByteCharacterMainMessage,
                        _ => Resource.DlgTransferErrorCommonMsg
                    };

                    // By default the detail lists the source path of each file in the group, one
                    // per line. The invalid setting case instead shows two fixed resource lines,
                    // with "%d" replaced by "999".
                    string subMessage = group.Key switch
                    {
                        ConvertResultType.FILENAME_WCHAR_TO_CHAR_CONVERSION_FAILED => Resource.MsgInvalidDoubleByteCharacterSubMessage,
                        ConvertResultType.INVALID_SETTING_ERROR => string.Join(Environment.NewLine, [Resource.DlgTransferWarningMessageJointField,
                                                                                                     Resource.DlgTransferWarningMessageAddSub.Replace("%d", "999"),]),
                        _ => string.Join(Environment.NewLine, group.Select(group => group.Key.SourceFilePath))
                    };

                    // Awaited, so the next error type is only shown after this dialog closes, and
                    // Transfer continues only after the last one.
                    await _windowService.ShowSimpleErrorDialogAsync(mainMessage, null, subMessage, null, null);
                }
            }
        }

        // 転送完了メッセージ表示
        private void ShowTransferResult(IDialogResult dialogResult, Window? owner)
        {
            // A result without a ProgressTaskResult is handled as cancellation: the helper is told
            // to stop, and whatever count it has reached is reported.
            if (dialogResult.Parameters.GetValue<ProgressTaskResult>("Result") is null)
            {
                _transferProperty.Cancel();
                HandleTransferResult(_transferProperty.TransferSuccessCount, owner);
                return;
            }

            // Any other result is only reported when its Info holds an int success count.
            if (dialogResult.Parameters.GetValue<ProgressTaskResult>("Result").Info is int transferSuccessFileCount)
            {
                HandleTransferResult(transferSuccessFileCount, owner);
            }
        }

        /// <summary>
        /// Only applies to Phoenix. A fully successful transfer stores the password if the user
        /// asked for that. Otherwise a previously stored password is removed, so the user is asked
        /// again next time.
        /// </summary>
        private void HandlePhoenixPassword(int transferSuccessFileCount)
        {
            if (_communicationType != CommunicationType.Phoenix) return;

            // Full success means the success count equals the number of listed files. For example,
            // 5 of 5 may save the password, while 4 of 5 removes a stored one.
            if (transferSuccessFileCount == TransferFileCount.Value)
            {
                if (_isSavePasswordChecked)
                {
                    _ = _passwordOperator.SavePrinterPasswordDicAsync(PrinterName.Value, _currentPassword);
                }
            }
            else if (!string.IsNullOrEmpty(_initialPassword))
            {
                _ = _passwordOperator.RemovePrinterPasswordDicAsync(PrinterName.Value);
            }
        }

        /// <summary>
        /// Asks for confirmation, checks the communication type, gets a Phoenix password if needed,
        /// deletes the given printer files behind an indeterminate progress dialog, then reports
        /// and reloads. An empty list does nothing.
        /// </summary>
        private async Task DeletePrinterFiles(List<PrinterFileListContent> targets)
        {
            if (targets.Count == 0) return;

            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);
            try
            {
                // Returning here still runs the final block, which only clears flags that were
                // never set.
                if (_windowService.ShowSimpleQuestionDialog(Resource.MsgDeleteSelectedDataFromPrinter, null, null) != ButtonResult.OK)
                {
                    return;
                }

                // The static flag disables the commands in every window, and the instance flag
                // stops teardown if the dialog closes during the delete.
                IsTransferring.Value = true;
                _isDeletingPrinterFiles = true;
                _communicationType = _transferProperty.GetCommunicationType();

                // Same handling as Transfer: Phoenix needs a password first, while Unsupported and
                // Unknown show an error and stop without deleting anything.
                if (_communicationType == CommunicationType.Phoenix)
                {
                    if (!await GetPhoenixTransferPwd())
                    {
                        return;
                    }

                    _transferProperty.SavePhoenixTransferParameters(_currentPassword);
                }
                else if (_communicationType == CommunicationType.Unsupported)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.MsgTransferUnableToGetCommandSecurityErrorMain, null, null, null, null, owner);

                    return;
                }
                else if (_communicationType == CommunicationType.Unknown)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null, owner);

                    return;
                }

                // The progress dialog has no cancel button and no numeric progress, because the
                // delete reports no steps.
                var p = new DialogParameters
                {
                    { "Message", Resource.DlgDeletePrgsDeleting },
                    { "ShowCancelButton", false },
                    { "IsIndeterminate", true },
                    { "CurrentProgressType", ProgressType.DeletePrinterFile },
                    { "Owner", owner }
                };

                // Started without awaiting, so the delete runs while the progress dialog is
                // showing.
                var progressDialogTask = _windowService.ShowProgressDialogAsync(p);

                PrinterFileDeleteResult result;
                try
                {
                    result = await _transferProperty.DeletePrinterFiles(targets, _communicationType);

                    if (result == PrinterFileDeleteResult.Success && !_isDialogClosed)
                    {
                        await ReloadPrinterFileListAsync();
                    }
                }
                finally
                {
                    // Always publishes the finish event, even if the delete threw, so the progress
                    // dialog closes. It is queued on the dispatcher and then awaited through the
                    // dialog's task.
                    Application.Current.Dispatcher.BeginInvoke(() => _eventAggregator.GetEvent<ProgressTaskFinishEvent>().Publish(new ProgressTaskResult(ProgressResult.Success, null, ProgressType.DeletePrinterFile)));
                    await progressDialogTask;
                }

                // Uses the delete result to save or remove the stored Phoenix password before
                // anything else can stop the method.
                HandlePhoenixDeletePassword(result);

                // After the dialog has closed, no messages or reloads follow. The final block then
                // performs the skipped teardown.
                if (_isDialogClosed) return;

                // The helper shows any error message that fits this result.
                await _transferProperty.ShowDeletePrinterFilesErrorDialogAsync(result, owner);

                if (result == PrinterFileDeleteResult.Success)
                {
                    // A successful delete whose reload found no printer information still reports
                    // a connection error.
                    if (IsUpdateButtonVisible.Value)
                    {
                        await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null, owner);
                    }
                }
                else if (result == PrinterFileDeleteResult.ConnectionError)
                {
                    // A connection error reloads the list, so it shows what is actually left on
                    // the printer.
                    await ReloadPrinterFileListAsync();
                }
            }
            catch
            {
                // Any exception is reported as a connection error, followed by a reload, unless
                // the window is already gone.
                if (!_isDialogClosed)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null, owner);

                    await ReloadPrinterFileListAsync();
                }
            }
            finally
            {
                // Clears both flags before teardown, because ReleaseTransferResource returns early
                // while either one is set.
                IsTransferring.Value = false;
                _isDeletingPrinterFiles = false;

                if (_isDialogClosed)
                {
                    ReleaseTransferResource();
                }
            }
        }

        /// <summary>
        /// Reloads the printer file list. It cannot be cancelled, and the commands stay disabled
        /// until it ends.
        /// </summary>
        private async Task ReloadPrinterFileListAsync()
        {
            GetPrinterFilesBeginHandler();
            PrinterFileList.Clear();
            // A default token means this reload ignores the _cts that OnDialogClosed cancels.
            await _transferProperty.LoadPrinterFileList(default);
            GetPrinterFilesEndHandler();
        }

        /// <summary>
        /// Delete counterpart of HandlePhoenixPassword. Only the two credential errors remove a
        /// stored password, so a connection failure keeps it.
        /// </summary>
        private void HandlePhoenixDeletePassword(PrinterFileDeleteResult result)
        {
            if (_communicationType != CommunicationType.Phoenix) return;

            if (result == PrinterFileDeleteResult.Success)
            {
                if (_isSavePasswordChecked)
                {
                    _ = _passwordOperator.SavePrinterPasswordDicAsync(PrinterName.Value, _currentPassword);
                }
            }
            else if (result == PrinterFileDeleteResult.ExpiredCredentialError ||
                     result == PrinterFileDeleteResult.InvalidCredentialError)
            {
                if (!string.IsNullOrEmpty(_initialPassword))
                {
                    _ = _passwordOperator.RemovePrinterPasswordDicAsync(PrinterName.Value);
                }
            }
        }

        /// <summary>
        /// Applies the Phoenix password rule, then shows the full or partial success message.
        /// </summary>
        private async Task HandleTransferResult(int transferSuccessFileCount, Window? owner)
        {
            HandlePhoenixPassword(transferSuccessFileCount);

            // A negative count shows no message. For example, 3 of 5 succeeded gives the partial
            // message, and 5 of 5 gives the full one.
            if (transferSuccessFileCount >= 0)
            {
                if (transferSuccessFileCount == TransferFileCount.Value)
                {
                    await _windowService.ShowTransferCompleteDialogAsync(Resource.DlgTransferSuccessMsg, owner);
                }
                else
                {
                    await _windowService.ShowTransferCompleteDialogAsync(Resource.DlgTransferPartialSuccessMsg, owner);
                }
            }
        }

        /// <summary>
        /// All entries of one transfer share a new job id, so their log lines can be grouped.
        /// </summary>
        private void SendLogs()
        {
            var transferJobId = Guid.NewGuid().ToString();

            // Conversion results are only logged when they are errors, while every transfer result
            // is logged.
            foreach (var convertResult in _transferProperty.ConvertResultDict)
            {
                if (convertResult.Value != ConvertResultType.NOT_ERROR)
                {
                    SendTransferLog(transferJobId, convertResult.Key, convertResult.Value.ToString());
                }
            }

            foreach (var transferResult in _transferProperty.TransferResultDict)
            {
                SendTransferLog(transferJobId, transferResult.Key, transferResult.Value.ToString());
            }
        }

        /// <summary>
        /// Sends one usage log for one list entry, with a type tag picked from its kind. Exceptions
        /// are swallowed, so logging never stops the caller's cleanup.
        /// </summary>
        private void SendTransferLog(string transferJobId, TransferListContent content, string result)
        {
            var tempFolderPath = string.Empty;
            try
            {
                if (content.IsCsv)
                {
                    _logManager.SendTransferLog(transferJobId, "-", null, content.SourceFilePath!, IsTransferTemplate.Value,
                        _isPrinterFontChecked, "csv", 0, _loadFile, result);
                }
                else if (content.IsLbx)
                {
                    // Reads the label from its source path when the file exists, and otherwise
                    // from the label open in the editor, to count the lines of its transfer
                    // script.
                    ILbx? lbx = File.Exists(content.SourceFilePath) ? _lbxFactoryService.CreateFromPath(content.SourceFilePath) : _lbxObjectHandler?.Lbx;
                    var scriptLineCount = _transferProperty.GetScriptLineCount(lbx!.GetSummaryInformation().TransferScript ?? "");

                    _logManager.SendTransferLog(transferJobId, content.TransferListContentDetails[0].SelectedKey, lbx, content.SourceFilePath!,
                        IsTransferTemplate.Value, _isPrinterFontChecked, "lbx", scriptLineCount, _loadFile, result);
                }
                else if (content.IsLbxs)
                {
                    ILbx? lbx;
                    // An lbxs is unpacked into a temporary folder first, and the label is read
                    // from there. If the file is missing or cannot be unpacked, the editor's label
                    // is used.
                    if (File.Exists(content.SourceFilePath) && _lbxsHelperService.LoadLbxs(content.SourceFilePath!, out tempFolderPath, out _, out _))
                    {
                        lbx = _lbxFactoryService.CreateFromPath(tempFolderPath);
                    }
                    else
                    {
                        lbx = _lbxObjectHandler?.Lbx;
                    }

                    // A missing transfer script is counted as an empty string.
                    var scriptLineCount = _transferProperty.GetScriptLineCount(lbx!.GetSummaryInformation().TransferScript ?? "");

                    _logManager.SendTransferLog(transferJobId, content.TransferListContentDetails[0].SelectedKey, lbx, content.SourceFilePath!,
                        IsTransferTemplate.Value, _isPrinterFontChecked, "lbxs", scriptLineCount, _loadFile, result);
                }
                else if (content.IsBmp)
                {
                    _logManager.SendTransferLog(transferJobId, content.TransferListContentDetails[0].SelectedKey, null, content.SourceFilePath!,
                        IsTransferTemplate.Value, _isPrinterFontChecked, "bmp", 0, _loadFile, result);
                }
            }
            catch
            {
            }
            finally
            {
                // Deletes the parent folder of the unpacked lbxs, so no extracted copy remains
                // after each log.
                if (Directory.Exists(Path.GetDirectoryName(tempFolderPath)))
                {
                    Directory.Delete(Path.GetDirectoryName(tempFolderPath)!, true);
                }
            }
        }

        // Phoenix のパスワードを取得（パスワードファイルにあればそこから、なければダイアログを表示）
        private async Task<bool> GetPhoenixTransferPwd()
        {
            // When a password is already stored, it is used as the current password, and no dialog
            // is shown.
            _initialPassword = _passwordOperator.CheckPrinterPassword(PrinterName.Value);
            _currentPassword = _initialPassword;

            // パスワードファイルにパスワードが存在しない場合はダイアログを表示
            if (string.IsNullOrEmpty(_initialPassword))
            {
                var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);

                var dialogParameters = new DialogParameters
                {
                    { "Owner", owner }
                };

                // Bridges the callback-based dialog to an awaitable result. The result is true
                // only when the user pressed OK.
                var ret = new TaskCompletionSource<bool>();

                // Queued at Loaded priority, so the password dialog opens after pending layout
                // work.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () =>
                {
                    _dialogService.ShowDialog(
                        "PasswordInputView",
                        dialogParameters,
                        (result) =>
                        {
                            if (result.Result == ButtonResult.OK)
                            {
                                if (result.Parameters.ContainsKey("Password"))
                                {
                                    _currentPassword = result.Parameters.GetValue<string>("Password");
                                }

                                if (result.Parameters.ContainsKey("IsSavePasswordChecked"))
                                {
                                    _isSavePasswordChecked = result.Parameters.GetValue<bool>("IsSavePasswordChecked");
                                }
                            }

                            // The typed password and save choice are only taken on OK. On cancel,
                            // the current password stays at the empty initial value and false is
                            // returned.
                            ret.SetResult(result.Result == ButtonResult.OK);
                        });
                });

                return await ret.Task;
            }

            return true;
        }

        /// <summary>
        /// Re-enables the commands once a printer file list load has finished. The Update button is
        /// shown only when the load produced no printer information, so the user can retry.
        /// </summary>
        private void GetPrinterFilesEndHandler()
        {
            IsCurrentWindowGettingPrinterInfo.Value = false;
            IsUpdateButtonVisible.Value = _transferProperty.PrinterFileInfo is null;
        }

        /// <summary>
        /// Disables Transfer, Export and the deletes, and hides Update, while a printer file list
        /// load runs.
        /// </summary>
        private void GetPrinterFilesBeginHandler()
        {
            IsCurrentWindowGettingPrinterInfo.Value = true;
            IsUpdateButtonVisible.Value = false;
        }

        /// <summary>
        /// Deletes one row's file through the shared delete flow.
        /// </summary>
        private async void DeletePrinterFile(PrinterFileListContent content)
        {
            await DeletePrinterFiles([content]);
        }

        /// <summary>
        /// Blocked during any transfer or delete and while this window is loading the printer file
        /// list.
        /// </summary>
        private bool CanDeletePrinterFile(PrinterFileListContent _) => !IsTransferring.Value && !IsCurrentWindowGettingPrinterInfo.Value;

        /// <summary>
        /// Deletes the current selection through the shared delete flow. It iterates a copy of the
        /// selection.
        /// </summary>
        private async void DeleteSelectedPrinterFiles()
        {
            await DeletePrinterFiles(SelectedPrinterFiles.ToList());
        }

        private bool CanDeleteSelectedPrinterFiles() => !IsTransferring.Value && !IsCurrentWindowGettingPrinterInfo.Value;

        /// <summary>
        /// Update button handler: retries loading the printer file list and reports a connection
        /// error if it still returns no information.
        /// </summary>
        private void UpdatePrinterFiles()
        {
            // Stored in the field, so OnDialogClosed can cancel this refresh.
            _cts = new();

            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);
            GetPrinterFilesBeginHandler();
            // The continuation runs after the load ends, whether it succeeded, failed or was
            // cancelled.
            _transferProperty.LoadPrinterFileList(_cts.Token).ContinueWith((_) =>
            {
                GetPrinterFilesEndHandler();

                // No error for a cancelled refresh, which means the dialog was closed. An error is
                // only shown when the Update button is visible again, meaning still no printer
                // information.
                if (!_cts.IsCancellationRequested && IsUpdateButtonVisible.Value)
                {
                    // The dialog is queued on the UI dispatcher rather than opened directly inside
                    // the continuation.
                    Application.Current.Dispatcher.BeginInvoke(() =>
                        _windowService.ShowSimpleErrorDialog(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null, owner, null));
                }
            });
        }

        /// <summary>
        /// Needs at least one file selected, no transfer or delete running in any window, and no
        /// printer file list load in this window.
        /// </summary>
        private bool CanTransfer() => IsSelectedFiles.Value && !IsTransferring.Value && !IsCurrentWindowGettingPrinterInfo.Value;

        /// <summary>
        /// Checks warnings, connection, password and country code, then converts the files.
        /// Conversion errors are reported per type, and the converted files are sent in the
        /// background while a progress dialog owned by the main window shows the result.
        /// </summary>
        private async void Transfer()
        {
            // Uses the owner of this dialog's window, because this dialog closes before the
            // progress dialog opens.
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this)?.Owner;
            WindowService.ChangeCursor(owner, Cursors.Wait);
            try
            {
                IsTransferring.Value = true;

                // If any listed entry carries a warning, the user must confirm, or nothing
                // happens.
                if (TransferList.Any(x => x.IsShowTransferWarning))
                {
                    if (!await _windowService.ShowTransferWarningDialogAsync())
                    {
                        return; // キャンセル選択時はbreakする
                    }
                }

                InitTransferDir();
                // Phoenix needs a password first. Unsupported and Unknown show an error and close
                // the dialog. Any other type continues with no extra step.
                _communicationType = _transferProperty.GetCommunicationType();

                if (_communicationType == CommunicationType.Phoenix)
                {
                    if (!await GetPhoenixTransferPwd())
                    {
                        return; // パスワードが取得できないときは転送をキャンセル
                    }

                    _transferProperty.SavePhoenixTransferParameters(_currentPassword);
                }
                else if (_communicationType == CommunicationType.Unsupported)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.MsgTransferUnableToGetCommandSecurityErrorMain, null, null, null, null);
                    RequestClose.Invoke(null!);

                    return;
                }
                else if (_communicationType == CommunicationType.Unknown)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null);
                    RequestClose.Invoke(null!);

                    return;
                }

                // Unlike Export, a zero country code stops the transfer with a connection error.
                var countryCode = _transferProperty.GetCountryCode();

                if (countryCode == 0)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null);
                    RequestClose.Invoke(null!);

                    return;
                }

                (var list, var statusDict) = _transferProperty.ConvertToPD3(countryCode);

                await ShowConvertErrorAsync(statusDict);

                // Files that failed conversion produce no output, so this can be empty even when
                // files were selected.
                var fileList = list?.Values.SelectMany(list => list).ToList() ?? new List<string>();

                // If nothing converted, the dialog just closes after the error messages.
                if (fileList.Count > 0)
                {
                    _isCurrentWindowTransferring = true;
                    RequestClose.Invoke(null!);

                    // The transfer starts once the progress dialog below is up (queued behind it),
                    // so its finish event cannot come before the dialog listens for it. It keeps
                    // running after the dialog has closed. Logs are sent first, then the flag is
                    // cleared, and only then is cleanup done, because SendLogs still reads the
                    // convert and transfer result dictionaries from _transferProperty.
                    _ = Application.Current.Dispatcher.InvokeAsync(() => _transferProperty.TransferFile(list, _communicationType, owner).ContinueWith((_) =>
                    {
                        SendLogs();
                        _isCurrentWindowTransferring = false;
                        ReleaseTransferResource();
                    }), DispatcherPriority.Background);

                    // Message keeps literal {0}/{1} placeholders for the progress dialog to fill
                    // in. For Phoenix the progress bar is indeterminate and the close button is
                    // disabled.
                    var p = new DialogParameters
                    {
                        { "Total", fileList.Count },
                        { "Message", $"{Resource.DlgTransferProcessTransferring} {{0}}/{{1}}" },
                        { "ShowCancelButton", false },
                        { "IsCloseButtonEnabled", _communicationType != CommunicationType.Phoenix },
                        { "IsIndeterminate", _communicationType == CommunicationType.Phoenix },
                        { "CurrentProgressType", ProgressType.Transfer },
                        { "Owner", owner }
                    };

                    // The result callback shows the success or partial message, or cancels the
                    // helper when no result is given.
                    await _windowService.ShowProgressDialogAsync(p, res => ShowTransferResult(res, owner));
                }
                else
                {
                    RequestClose.Invoke(null!);
                }
            }
            catch
            {
                // Any exception is reported as a connection error, unless the dialog has already
                // closed.
                if (!_isDialogClosed)
                {
                    await _windowService.ShowSimpleErrorDialogAsync(Resource.DlgTransferErrorConnectionErrorMsg, null, null, null, null, owner);
                }

                // Cleared before closing, so OnDialogClosed can run teardown for a transfer that
                // failed.
                _isCurrentWindowTransferring = false;
                RequestClose.Invoke(null!);
            }
            finally
            {
                // Runs after the progress dialog has closed, re-enabling the commands in every
                // window.
                IsTransferring.Value = false;
                WindowService.ChangeCursor(owner, Cursors.Arrow);
            }
        }

        /// <summary>
        /// Same conditions as Transfer.
        /// </summary>
        private bool CanExport() => IsSelectedFiles.Value && !IsTransferring.Value && !IsCurrentWindowGettingPrinterInfo.Value;

        /// <summary>
        /// Closes with a Cancel result. The dialog's close handling then saves the list and tears
        /// down.
        /// </summary>
        private void Cancel() => RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));

        /// <summary>
        /// Raised when the file selection changes. Only Transfer and Export depend on it.
        /// </summary>
        private void RaiseTransferCanExecuteChanged(bool _)
        {
            TransferCommand.RaiseCanExecuteChanged();
            ExportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The shared transfer flag is read by all five guarded commands, so all of them are
        /// re-evaluated.
        /// </summary>
        private void RaiseAllCommandsCanExecuteChanged(bool _)
        {
            TransferCommand.RaiseCanExecuteChanged();
            ExportCommand.RaiseCanExecuteChanged();

            DeletePrinterFileCommand.RaiseCanExecuteChanged();
            DeleteSelectedPrinterFilesCommand.RaiseCanExecuteChanged();
            UpdatePrinterFilesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Update is left out, because it does not depend on the printer file list loading.
        /// </summary>
        private void RaiseTransferAndDeleteCanExecuteChanged(bool _)
        {
            TransferCommand.RaiseCanExecuteChanged();
            ExportCommand.RaiseCanExecuteChanged();

            DeletePrinterFileCommand.RaiseCanExecuteChanged();
            DeleteSelectedPrinterFilesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Adds each dropped file with a supported extension to the list.
        /// </summary>
        private void FileDrop(DragEventArgs e)
        {
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this);

            if (e.Data.GetData(DataFormats.FileDrop, true) is string[] files)
            {
                // Each rejected or unreadable file shows its own error dialog. For example,
                // dropping three bmp files on a printer without bmp support shows three dialogs,
                // while the valid files are still added.
                foreach (var file in files)
                {
                    if (HasExtension(file, _transferableExtensions))
                    {
                        try
                        {
                            _transferProperty.AddDisplayTransferContent(file);
                        }
                        catch
                        {
                            _windowService.ShowOpenErrorDialog(owner);
                        }
                    }
                    else
                    {
                        _windowService.ShowOpenErrorDialog(owner);
                    }
                }
            }
        }

        /// <summary>
        /// Offers Copy when at least one dragged file has a supported extension. It only handles
        /// the event when file data is present.
        /// </summary>
        private void FileDragOver(DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop, true) is string[] files)
            {
                // For example, dragging "a.lbx" and "b.txt" together still shows Copy, and
                // FileDrop later rejects "b.txt" alone.
                e.Effects = files.Any(file => HasExtension(file, _transferableExtensions)) ? DragDropEffects.Copy : DragDropEffects.None;
                e.Handled = true;
            }
        }
    }
}
