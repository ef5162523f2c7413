/*
 * Backs the print settings dialog: most bindable properties are taken straight from a
 * PrintSettingProperty built in the constructor, and this class adds the printer name, media
 * status, resolution switch and label-count texts. OnDialogOpened must run first, because it reads
 * the dialog parameters that fill the label document, file info, job name and numbering counter
 * that printing later uses. An aggregator event refreshes the settings whenever printer settings
 * for the current model arrive. PrintCommand checks the request, saves a copy of the label, checks
 * remaining media, saves settings, closes the dialog, prints and sends logs. Destroy releases
 * every subscription gathered in _disposables.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using LibLbx;
using Reactive.Bindings;

namespace PrinoRa.Wpf.ViewModels
{
    public class PrintSettingViewModel : BindableBase, IDialogAware, IDestructible
    {
        private readonly IApplicationInfoService _applicationInfoService;
        /// <summary>
        /// Set from the dialog parameters and used only for labels whose chosen extension is
        /// ".lbxs".
        /// </summary>
        private SaveLbxsFileAgent _saveLbxsFileAgent;
        /// <summary>
        /// Describes where the label came from; its FileType and FilePath decide the extension of
        /// the saved copy and are passed to the print log.
        /// </summary>
        private LoadFileModel _loadFile;
        private readonly IWindowService _windowService;
        private ILbxObjectHandler _lbxObjectHandler;
        private ILbx _lbx;
        /// <summary>
        /// Numbering counter owned by the caller; after printing it receives the settings'
        /// NumberingCount so the caller continues numbering from there, and when it is null
        /// OnDialogOpened turns printing off.
        /// </summary>
        private ReactiveProperty<int> _numberingCount;
        /// <summary>
        /// File name of the label job; its extension can pick the saved copy's format, and its name
        /// without extension is passed to the print progress agent.
        /// </summary>
        private string _jobName;
        /// <summary>
        /// Remaining paper in percent (0 to 100), or -1 when unknown; while it is -1 the low-media
        /// check before printing is skipped.
        /// </summary>
        private double _paperRemainingRatio;
        /// <summary>
        /// Total length of the loaded roll in millimetres from its memory chip, or -1 when unknown.
        /// </summary>
        private int _mediaTotalLengthMM;


        public ReactiveProperty<string> PrinterName { get; }
        public ReactiveProperty<int> MaxCopies { get; }
        public ReactiveProperty<uint> Copies { get; }
        public ReactiveProperty<bool> IsSetDatabaseColumnChecked { get; }
        public ObservableCollection<string> DatabaseFieldList { get; }
        public ReactiveProperty<string> SelectedFieldName { get; }
        public ObservableCollection<PrintResolution> ResolutionList { get; }
        public ReactiveProperty<PrintResolution> SelectedResolution { get; }
        public ReactiveProperty<bool> IsResolutionEnabled { get; }
        public ReactiveProperty<bool> IsPrintQualityPriorityChecked { get; }
        public ReactiveProperty<bool> IsPrintQualityPriorityVisible { get; }
        public ReactiveProperty<bool> IsDatabaseSettingsVisible { get; }
        public ReactiveProperty<bool> IsAllChecked { get; }
        public ReactiveProperty<bool> IsCurrentRecordChecked { get; }
        public ReactiveProperty<bool> IsMarkedRecordsChecked { get; }
        public ReactiveProperty<bool> IsMarkedRecordsEnabled { get; }
        public ReactiveProperty<bool> IsIncludeHiddenRecordsChecked { get; }
        public ReactiveProperty<bool> IsIncludeHiddenRecordsEnabled { get; }
        public ReactiveProperty<bool> IsIncludeHiddenRecordsVisible { get; }
        public ReactiveProperty<string> AllRecordsLabel { get; }
        public ReactiveProperty<string> MarkedRecordsLabel { get; }
        public ReactiveProperty<bool> IsRangeChecked { get; }
        public ReactiveProperty<uint?> StartRecordIndex { get; }
        public ReactiveProperty<uint?> EndRecordIndex { get; }
        public ReactiveProperty<uint> MaxRecordIndex { get; }
        public ReactiveProperty<bool> IsNumberingSettingsVisible { get; }
        public ReactiveProperty<uint> Count { get; }
        public ReactiveProperty<bool> IsResetOriginalValueChecked { get; }
        public ReactiveProperty<bool> IsRestartEachRecordChecked { get; }
        public ReactiveProperty<bool> IsCutPageSettingsVisible { get; }
        public ReactiveProperty<bool> IsAllCutPageChecked { get; }
        public ReactiveProperty<bool> IsRangeCutPageChecked { get; }
        public ReactiveProperty<uint?> StartCutPageIndex { get; }
        public ReactiveProperty<uint?> EndCutPageIndex { get; }
        public ReactiveProperty<uint> MaxCutPageIndex { get; }
        public ReactiveProperty<string> CutImageResourceName { get; }
        public ReactiveProperty<bool> IsAutoCutVisible { get; }
        public ReactiveProperty<bool> IsPauseToCutVisible { get; }
        public ReactiveProperty<bool> IsCutAtEndVisible { get; }
        public ReactiveProperty<bool> IsHalfCutVisible { get; }
        public ReactiveProperty<bool> IsCutMarkVisible { get; }
        public ReactiveProperty<bool> IsChainPrintVisible { get; }
        public ReactiveProperty<bool> IsMirrorPrintVisible { get; }
        public ReactiveProperty<bool> IsSpecialTapeVisible { get; }
        public ReactiveProperty<bool> IsAutoCutChecked { get; }
        public ReactiveProperty<bool> IsPauseToCutChecked { get; }
        public ReactiveProperty<bool> IsCutAtEndChecked { get; }
        public ReactiveProperty<bool> IsHalfCutChecked { get; }
        public ReactiveProperty<bool> IsCutMarkChecked { get; }
        public ReactiveProperty<bool> IsChainPrintChecked { get; }
        public ReactiveProperty<bool> IsMirrorPrintChecked { get; }
        public ReactiveProperty<bool> IsSpecialTapeChecked { get; }
        public ReactiveProperty<bool> IsPrintHS2to1AlertMsgVisible { get; }
        public ReactiveProperty<string> TotalLabelsText { get; set; }
        public ReactiveProperty<string> PrintRangeOfLabelsText { get; set; }
        public ReactiveProperty<string> CollateReverseSetting { get; set; }
        public ReadOnlyReactiveProperty<bool> CanPrint { get; }
        
        /// <summary>
        /// One MediaRemainDetection per MediaStatusType value, so the status shown always comes
        /// from this fixed set of items.
        /// </summary>
        private List<MediaRemainDetection> MediaStatusList { get; }
        public ReactiveProperty<MediaRemainDetection> SelectedMediaStatus { get; private set; }

        public DelegateCommand DetailedSettingsCommand { get; }
        public DelegateCommand PrintCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public string Title => Resource.DlgPrintPrint;
        public event Action<IDialogResult>? RequestClose;

        public ObservableCollection<PrintPreviewRow> PrintPreviewRows { get; }
        public ZoomControlViewModel Zoom { get; }
        public PrintSettingViewModel(
            IApplicationInfoService applicationInfoService,
            IDirectoryPathService directoryPathService,
            IPrintPreviewGenerator printPreviewGenerator,
            OptionModel optionModel,
            ILogManager logManager,
            IWindowService windowService,
            IEventAggregator eventAggregator,
            IPrintSessionStore printSessionStore,
            IPrintService printService)
        {
            _disposables = new CompositeDisposable();
            _applicationInfoService = applicationInfoService;
            _windowService = windowService;
            _printProgressAgent = new PrintProgressAgent(printService, windowService);
            // Holds the real settings state; almost every public property below is the same
            // instance it exposes, so both classes see the same values.
            _printSettingProperty = new PrintSettingProperty(printPreviewGenerator, directoryPathService,
                    optionModel, eventAggregator, applicationInfoService, printSessionStore)
                .AddTo(_disposables);

            PrinterName = new ReactiveProperty<string>().AddTo(_disposables);
            IsPrintHS2to1AlertMsgVisible = new ReactiveProperty<bool>().AddTo(_disposables);
            MaxCopies = _printSettingProperty.MaxCopies;
            Copies = _printSettingProperty.Copies;
            IsSetDatabaseColumnChecked = _printSettingProperty.IsSetDatabaseColumnChecked;
            DatabaseFieldList = _printSettingProperty.DatabaseFieldList;
            SelectedFieldName = _printSettingProperty.SelectedFieldName;
            ResolutionList = _printSettingProperty.ResolutionList;
            SelectedResolution = _printSettingProperty.SelectedResolution;

            IsResolutionEnabled = new ReactiveProperty<bool>();
            // Starts as Unknown so the view has a status before the printer is queried.
            SelectedMediaStatus = new ReactiveProperty<MediaRemainDetection>(new MediaRemainDetection(MediaStatusType.Unknown));
            // The resolution choice is enabled only when more than one resolution is offered; it
            // is updated on each list change, so it stays false until the list first changes.
            ResolutionList.CollectionChanged += UpdateIsResolutionEnabled;
            IsPrintQualityPriorityChecked = _printSettingProperty.IsPrintQualityPriorityChecked;
            IsPrintQualityPriorityVisible = _printSettingProperty.IsPrintQualityPriorityVisible;
            IsDatabaseSettingsVisible = _printSettingProperty.IsDatabaseSettingsVisible;
            IsAllChecked = _printSettingProperty.IsAllChecked;
            IsCurrentRecordChecked = _printSettingProperty.IsCurrentRecordChecked;
            IsMarkedRecordsChecked = _printSettingProperty.IsMarkedRecordsChecked;
            IsMarkedRecordsEnabled = _printSettingProperty.IsMarkedRecordsEnabled;
            IsIncludeHiddenRecordsChecked = _printSettingProperty.IsIncludeHiddenRecordsChecked;
            IsIncludeHiddenRecordsEnabled = _printSettingProperty.IsIncludeHiddenRecordsEnabled;
            IsIncludeHiddenRecordsVisible = _printSettingProperty.IsIncludeHiddenRecordsVisible;
            AllRecordsLabel = _printSettingProperty.AllRecordsLabel;
            MarkedRecordsLabel = _printSettingProperty.MarkedRecordsLabel;
            IsRangeChecked = _printSettingProperty.IsRangeChecked;
            StartRecordIndex = _printSettingProperty.StartRecordIndex;
            EndRecordIndex = _printSettingProperty.EndRecordIndex;
            // MaxRecordIndex is a plain notifying property on PrintSettingProperty, so it is
            // observed and wrapped to give the view a reactive value.
            MaxRecordIndex = _printSettingProperty.ObserveProperty(x => x.MaxRecordIndex).ToReactiveProperty().AddTo(_disposables);
            IsNumberingSettingsVisible = _printSettingProperty.IsNumberingSettingsVisible;
            Count = _printSettingProperty.Count;
            IsResetOriginalValueChecked = _printSettingProperty.IsResetOriginalValueChecked;
            IsRestartEachRecordChecked = _printSettingProperty.IsRestartEachRecordChecked;
            IsCutPageSettingsVisible = _printSettingProperty.IsCutPageSettingsVisible;
            IsAllCutPageChecked = _printSettingProperty.IsAllCutPageChecked;
            IsRangeCutPageChecked = _printSettingProperty.IsRangeCutPageChecked;
            StartCutPageIndex = _printSettingProperty.StartCutPageIndex;
            EndCutPageIndex = _printSettingProperty.EndCutPageIndex;
            MaxCutPageIndex = _printSettingProperty.ObserveProperty(x => x.MaxCutPageIndex).ToReactiveProperty().AddTo(_disposables);
            CutImageResourceName = _printSettingProperty.CutImageResourceName;
            IsAutoCutVisible = _printSettingProperty.IsAutoCutVisible;
            IsPauseToCutVisible = _printSettingProperty.IsPauseToCutVisible;
            IsCutAtEndVisible = _printSettingProperty.IsCutAtEndVisible;
            IsHalfCutVisible = _printSettingProperty.IsHalfCutVisible;
            IsCutMarkVisible = _printSettingProperty.IsCutMarkVisible;
            IsChainPrintVisible = _printSettingProperty.IsChainPrintVisible;
            IsMirrorPrintVisible = _printSettingProperty.IsMirrorPrintVisible;
            IsSpecialTapeVisible = _printSettingProperty.IsSpecialTapeVisible;
            IsAutoCutChecked = _printSettingProperty.IsAutoCutChecked;
            IsPauseToCutChecked = _printSettingProperty.IsPauseToCutChecked;
            IsCutAtEndChecked = _printSettingProperty.IsCutAtEndChecked;
            IsHalfCutChecked = _printSettingProperty.IsHalfCutChecked;
            IsCutMarkChecked = _printSettingProperty.IsCutMarkChecked;
            IsChainPrintChecked = _printSettingProperty.IsChainPrintChecked;
            IsMirrorPrintChecked = _printSettingProperty.IsMirrorPrintChecked;
            IsSpecialTapeChecked = _printSettingProperty.IsSpecialTapeChecked;

            TotalLabelsText = new ReactiveProperty<string>().AddTo(_disposables);
            PrintRangeOfLabelsText = new ReactiveProperty<string>().AddTo(_disposables);
            MediaStatusList = EnumUtil.GetValues<MediaStatusType>().Select(statusType => new MediaRemainDetection(statusType)).ToList();
            // Mirrors the computed label total as text for display.
            _printSettingProperty.TotalLabels.Subscribe(totalLabels =>
            {
                TotalLabelsText.Value = totalLabels.ToString();
            }).AddTo(_disposables);
            CanPrint = _printSettingProperty.CanPrint.ToReadOnlyReactiveProperty().AddTo(_disposables);
            PrintPreviewRows = _printSettingProperty.PrintPreviewRows;
            CollateReverseSetting = _printSettingProperty.ObserveProperty(x => x.CollateReverseSetting).ToReactiveProperty().AddTo(_disposables);
            // The zoom starts from the last stored print preview percent and writes each new
            // percent back through the callback; OnDialogClosed calls Save on it.
            Zoom = new ZoomControlViewModel(_applicationInfoService.GetLatestPrintPreviewZoomPercent(), percent => _applicationInfoService.UpdateLatestPrintPreviewZoomPercent(percent)).AddTo(_disposables);

            DetailedSettingsCommand = new DelegateCommand(() =>
            {
                _printSettingProperty.ShowDetailedSettings();
            });
            PrintCommand = new DelegateCommand(async () =>
            {
                // High-speed resolution is refused whenever any barcode in the label uses the
                // minimum width; the user gets an error and nothing is saved or printed.
                if (SelectedResolution.Value.Type == ResolutionType.HighSpeed && IsMinimumBarcode(_lbx))
                {
                    windowService.ShowSimpleErrorDialog(Resource.MsgBarcodeTooSmallForFastQuality);
                    return;
                }

                uint totalLabelsCount = _printSettingProperty.TotalLabels.Value;
                // With no labels to print the command quietly does nothing.
                if (totalLabelsCount == 0)
                {
                    return;
                }
                // A total above MaxCopies stops here with a dialog showing the limit, e.g. a total
                // of 1200 with a limit of 999 is refused.
                if (totalLabelsCount > MaxCopies.Value)
                {
                    windowService.ShowPrintOverLimitDialog(MaxCopies.Value);
                    return;
                }
                // The chosen resolution is written into the layout sheet before the print settings
                // are taken, so the saved copy and the print both use it.
                _lbx.GetLayoutSheet().PrinterResolution = new System.Drawing.Size() { Width = SelectedResolution.Value.Width, Height = SelectedResolution.Value.Height };
                // Both settings objects stay undisposed until the awaited print and the logging
                // inside these blocks finish.
                using (LbxPrintSettings lbxPrintSettings = _printSettingProperty.GetCurrentLbxPrintSettings())
                {
                    lbxPrintSettings.JobName = _jobName;
                    using (DatabasePrintSettings databasePrintSettings = _printSettingProperty.GetCurrentDatabasePrintSettings())
                    {
                        //印刷したlbxをデフォルトのフォルダに保存
                        DateTime now = DateTime.Now;
                        // The saved copy is named by the current time to the second, so two prints
                        // in the same second resolve to the same path.
                        var filename = now.ToString("yyyyMMddHHmmss");
                        // New labels keep the job name's extension, or ".lbx" when it has none;
                        // templates and print logs take the extension of the loaded file; other
                        // file types keep the job name's extension as is, e.g. job "Tag.LBXS"
                        // gives ".lbxs".
                        var ext = Path.GetExtension(_jobName).ToLowerInvariant();
                        if (_loadFile.FileType == LoadFileType.New || _loadFile.FileType == LoadFileType.NewFromCurrentLabel)
                        {
                            if (string.IsNullOrEmpty(ext))
                            {
                                ext = ".lbx";
                            }
                        }
                        else if (_loadFile.FileType == LoadFileType.Template || _loadFile.FileType == LoadFileType.PrintLog)
                        {
                            ext = Path.GetExtension(_loadFile.FilePath).ToLowerInvariant();
                        }
                        var path = Path.Combine(
                            directoryPathService.GetApplicationDataDirPath(SharedDirType.Printed),
                            filename + ext);
                        var saveRes = false;
                        // Only ".lbxs" goes through the agent; any other extension, even an empty
                        // one, is written by the label document itself.
                        if (ext == ".lbxs")
                        {
                            saveRes = _saveLbxsFileAgent.SaveLbxsFile(path, isExporting: false, isDBSave: false);
                        }
                        else
                        {
                            saveRes = _lbx.Save(path);
                        }
                        // Only a successful save is added to the recent print list, with the same
                        // time used for the file name.
                        if (saveRes)
                        {
                            applicationInfoService.AddLatestPrintInfo(new LbxFileAccessInfo()
                            {
                                AccessOrPrintDate = now,
                                Path = path
                            });
                        }

                        // Numbering is written back only when the numbering settings are shown.
                        if (IsNumberingSettingsVisible.Value && _numberingCount != null)
                        {
                            _numberingCount.Value = lbxPrintSettings.NumberingCount;
                        }

                        // The printer is looked up by the label's current printer name and is
                        // reused below for its port and for logging.
                        var printer = PrinterFactory.Get(_lbx.CurrentPrinterName);
                        // When the printer can be switched and is in editor lite mode, the user is
                        // asked; both OK and a result of None switch it to editor mode, and
                        // printing goes on either way.
                        if (printer.IsAvailableSwitchToEditorModeCommand() && printer.IsEditorLiteMode())
                        {
                            // Strips a fixed vendor prefix so the dialog shows the bare model
                            // name.
                            var model = printer.PrinterInfo.Model.Replace("Brother ", "");
                            windowService.ShowSwitchToEditorModeDialog(model, x =>
                            {
                                if (x == ButtonResult.OK || x == ButtonResult.None)
                                {
                                    printer.SwitchToEditorMode(false);
                                }
                            });
                        }

                        // ラベル印刷長の合計を求める
                        int printTotalLength = 0;
                        // Total tape length in lbx units: each row's preview lengths are summed
                        // and multiplied by that row's copies, e.g. previews of 300 and 200 with 3
                        // copies add 1500.
                        foreach (var row in PrintPreviewRows)
                        {
                            int rowTotalLength = 0;
                            foreach (var preview in row.Previews)
                            {
                                rowTotalLength += preview.PrintTapeLength;
                            }

                            printTotalLength += rowTotalLength * row.CopiesCount;
                        }

                        try
                        {
                            // Media status is read again just before printing so the length check
                            // uses the roll that is loaded now.
                            await UpdateMediaStatusAsync();
                        }
                        catch (Exception)
                        {
                            // A failed read leaves the ratio at -1, so the length check is skipped.
                        }
                        // If the user turns down the low-media warning the command returns with
                        // the dialog still open and nothing printed, though the copy saved above
                        // stays.
                        if (_paperRemainingRatio != -1 && ShowLackMediaDialog(printTotalLength))
                        {
                            return;
                        }
                        // Settings are saved and the dialog is closed before the print is awaited;
                        // progress is handled by the print progress agent.
                        _printSettingProperty.SaveSettings();
                        RequestClose?.Invoke(new DialogResult());

                        PrintResult printResult = await _printProgressAgent.PrintAsync(
                            _lbx,
                            lbxPrintSettings,
                            databasePrintSettings,
                            Path.GetFileNameWithoutExtension(_jobName),
                            printer.PrinterInfo.Port,
                            (int)totalLabelsCount);
                        // Merge object data is refreshed after printing, whatever the print
                        // result.
                        _lbxObjectHandler.UpdateMergeObjectsData();

                        logManager.SendPrinterFirmwareLog();

                        logManager.SendPrintLog(
                            _lbx,
                            printer,
                            lbxPrintSettings,
                            SelectedResolution.Value,
                            databasePrintSettings,
                            _loadFile,
                            printResult,
                            IsSetDatabaseColumnChecked.Value,
                            printTotalLength);
                    }
                }
            }, () => CanPrint.Value);
            // Re-evaluates the print command each time CanPrint changes so bound buttons follow
            // it.
            CanPrint.Subscribe(_ => PrintCommand.RaiseCanExecuteChanged()).AddTo(_disposables);

            CancelCommand = new DelegateCommand(() =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
            });

            // The payload carries printer settings plus a byte and a flag that are passed on
            // unchanged to UpdatePropertiesFromPrintSettings; settings for a model other than the
            // current label's model are ignored.
            eventAggregator.GetEvent<PubSubEvent<(PrintSettings, byte, bool)>>()
                .Subscribe(v =>
                {
                    var printSettings = v.Item1;
                    if (printSettings.ModelName != _lbxObjectHandler.Lbx.CurrentModelName)
                    {
                        return;
                    }

                    // The HS 2-to-1 alert is recomputed from the reported model and paper, not
                    // from the label's own media.
                    IsPrintHS2to1AlertMsgVisible.Value = MediaUtil.IsHS21(printSettings.ModelName, printSettings.PaperId);
                    _printSettingProperty.UpdatePropertiesFromPrintSettings(printSettings, v.Item2, v.Item3);
                })
                .AddTo(_disposables);
        }
        /// <summary>
        /// The dialog can always be closed.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }
        /// <summary>
        /// Persists the current zoom percent through the callback given to the zoom view model.
        /// </summary>
        public void OnDialogClosed()
        {
            Zoom.Save();
        }
        private readonly PrintSettingProperty _printSettingProperty;
        private readonly PrintProgressAgent _printProgressAgent;
        private readonly CompositeDisposable _disposables;
        /// <summary>
        /// Prism calls this when the dialog opens; the fields filled here are used by PrintCommand,
        /// UpdateMediaStatusAsync and the event handler.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            _loadFile = parameters.GetValue<LoadFileModel>("LoadFileModel");
            _lbxObjectHandler = parameters.GetValue<ILbxObjectHandler>("ILbxObjectHandler");
            _numberingCount = parameters.GetValue<ReactiveProperty<int>>("NumberingCount");
            // Without a numbering counter printing is turned off and nothing else is set up, so
            // the label document field stays unset.
            if (_numberingCount == null)
            {
                _printSettingProperty.CanPrint.Value = false;
                return;
            }
            _jobName = parameters.GetValue<string>("JobName");
            _saveLbxsFileAgent = parameters.GetValue<SaveLbxsFileAgent>("SaveLbxsFileAgent");
            _lbx = _lbxObjectHandler.Lbx;
            PrinterName.Value = _lbx.CurrentPrinterName;
            IsPrintHS2to1AlertMsgVisible.Value = MediaUtil.IsHS21(_lbx.CurrentModelName, _lbx.MediaId);
            // PrintSettingProperty is initialized only after the label document and printer name
            // are known.
            _printSettingProperty.InitializeProperties(_lbxObjectHandler, _numberingCount.Value);
            // Replaces the "%d" placeholder with the copy limit, e.g. 999 makes the text state a
            // maximum of 999.
            PrintRangeOfLabelsText.Value = Resource.DlgPrintNumberOfLabelsAndMax.Replace("%d", MaxCopies.Value.ToString());

            try
            {
                // The status query is awaited without blocking the UI; any failure leaves the
                // media values at unknown.
                await UpdateMediaStatusAsync();
            }
            catch (Exception)
            {
                // 取得できなかった場合は無効のままにする
            }
        }
        public void Destroy()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Reentry guard: a call made while another is running returns at once without waiting, so
        /// the caller sees the values of the running call, which reset them to -1 at its start.
        /// </summary>
        private bool _isUpdatingMediaStatus = false;
        /// <summary>
        /// Reads the remaining roll length and status from the printer and stores them in the media
        /// fields; on any path but full success they stay -1 and Unknown.
        /// </summary>
        private async Task UpdateMediaStatusAsync()
        {
            if (_isUpdatingMediaStatus)
            {
                return;
            }
            _isUpdatingMediaStatus = true;

            try
            {
                // Reset first so an early return or an exception leaves every value at unknown.
                _mediaTotalLengthMM = -1;
                _paperRemainingRatio = -1;
                SelectedMediaStatus.Value = MediaStatusList.From(MediaStatusType.Unknown);
                // Only printers that PrinterUtil counts as QL2 printers are queried; all others
                // keep the unknown status.
                if (PrinterUtil.IsQL2Printer(_lbx.CurrentModelName) is false)
                {
                    return;
                }

                // 指定したモデルがQL-810WC類似製品の場合はステータス取得する
                var printerName = _lbx.CurrentPrinterName;
                // Model, printer name and media are copied into locals so the background work does
                // not read the label document.
                var modelName = _lbx.CurrentModelName;
                var mediaId = _lbx.MediaId;
                // Printer communication runs on a thread pool thread and the three results come
                // back as one tuple.
                var (mediaTotalLengthMM, paperRemainingRatio, selectedMediaStatus) = await Task.Run(() =>
                {
                    int mediaTotalLengthMM = -1;
                    double paperRemainingRatio = -1;
                    var selectedMediaStatus = MediaStatusList.From(MediaStatusType.Unknown);
                    IPrinter printer = PrinterFactory.Get(printerName);
                    MediaMemoryChipInfo memory = null;
                    // Values are taken only if the chip is read, is a QL2 chip, and its media
                    // matches the label's media.
                    if (printer.GetMediaMemoryChipInfo(ref memory) == GetMemoryChipInfoResult.Success)
                    {
                        var ql2Info = memory as MediaMemoryChipInfoQl2;
                        if (ql2Info != null && IsMediaSizeSame(ql2Info.SkuId, modelName, mediaId))
                        {
                            mediaTotalLengthMM = ql2Info.MediaTotalLengthMM;
                            using (var status = new Status())
                            {
                                if (printer.GetStatus(status))
                                {
                                    int paperRemainingRatioRaw = status.PaperRemainingRatio;
                                    selectedMediaStatus = MediaStatusList.From(MediaUtil.GetPaperRemaining(paperRemainingRatioRaw));
                                    // Converts the raw byte to percent at 0.5 per step down from
                                    // 255, e.g. raw 255 gives 0, 155 gives 50 and 55 gives 100; a
                                    // raw value below 55 would exceed 100 and is marked unknown,
                                    // while the status item is kept.
                                    paperRemainingRatio = (255 - paperRemainingRatioRaw) * 0.5f;
                                    if (paperRemainingRatio < 0 || paperRemainingRatio > 100)
                                    {
                                        paperRemainingRatio = -1;
                                    }
                                }
                            }
                        }
                    }

                    return (MediaTotalLengthMM: mediaTotalLengthMM, PaperRemainingRatio: paperRemainingRatio, SelectedMediaStatus: selectedMediaStatus);
                });
                // Results are stored on the awaiting context after the background work finishes.
                _mediaTotalLengthMM = mediaTotalLengthMM;
                _paperRemainingRatio = paperRemainingRatio;
                SelectedMediaStatus.Value = selectedMediaStatus;
            }
            finally
            {
                // The guard is cleared even when the query throws, so later calls can run.
                _isUpdatingMediaStatus = false;
            }
        }
        private void UpdateIsResolutionEnabled(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsResolutionEnabled.Value = ResolutionList.Count > 1;
        }
        /// <summary>
        /// Looks up both ids in the model's paper list; the detected id is cast to ushort for the
        /// lookup, and an id missing from the list means no match.
        /// </summary>
        private static bool IsMediaSizeSame(int detectedMediaId, string modelName, int currentMediaId)
        {
            var modelInfo = ModelInfoContainer.Get(modelName);
            var currentMedia = modelInfo.PaperList.FirstOrDefault(p => p.Id == currentMediaId);
            var detectedMedia = modelInfo.PaperList.FirstOrDefault(p => p.Id == (ushort)detectedMediaId);
            if (currentMedia == null || detectedMedia == null)
            {
                return false;
            }
            // テープのサイズと連続長が等しいとき、テープはlbxで指定したものと一致していると判定する
            return (!currentMedia.IsMultiTape && currentMedia.Id == detectedMedia.Id ||
                currentMedia.IsMultiTape && currentMedia.BasePaperId == detectedMedia.Id);
        }
        /// <summary>
        /// Returns true when printing should be abandoned: the roll is shorter than the job and the
        /// user closed the caution with anything but OK.
        /// </summary>
        private bool ShowLackMediaDialog(int printTotalLength)
        {
            // Without a known roll length there is no basis for the check, so printing goes ahead.
            if(_mediaTotalLengthMM == -1)
            {
                return false;
            }
            var result = false;
            // Remaining millimetres equal the percentage of the roll length, e.g. 40% of a 30000
            // mm roll gives 12000 mm.
            var remainingTapeMm = _paperRemainingRatio / 100 * _mediaTotalLengthMM;
            var printTotalLengthMm = UnitConverter.ToMmFromLbxUnit(printTotalLength);
            if (remainingTapeMm < printTotalLengthMm)
            {
                // The answer is read right after this call, so it counts only if the callback runs
                // before the call returns.
                _windowService.ShowSimpleCautionDialog(Resource.MsgMediaRunningLowMessage, res =>
                {
                    result = res != ButtonResult.OK;
                });
            }
            return result;
        }
        /// <summary>
        /// True when any barcode object anywhere in the label uses the minimum module width.
        /// </summary>
        private static bool IsMinimumBarcode(LibLbx.ILbx lbx)
        {
            return lbx.EnumerateAllPtObjects().OfType<LibLbx.IBarcodeObj>().Select(obj => obj.GetBarcodeProperty()).Any(property =>
            {
                // Each protocol keeps its width in its own data block; all others use the common
                // barcode data.
                var barcodeWidthValue = property.Protocol switch
                {
                    LibLbx.BarcodeProtocol.DATABAR => property.DatabarData.Width,
                    LibLbx.BarcodeProtocol.PDF417 => (int)property.Pdf417Data.Width,
                    LibLbx.BarcodeProtocol.GS1COMPOSITE => property.Gs1CompositeData.Width,
                    _ => property.BarcodeData.Width,
                };
                return BarcodeEnumUtil.ToWidth(barcodeWidthValue) == BarcodeWidthId.Minimum;
            });
        }
    }
}
