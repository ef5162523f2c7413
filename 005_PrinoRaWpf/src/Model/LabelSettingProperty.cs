/*
 * Keeps one label's printer, media, colour, length, orientation and margins in step with its
 * `ILbxObjectHandler` document, for WPF bindings. Nothing works until `Initialize` has been called
 * after construction. `Initialize` fills the printer list, subscribes to handler and undo events,
 * and picks the starting paper. Each user-facing setter follows the same pattern: it calls
 * `RegisterUndoPoint` once, writes the new values to the document, and then asks the printer which
 * media is loaded. That printer query runs on a pool thread. Its result comes back on the
 * dispatcher and sets `IsPrinterMediaMismatch` and `MediaStatus`. The current settings can also be
 * saved as a "last edit label" record and applied again to a new label.
 */
using System.Drawing;
using System.IO;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using LibLbx;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Provider;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

    /// <summary>
    /// `Dispose` releases what `Initialize` attached to the handler and the undo manager, so each
    /// instance should be disposed when its label closes.
    /// </summary>
    public class LabelSettingProperty : BindableBase, IDisposable
    {
        /// <summary>
        /// Stays null until `Initialize` runs. The getters below check it and return null, 0 or
        /// false while it is missing.
        /// </summary>
        private ILbxObjectHandler? _lbxObjectHandler;
        private IUndoManager _undoManager;
        private DisplayUnit _unit;
        private readonly IDirectoryPathService _directoryPathService;
        private readonly IWindowService _windowService;
        private readonly IApplicationInfoService _applicationInfoService;
        private readonly IPendingLabelSettingService _pendingLabelSettingService;
        /// <summary>
        /// Each printer query gets its own source. A new query cancels and replaces the one before
        /// it, so a slower, older query reports `Cancel`.
        /// </summary>
        private CancellationTokenSource? _cts;

        private readonly IPrinterInfoProvider _printerInfoProvider;
        private readonly IAddMediaColorService _addMediaService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// `UpdatePrinterSpecs` sets this to the cached image file for the current model. A change
        /// to it is announced only through that method's whole-object notification.
        /// </summary>
        public string SelectedPrinterImagePath { get; set; }

        /// <summary>
        /// Remains `Unknown` unless `UpdateRollRemaining` gets a non-zero paper width from a QL2
        /// printer's status.
        /// </summary>
        public MediaStatusType MediaStatus { get; private set; }

        /// <summary>
        /// Becomes true when a printer query finds media or colour that differ from the label.
        /// `InitialMediaStatus`, `CheckMedia`, the `SelectedColor` setter and
        /// `UpdateMediaStatusFromPrinter` clear it again when they start a new query.
        /// </summary>
        public bool IsPrinterMediaMismatch { get; private set; }

        public DisplayUnit Unit
        {
            get => _unit;
            set
            {
                // This early return skips the long list of notifications below when the same unit
                // is set again.
                if (_unit.Equals(value))
                    return;

                SetProperty(ref _unit, value);

                // Every length and margin value is converted by `GetValueForDisplay`, which reads
                // `Unit`. For that reason each one is raised again here, even though the document
                // itself does not change.
                RaisePropertyChanged(nameof(MinimumTapeLength));
                RaisePropertyChanged(nameof(MinimumTapeMargin));
                RaisePropertyChanged(nameof(MaximumTapeLength));
                RaisePropertyChanged(nameof(MaximumTapeMargin));
                RaisePropertyChanged(nameof(SelectedTapeLength));
                RaisePropertyChanged(nameof(SelectedTapeMargin));
                UpdateIndividualMarginProperties();

                RaisePropertyChanged(nameof(SelectedMedia));
            }
        }

        /// <summary>
        /// Filled once, in `Initialize`. The `SelectedPrinter` getter looks the label's printer up
        /// by name in this list.
        /// </summary>
        public ObservableCollectionExtended<PrinterInfo> InstalledPrinters { get; } = new();
        /// <summary>
        /// Holds the papers of the current printer model. `UpdatePrinterSpecs` replaces the whole
        /// list, and `SelectedMedia` and the printer queries look media up here by id.
        /// </summary>
        public ObservableCollectionExtended<Paper> SupportMedias { get; } = new();

        /// <summary>
        /// Holds the colour combinations for the current media. While it is empty the
        /// `SelectedColor` getter returns null, so it has to be refilled before the colour is read.
        /// </summary>
        public ObservableCollectionExtended<LabelColorCombination> SupportMediaColors { get; } = new();

        /// <summary>
        /// Holds the layout-sheet subscription and the action that removes the event handlers. Both
        /// are made in `Initialize` and released in `Dispose`.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Only stores the services here. The handler, the undo manager and the lists are set
        /// later, in `Initialize`.
        /// </summary>
        public LabelSettingProperty(IDirectoryPathService directoryPathService, IPrinterInfoProvider printerInfoProvider, IAddMediaColorService addMediaService, IWindowService windowService, IApplicationInfoService applicationInfoService, IPendingLabelSettingService pendingLabelSettingService, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _directoryPathService = directoryPathService;
            _printerInfoProvider = printerInfoProvider;
            _windowService = windowService;
            _addMediaService = addMediaService;
            _applicationInfoService = applicationInfoService;
            _pendingLabelSettingService = pendingLabelSettingService;
        }

        /// <summary>
        /// The order of the steps matters. The printer list must be filled before
        /// `UpdatePrinterSpecs`, because that method reads `SelectedPrinter`, which searches
        /// `InstalledPrinters`. The media and colour lists must then be filled before the load-type
        /// branches read `SelectedMedia` and `SelectedColor`.
        /// </summary>
        public void Initialize(ILbxObjectHandler _handler, IUndoManager undoManager, DisplayUnit unit, LoadFileModel loadFile)
        {
            _lbxObjectHandler = _handler;
            _undoManager = undoManager;
            _unit = unit;

            InstalledPrinters.AddRange(_printerInfoProvider.SupportPrinters());

            // The unit has already been stored in the field, so the notifications from this call
            // show values in the right unit from the start.
            UpdatePrinterSpecs();

            // The window and the property panels follow the label's printer through this event:
            // once now, then on every printer change the handler reports.
            PrinterChangedEventHandler(this, EventArgs.Empty);
            _lbxObjectHandler.PrinterChanged += PrinterChangedEventHandler;
            // A possible size change only raises the length and margin properties again. Their
            // getters read the new values straight from the document.
            _lbxObjectHandler.LabelSizeMayChanged += LabelSizeMayChangedEventHandler;
            // The object colour palette follows the label colour: every notification that covers
            // SelectedColor (load, label settings, undo) publishes it for this label's panels.
            PropertyChanged += (_, e) =>
            {
                // A notification with an empty or null name, such as `RaisePropertyChanged(null)`,
                // counts as covering `SelectedColor`. Nothing is published while the colour list
                // is empty, because the colour is null then.
                if ((string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(SelectedColor)) && SelectedColor is { } color)
                    ContainerLocator.Container.Resolve<Prism.Events.IEventAggregator>()
                        .GetEvent<Prism.Events.PubSubEvent<(LabelColorCombination, ILbxObjectHandler)>>().Publish((color, _lbxObjectHandler));
            };
            // The printer and media are read through `Lbx`. When the current layout sheet changes,
            // the lists are rebuilt for the printer and media seen there, and the printer is asked
            // about its media again.
            _lbxObjectHandler.ObserveProperty(x => x.CurrentLayoutSheetIndex)
                .Subscribe(_ =>
                {
                    UpdatePrinterSpecs();
                    UpdateMediaStatusFromPrinter();
                }).AddTo(_disposables);

            // An undo or redo can bring back a different printer or media in the document.
            // Rebuilding the lists keeps `SupportMedias` and `SupportMediaColors` in step with it.
            _undoManager.AfterUndo += AfterUndoRedo;
            _undoManager.AfterRedo += AfterUndoRedo;

            // Removes the handler and undo-manager events attached above when `Dispose` runs. The
            // `PropertyChanged` lambda is attached to this object itself and is not removed here.
            _disposables.Add(Disposable.Create(() =>
            {
                _lbxObjectHandler.PrinterChanged -= PrinterChangedEventHandler;
                _lbxObjectHandler.LabelSizeMayChanged -= LabelSizeMayChangedEventHandler;
                _undoManager.AfterUndo -= AfterUndoRedo;
                _undoManager.AfterRedo -= AfterUndoRedo;
            }));

            // The preference is read once and is used by every branch below. It decides the first
            // paper of a new label, and whether an opened file is compared with the printer at
            // all.
            var dpSetting = _applicationInfoService.GetPreference().General.DefaultPaperSetting;
            if (loadFile.FileType == LoadFileType.NewFromCurrentLabel)
            {
                // 「現在のラベルで新規作成」: 直前のラベル設定を使用。未保存値があれば優先
                var inherited = _pendingLabelSettingService.Take(); // 未保存 or 保存済み
                // The remembered settings are applied inside `IgnoringRegisterUndoPointAction`.
                // `UpdateMediaStatusFromPrinter` then queries the printer only when the preference
                // is `FromPrinter`; otherwise it just resets the flags.
                _undoManager.IgnoringRegisterUndoPointAction(() => ApplyNewLabelFromLastSetting(inherited));

                UpdateMediaStatusFromPrinter();
                FocusView();
                RaisePropertyChanged(null); // 依存プロパティ再通知
            }
            else if (loadFile.FileType == LoadFileType.New)
            {
                // OpenFile() 経由の IsNew=true。設定値に従って初期用紙を決定。
                InitializeNewLabelPaper(dpSetting, _applicationInfoService.GetLastEditLabel());
            }
            else
            {
                // ドロップ等で開いた場合は、実機メディアを使う設定のときだけ実機メディアと比較する
                if (dpSetting == DefaultPaperSettingType.FromPrinter)
                {
                    // For an opened file, the label's own media and colour are kept. The printer
                    // result only sets the mismatch flag and, when the size matches, the roll
                    // status.
                    var printer = PrinterFactory.Get(SelectedPrinter);
                    GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
                    {
                        // When the query is cancelled or the printer can't be read, this callback
                        // changes nothing: there are no flags, no focus and no refresh.
                        if (ret is MediaInfoType.Cancel or MediaInfoType.Unknown) return;

                        // The label counts as mismatched when either the size or the colour
                        // differs. A multi-tape label is compared through its `BasePaperId` in
                        // `IsMediaSizeSame`.
                        if (!IsMediaSizeSame(SelectedMedia, mediaInfo.ExistMedia!) || SelectedColor != mediaInfo.ExistColor)
                        {
                            IsPrinterMediaMismatch = true;
                            RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
                        }

                        if (IsMediaSizeSame(SelectedMedia, mediaInfo.ExistMedia!)) UpdateRollRemaining(printer);
                        FocusView();
                        RaisePropertyChanged(null);
                    });
                }
            }
        }

        /// <summary>
        /// 新規作成時の用紙決定 (OpenFile経由: IsNew=true)
        /// </summary>
        private void InitializeNewLabelPaper(DefaultPaperSettingType paperSetting, LastEditLabelInfo? saved)
        {
            // With `FromPrinter`, the starting paper waits for the printer's answer. Until the
            // callback runs, the label keeps whatever media the handler already has.
            if (paperSetting == DefaultPaperSettingType.FromPrinter)
            {
                var printer = PrinterFactory.Get(SelectedPrinter);
                GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
                {
                    // `Cancel` means a newer query has replaced this one, so that query's callback
                    // takes over instead.
                    if (ret == MediaInfoType.Cancel) return;
                    if (ret == MediaInfoType.Unknown)
                    {
                        // プリンター参照不可 → 保存値にフォールバック
                        _undoManager.IgnoringRegisterUndoPointAction(() => ApplyNewLabelFromLastSetting(saved));
                        FocusView();
                        RaisePropertyChanged(null);
                        return;
                    }

                    // For `NewMedia`, `ChangeMedia` is skipped and the label keeps its media. The
                    // remembered orientation, length and margins are still laid over it, and the
                    // colour is not, because `applyColor` is false.
                    _undoManager.IgnoringRegisterUndoPointAction(() =>
                    {
                        // メディアは実機メディア、色以外の属性は前回値
                        if (ret == MediaInfoType.ExistMedia)
                        {
                            ChangeMedia(mediaInfo.ExistMedia!);
                            SelectedColor = mediaInfo.ExistColor;
                        }
                        OverlayRememberedAttributes(saved, false);
                    });

                    // When `ExistMedia` is null, `IsMediaSizeSame` returns false, so the roll
                    // status is not read.
                    if (IsMediaSizeSame(SelectedMedia, mediaInfo.ExistMedia!))
                        UpdateRollRemaining(printer);
                    FocusView();
                    RaisePropertyChanged(null);
                });
            }
            else if (paperSetting == DefaultPaperSettingType.FromLastSetting)
            {
                // `FromLastSetting` never contacts the printer. The media and every remembered
                // attribute come from `saved` when its printer model matches.
                _undoManager.IgnoringRegisterUndoPointAction(() => ApplyNewLabelFromLastSetting(saved));
                FocusView();
                RaisePropertyChanged(null);
            }
            else
            {
                // 固定のデフォルト: 前回値の属性のみ引き継ぎ
                _undoManager.IgnoringRegisterUndoPointAction(() => OverlayRememberedAttributes(saved, true));
                FocusView();
                RaisePropertyChanged(null); // 依存プロパティ再通知
            }
        }

        /// <summary>
        /// Undo and redo events have the same signature, so both use this one handler.
        /// </summary>
        private void AfterUndoRedo(object? sender, EventArgs e)
        {
            UpdatePrinterSpecs();
        }

        /// <summary>
        /// The payload pairs the label's printer with this label's handler. The null-forgiving
        /// operators rely on `Initialize` having set the handler and filled the printer list before
        /// the first call.
        /// </summary>
        private void PrinterChangedEventHandler(object? sender, EventArgs e)
        {
            _eventAggregator.GetEvent<PubSubEvent<(PrinterInfo, ILbxObjectHandler)>>().Publish((SelectedPrinter!, _lbxObjectHandler!));
        }

        /// <summary>
        /// Nothing in the document is changed here. The raised properties read the sheet again, and
        /// `SelectedFixLength` is included because an auto-length change can come through the same
        /// event.
        /// </summary>
        private void LabelSizeMayChangedEventHandler(object? sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(MinimumTapeLength));
            RaisePropertyChanged(nameof(MaximumTapeLength));
            RaisePropertyChanged(nameof(SelectedTapeLength));

            RaisePropertyChanged(nameof(MaximumTapeMargin));
            RaisePropertyChanged(nameof(MinimumTapeMargin));
            RaisePropertyChanged(nameof(SelectedTapeMargin));

            RaisePropertyChanged(nameof(SelectedFixLength));

            UpdateIndividualMarginProperties();
        }

        /// <summary>
        /// Raises only notifications. All twelve getters read the layout sheet again and convert
        /// with the current unit.
        /// </summary>
        public void UpdateIndividualMarginProperties()
        {
            // Update the new individual page margin properties when the page size changes
            RaisePropertyChanged(nameof(MinimumLeftMargin));
            RaisePropertyChanged(nameof(MaximumLeftMargin));
            RaisePropertyChanged(nameof(MinimumTopMargin));
            RaisePropertyChanged(nameof(MaximumTopMargin));
            RaisePropertyChanged(nameof(MinimumRightMargin));
            RaisePropertyChanged(nameof(MaximumRightMargin));
            RaisePropertyChanged(nameof(MinimumBottomMargin));
            RaisePropertyChanged(nameof(MaximumBottomMargin));
            RaisePropertyChanged(nameof(SelectedLeftMargin));
            RaisePropertyChanged(nameof(SelectedRightMargin));
            RaisePropertyChanged(nameof(SelectedTopMargin));
            RaisePropertyChanged(nameof(SelectedBottomMargin));
        }

        /// <summary>
        /// The media list is filled before the colour list, because `SelectedMedia.Id` is looked up
        /// in `SupportMedias`. The closing null notification refreshes every binding, and it also
        /// triggers the colour publication that `Initialize` subscribed.
        /// </summary>
        private void UpdatePrinterSpecs()
        {
            // Reading `SelectedPrinter` can itself switch the label to the first installed
            // printer, when its name matches no installed printer.
            var modelInfo = _printerInfoProvider.GetModelInfo(SelectedPrinter.Model);

            SelectedPrinterImagePath = PrepareImage(modelInfo);

            SupportMedias.ClearAndAddRange(modelInfo.PaperList);
            // If the document's media id is not in the new paper list, `SelectedMedia` falls back
            // to the first paper. The colours are then built for that paper.
            SupportMediaColors.ClearAndAddRange(UpdateSupportMediaColors(SelectedMedia.Id));

            RaisePropertyChanged(null);
        }

        /// <summary>
        /// 選択中のメディアとプリンターで検出したメディアのサイズが同じかどうか
        /// マルチテープの場合は BasePaperId、通常は id で比較する
        ///
        /// ただし、ラベルの大きさとプリンター上のメディアの大きさが異なる場合でも、
        /// プリンター宛にラベルを送信できる
        /// </summary>
        /// <param name="selectedMedia"></param>
        /// <param name="detectedMedia"></param>
        private static bool IsMediaSizeSame(Paper? selectedMedia, Paper? detectedMedia)
        {
            // Either value null gives false. For example, a multi-tape selection with
            // `BasePaperId` 259 and a detected id of 259 counts as the same size, even though the
            // selection's own `Id` differs.
            if (selectedMedia == null || detectedMedia == null) return false;

            return (!selectedMedia.IsMultiTape && selectedMedia.Id == detectedMedia.Id)
                || (selectedMedia.IsMultiTape && selectedMedia.BasePaperId == detectedMedia.Id);
        }

        /// <summary>
        /// Queries the printer for media status only under the `FromPrinter` preference, and only
        /// when both a printer and a media are known. In every other case it clears the mismatch
        /// flag and sets the status to `Unknown`, so values from an earlier query do not remain.
        /// </summary>
        private void UpdateMediaStatusFromPrinter()
        {
            if (_applicationInfoService.GetPreference().General.DefaultPaperSetting != DefaultPaperSettingType.FromPrinter
                || SelectedPrinter == null || SelectedMedia == null)
            {
                IsPrinterMediaMismatch = false;
                MediaStatus = MediaStatusType.Unknown;
                RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
                RaisePropertyChanged(nameof(MediaStatus));
                return;
            }

            // Clearing the flags before the query means a `Cancel` or `Unknown` result leaves them
            // cleared rather than stale.
            InitialMediaStatus();

            var printer = PrinterFactory.Get(SelectedPrinter);
            GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
            {
                if (ret == MediaInfoType.Cancel || ret == MediaInfoType.Unknown)
                {
                    return;
                }

                // Compares the label as it is when the result arrives, which may not be the label
                // as it was when the query started.
                if (!IsMediaSizeSame(SelectedMedia!, mediaInfo.ExistMedia!)
                    || SelectedColor != mediaInfo.ExistColor)
                {
                    IsPrinterMediaMismatch = true;
                    RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
                }

                if (IsMediaSizeSame(SelectedMedia!, mediaInfo.ExistMedia!))
                    UpdateRollRemaining(printer);
            });
        }

        /// <summary>
        /// Returns a new list and does not touch `SupportMediaColors`. That lets the background
        /// printer query match colours for a detected id without changing the bound collection.
        /// </summary>
        public List<LabelColorCombination> UpdateSupportMediaColors(int mediaId)
        {
            // メディアがサポートしている色の組み合わせを取得
            var supportMediaList = LabelColorCombinationService.GetSupportedColorList(mediaId, _lbxObjectHandler!.Lbx!.CurrentModelName);

            // カスタムメディアを追加 当該メディアの組み合わせのカスタムメディアを入れないと選べないために必要
            if (PrinterUtil.IsQL2Printer(_lbxObjectHandler.Lbx.CurrentModelName))
            {
                // Colours added from the file go after the built-in list, so any `FirstOrDefault`
                // search prefers a built-in entry with equal colours.
                var addMedias = _addMediaService.GetMediaColorFromFile(_lbxObjectHandler.Lbx.CurrentModelName, mediaId);
                if (addMedias != null && addMedias.Count > 0)
                {
                    supportMediaList.AddRange(addMedias);
                }
            }

            return supportMediaList;
        }

        /// <summary>
        /// Only QL2 printers whose status can be read get a real value. A zero paper width, or any
        /// other printer or a failed read, gives `Unknown`. The `Status` object is disposed once it
        /// has been read.
        /// </summary>
        private void UpdateRollRemaining(IPrinter printer)
        {
            using (var status = new Status())
            {
                if (PrinterUtil.IsQL2Printer(SelectedPrinter!.Model) && printer.GetStatus(status))
                {
                    if (status.PaperWidth == 0)
                    {
                        MediaStatus = MediaStatusType.Unknown;
                    }
                    else
                    {
                        MediaStatus = MediaUtil.GetPaperRemaining(status.PaperRemainingRatio);
                    }
                }
                else
                {
                    MediaStatus = MediaStatusType.Unknown;
                }

                RaisePropertyChanged(nameof(MediaStatus));
            }
        }

        /// <summary>
        /// Runs only when the user asks for it. It may first switch the printer's mode. A detected
        /// known media and colour are then applied to the label as one undo step, and an unknown
        /// media opens the add-media dialog instead.
        /// </summary>
        public void CheckMedia(Window owner)
        {
            // プリンターがEditor Liteモードの場合はメディア情報が取得できないため、
            // 確認を取ったうえでEditorモードに切り替える

            var printer = PrinterFactory.Get(SelectedPrinter!);
            // The query below runs whatever answer the dialog gives. The label is switched when
            // the result is OK, or when the dialog closes with no result (`None`).
            if (printer.IsAvailableSwitchToEditorModeCommand() && printer.IsEditorLiteMode())
            {
                var model = printer.PrinterInfo.Model.Replace("Brother ", "");

                _windowService.ShowSwitchToEditorModeDialog(model, (x) =>
                {
                    if (x == ButtonResult.OK || x == ButtonResult.None)
                    {
                        printer.SwitchToEditorMode(true);
                    }
                });
            }

            // The flag is cleared first, because this check either applies the printer's media or
            // hands off to the add-media dialog.
            IsPrinterMediaMismatch = false;
            RaisePropertyChanged(nameof(IsPrinterMediaMismatch));

            GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
            {
                if (ret == MediaInfoType.Cancel) return;
                // Only this path tells the user that the printer can't be read. The automatic
                // queries elsewhere ignore `Unknown` without a message.
                if (ret == MediaInfoType.Unknown)
                {
                    MediaStatus = MediaStatusType.Unknown;
                    RaisePropertyChanged(nameof(MediaStatus));
                    _windowService.ShowSimpleErrorDialog(Wpf.Properties.Resx.Resource.MsgPrinterIsOfflineNoMediaIsInst, owner:owner);
                    FocusView();
                    return;
                }

                var detectedMedia = mediaInfo.ExistMedia!;
                var detectedColor = mediaInfo.ExistColor!;

                // An unknown media or colour is not applied to the label. The dialog receives the
                // `MediaInfo` built from the chip data, so it can be added.
                if (ret == MediaInfoType.NewMedia)
                {
                    // 新しいメディアの場合
                    _windowService.ShowAddMediaDialog(_lbxObjectHandler!.Lbx!.CurrentPrinterName, _lbxObjectHandler.Lbx.CurrentModelName, mediaInfo, owner);
                }
                else
                {
                    // One undo point covers both the media change and the colour change. The
                    // nested setters run inside `IgnoringRegisterUndoPointAction`.
                    _undoManager.RegisterUndoPoint();
                    _undoManager.IgnoringRegisterUndoPointAction(() =>
                    {
                        ChangeMedia(detectedMedia);
                        SelectedColor = detectedColor;
                    });
                }

                if (IsMediaSizeSame(SelectedMedia!, detectedMedia))
                {
                    UpdateRollRemaining(printer);
                }

                FocusView();
                RaisePropertyChanged(null);
            });
        }

        /// <summary>
        /// Resets the flags to their neutral values before a new printer query.
        /// </summary>
        private void InitialMediaStatus()
        {
            IsPrinterMediaMismatch = false;
            MediaStatus = MediaStatusType.Unknown;
            RaisePropertyChanged(nameof(MediaStatus));
            RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
        }

        /// <summary>
        /// Each call cancels the previous query before starting its own. A cancelled query reports
        /// `Cancel`, and every callback in this class returns at once on `Cancel`.
        /// </summary>
        private void GetMediaInfoFromPrinter(IPrinter printer, Action<MediaInfoType, MediaInfo> getMediaInfoEvent)
        {
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = new CancellationTokenSource();

            // The continuation runs on a pool thread. The callback is sent to the UI dispatcher
            // because it changes bound properties and may open dialogs.
            GetMediaInfoFromPrinterAsync(printer, _cts.Token).ContinueWith(x =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    getMediaInfoEvent?.Invoke(x.Result.Item1, x.Result.Item2);
                });
            });
        }

        /// <summary>
        /// Picks a query path by printer kind. TD or RJ models give `Unknown` straight away.
        /// Chip-equipped printers read the media chip, other QL models read `Status` and pick a
        /// colour by ink count, and the rest read `Status` and match colour ids. Any exception
        /// becomes `Cancel` when the token was cancelled and `Unknown` otherwise.
        /// </summary>
        private async Task<(MediaInfoType, MediaInfo?)> GetMediaInfoFromPrinterAsync(IPrinter printer, CancellationToken token)
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (PrinterUtil.IsTDOrRJPrinter(SelectedPrinter!.Model))
                    {
                        return (MediaInfoType.Unknown, null);
                    }

                    // Chip-equipped printers whose chip read fails or is not QL2 series fall
                    // through to the final Unknown result; they are not also queried through
                    // Status.
                    if (printer.HasMediaMemoryChip)
                    {
                        // メディアのメモリーチップから装着されたロールを検知できる
                        MediaMemoryChipInfo? mediaMemoryChipInfo = null;
                        // When the chip read fails or reports another series, nothing is returned
                        // inside this branch, and the method ends at the final `Unknown`.
                        var ret = printer.GetMediaMemoryChipInfo(ref mediaMemoryChipInfo);

                        // A cancellation here throws into the catch block, which turns it into
                        // `Cancel` before any result is built.
                        token.ThrowIfCancellationRequested();

                        if (ret == GetMemoryChipInfoResult.Success && mediaMemoryChipInfo!.Series == ProductSeries.QL2)
                        {
                            MediaMemoryChipInfoQl2 ql2info = (MediaMemoryChipInfoQl2)mediaMemoryChipInfo;

                            // A zero `SkuId` or an empty ink list gives `Unknown`. The
                            // `InkColors[0]` reads below depend on this check.
                            if (ql2info.SkuId == 0 || ql2info.InkColors.Length == 0)
                            {
                                return (MediaInfoType.Unknown, null);
                            }

                            LabelColor inkColor = LabelColorGenerator.GenerateInkAndPaperColor((Color)ql2info.InkColors[0], true);
                            LabelColor paperColor = LabelColorGenerator.GenerateInkAndPaperColor(ql2info.PaperColor, false);
                            // A second ink is used only when the chip lists more than one ink and
                            // the current model supports multi-colour. Otherwise `multiColor`
                            // stays null, and the match below ignores the entry's multi ink.
                            var isMultiColorSupport = ql2info.InkColors.Length > 1 && PrinterUtil.IsQLSupportMultiColorPrinter(_lbxObjectHandler!.Lbx!.CurrentModelName);
                            LabelColor? multiColor = isMultiColorSupport ? LabelColorGenerator.GenerateInkAndPaperColor((Color)ql2info.InkColors[1], true) : null;
                            var existMedia = SupportMedias.FirstOrDefault(x => x.Id == (ushort)ql2info.SkuId);
                            // The colours come from `UpdateSupportMediaColors` for the chip's id,
                            // not from `SupportMediaColors`. So a detected media different from
                            // the selected one is still matched against its own colour list.
                            var existColor = UpdateSupportMediaColors(ql2info.SkuId).FirstOrDefault(x =>
                                PtemctService.IsSameColor(x.PaperColor.Color, paperColor.Color)
                                && PtemctService.IsSameColor(x.InkColor.Color, inkColor.Color)
                                && (!isMultiColorSupport || PtemctService.IsSameColor(x.MultiInkColor?.Color, multiColor!.Color))
                            );

                            token.ThrowIfCancellationRequested();

                            // `NewMedia` carries the raw chip colours, plus two flags that tell
                            // whether the media, the colour, or both were not found.
                            if (existMedia == null || existColor == null)
                            {
                                return (MediaInfoType.NewMedia, new MediaInfo((int)ql2info.SkuId, new ColorCombination(ql2info.PaperColor, (Color)ql2info.InkColors[0], ql2info.InkColors.Length > 1 ? (Color?)ql2info.InkColors[1] : null), existMedia == null, existColor == null));
                            }
                            return (MediaInfoType.ExistMedia, new MediaInfo(existMedia, existColor));
                        }
                    }
                    else if (PrinterUtil.IsQLPrinter(SelectedPrinter!.Model))
                    {
                        using var status = new Status();

                        if (printer.GetStatus(status))
                        {
                            if (status.PaperWidth == 0)
                            {
                                return (MediaInfoType.Unknown, null);
                            }

                            // The status width, length and type are cut to bytes and mapped to a
                            // media id by `GetMediaId`.
                            var id = GetMediaId((byte)status.PaperWidth, (byte)status.PaperLength, (byte)status.PaperType);

                            var existMedia = SupportMedias.FirstOrDefault(x => x.Id == id);
                            var supportedColors = UpdateSupportMediaColors(id);

                            // On this path the colour is chosen by position. With more than one
                            // ink it is the second supported combination; otherwise it is the
                            // first.
                            var existColor = (status.InkColorNum > 1) ? supportedColors[1] : supportedColors[0];

                            token.ThrowIfCancellationRequested();

                            return (MediaInfoType.ExistMedia, new MediaInfo(existMedia, existColor));
                        }
                    }
                    else
                    {
                        using var status = new Status();

                        if (printer.GetStatus(status))
                        {
                            if (status.PaperWidth == 0)
                            {
                                return (MediaInfoType.Unknown, null);
                            }

                            var id = GetMediaId((byte)status.PaperWidth, (byte)status.PaperLength, (byte)status.PaperType);

                            var existMedia = SupportMedias.FirstOrDefault(x => x.Id == id);
                            // On this path the colour is found by matching the status ink and
                            // paper colour ids. If nothing matches, `existColor` stays null and
                            // the result is still `ExistMedia`.
                            var existColor = UpdateSupportMediaColors(id).FirstOrDefault(x => x.InkColor.Id == status.InkColorId && x.PaperColor.Id == status.PaperColorId);

                            token.ThrowIfCancellationRequested();

                            return (MediaInfoType.ExistMedia, new MediaInfo(existMedia, existColor));
                        }
                    }
                }
                catch
                {
                    // An exception that is not a cancellation falls through to the `Unknown`
                    // result below.
                    if (token.IsCancellationRequested)
                    {
                        return (MediaInfoType.Cancel, (MediaInfo?)null);
                    }
                }
                // Also reached when a status read fails, or when a chip-equipped printer's chip
                // gives no QL2 data.
                return (MediaInfoType.Unknown, (MediaInfo?)null);
            }, token);
        }

        /// <summary>
        /// QL と P-Touch で size から用紙を探す用
        /// </summary>
        /// <param name="width"></param>
        /// <param name="length"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetMediaId(byte width, byte length, byte type)
        {
            // Switches on the media type first. Types 10 and 11 then look at width and length, and
            // return 9999 when nothing matches. Types 17, 23, 22 and 19, and any other type, look
            // at width only and return 0 when nothing matches. For example, type 11 with width 29
            // and length 90 gives 271, and type 5 with width 12 uses the default arm and gives
            // 259.
            return (type) switch
            {
                10 => (width, length) switch
                {
                    (12, 0x00) => 257,
                    (29, 0x00) => 258,
                    (38, 0x00) => 264,
                    (50, 0x00) => 262,
                    (54, 0x00) => 261,
                    (62, 0x00) => 259,
                    (102, 0x00) => 260,
                    (104, 0x00) => 265,
                    (103, 0x02) => 297,
                    (12, 0x02) => 277,
                    (29, 0x02) => 278,
                    (38, 0x02) => 296,
                    (50, 0x02) => 282,
                    (54, 0x02) => 281,
                    (62, 0x02) => 279,
                    (102, 0x02) => 280,
                    (12, 0x03) => 283,
                    (29, 0x03) => 284,
                    (38, 0x03) => 300,
                    (50, 0x03) => 288,
                    (54, 0x03) => 287,
                    (62, 0x03) => 285,
                    (102, 0x03) => 286,
                    (103, 0x3) => 301,
                    (12, 0x04) => 289,
                    (29, 0x04) => 290,
                    (38, 0x04) => 304,
                    (50, 0x04) => 294,
                    (54, 0x04) => 293,
                    (62, 0x04) => 291,
                    (102, 0x04) => 292,
                    (103, 0x4) => 305,
                    _ => 9999,             // Undefined
                },
                11 => (width, length) switch
                {
                    // Die cut
                    (17, 54) => 269,
                    (17, 87) => 270,
                    (23, 23) => 370,
                    (29, 42) => 358,
                    (29, 90) => 271,
                    (38, 90) => 272,
                    (39, 48) => 367,
                    (52, 29) => 374,
                    (54, 29) => 382,
                    (60, 87) => 383,
                    (62, 29) => 274,
                    (62, 61) => 388,
                    (62, 75) => 389,
                    (62, 100) => 275,
                    (102, 51) => 365,
                    (102, 152) => 366,
                    (103, 164) => 385,
                    (12, 12) => 362,
                    (24, 24) => 363,
                    (58, 58) => 273,
                    _ => 9999,             // Undefined
                },
                17 => (width) switch
                {
                    6 => 415,
                    9 => 416,
                    12 => 417,
                    18 => 418,
                    24 => 419,
                    _ => 0,
                },
                23 => (width) switch
                {
                    5 => 420,
                    9 => 421,
                    11 => 422,
                    21 => 423,
                    31 => 424,
                    _ => 0,
                },
                22 => (width) switch
                {
                    24 => 457,
                    36 => 458,
                    _ => 0,
                },
                19 => width switch
                {
                    21 => 447,
                    _ => 0,
                },
                _ => width switch
                {
                    4 => 263,
                    6 => 257,
                    9 => 258,
                    12 => 259,
                    18 => 260,
                    24 => 261,
                    36 => 262,
                    _ => 0,
                },
            };
        }

        /// <summary>
        /// Writes the model's image to a PNG file named after the model, once per model. An
        /// existing file is reused as it is. If decoding or saving throws, no file is written and
        /// the path is returned anyway.
        /// </summary>
        private string PrepareImage(IModelInfo modelInfo)
        {
            var directory = _directoryPathService.GetPrinterImageDirPath();

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var path = Path.Combine(directory, $"{SelectedPrinter.Model}.png");

            if (!File.Exists(path))
            {
                try
                {
                    using (var image = Image.FromStream(modelInfo.PrinterImageStream))
                    {
                        image.Save(path);
                    }
                }
                catch
                {
                }
            }
            return path;
        }

        /// <summary>
        /// Converts a value in document units for display: to inches when `Unit` is `Inch`, and to
        /// millimetres for any other unit.
        /// </summary>
        private double GetValueForDisplay(double value)
        {
            if (Unit == DisplayUnit.Inch)
            {
                return value.ToInchFromLbxUnit();
            }
            else
            {
                return value.ToMmFromLbxUnit();
            }
        }

        /// <summary>
        /// A null `multiColor` matches an entry whatever its multi ink is. When nothing in
        /// `SupportMediaColors` matches, the media's default colour is taken from that same list,
        /// with the id cast to `MediaTypeForPT`.
        /// </summary>
        private LabelColorCombination GetSupportMediaColorOrDefault(Color paperColor, Color inkColor, Color? multiColor, int mediaId)
        {
            return SupportMediaColors.FirstOrDefault(x => 
                PtemctService.IsSameColor(x.PaperColor.Color, paperColor) && 
                PtemctService.IsSameColor(x.InkColor.Color, inkColor) &&
                (!multiColor.HasValue || PtemctService.IsSameColor(x.MultiInkColor?.Color, multiColor))) ?? 
                        LabelColorCombinationService.GetDefaultColor((MediaTypeForPT)mediaId, SupportMediaColors);
        }

        /// <summary>
        /// The getter has a side effect. When the label's printer name matches no installed
        /// printer, it switches the document to the first installed printer.
        /// </summary>
        public PrinterInfo? SelectedPrinter
        {
            get
            {
                if (_lbxObjectHandler == null) return null;

                var printerName = _lbxObjectHandler.Lbx!.CurrentPrinterName;
                // An exact name match is tried first, then a name that ends with the label's name.
                // For example, a label naming `P1` matches an installed `Office P1` when there is
                // no plain `P1`.
                PrinterInfo? printer = InstalledPrinters.FirstOrDefault(p => p.Name == printerName)
                    ?? InstalledPrinters.FirstOrDefault(p => p.Name.EndsWith(printerName));
                
                if (printer == null)
                {
                    // 先頭のプリンタを選択
                    printer = InstalledPrinters[0];
                    // The getter passes model id 0 here, while the setter passes the model's
                    // `GetModelPid()` value.
                    _lbxObjectHandler.ChangePrinter(printer.Name, 0);
                }

                return printer;
            }
            set
            {
                if (value == null) return;

                // CancelTokenでエラーが起こるのでここで判定
                if (_lbxObjectHandler?.Lbx.CurrentPrinterName == value.Name) return;

                // The whole printer switch, including colour repair and any later automatic
                // adjustment, is recorded under this single undo point.
                _undoManager.RegisterUndoPoint();
                _undoManager.IgnoringRegisterUndoPointAction(() =>
                {
                    var modelid = value.Model!.GetModelPid();
                    _lbxObjectHandler!.ChangePrinter(value.Name, modelid);

                    // 色の組み合わせを維持できないなら、デフォルトの組み合わせに変更
                    var oldColor = SelectedColor;
                    // This rebuilds `SupportMedias` for the new model, so `SelectedMedia` and the
                    // document's media id below are read against the new paper list.
                    UpdatePrinterSpecs(); // important

                    if (SelectedMedia != null)
                    {
                        var id = _lbxObjectHandler.Lbx.MediaId;
                        // Keeps the old paper, ink and multi-ink colours if the new list has an
                        // entry with them. Otherwise the media's default colour is used.
                        SelectedColor = GetSupportMediaColorOrDefault(oldColor.PaperColor.Color, oldColor.InkColor.Color, oldColor.MultiInkColor?.Color, id);
                    }

                    InitialMediaStatus(); // 初期化

                    // The owner is taken before the asynchronous query, so the dialogs opened
                    // later belong to the window that had focus at the time of the switch. It can
                    // be null.
                    var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsKeyboardFocusWithin);

                    if (_applicationInfoService.GetPreference().General.DefaultPaperSetting == DefaultPaperSettingType.FromPrinter)
                    {
                        var printer = PrinterFactory.Get(value);
                        GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
                        {
                            if (ret is MediaInfoType.Cancel or MediaInfoType.Unknown)
                            {
                                return;
                            }

                            var detectedMedia = mediaInfo.ExistMedia!;
                            var detectedColor = mediaInfo.ExistColor!;

                            // A media not found in the new model's lists opens the add-media
                            // dialog for the new printer. The label is not changed in that case.
                            if (ret == MediaInfoType.NewMedia)
                            {
                                _windowService.ShowAddMediaDialog(value.Name, value.Model!, mediaInfo, owner);
                            }
                            else if (!IsMediaSizeSame(SelectedMedia!, detectedMedia) || SelectedColor != detectedColor)
                            {
                                // When the user declines the adjustment, the label stays as it is
                                // and the mismatch flag is raised instead.
                                var result = _windowService.ShowAutoAdjustmentDialog(owner);
                                if (result == ButtonResult.OK)
                                {
                                    _undoManager.IgnoringRegisterUndoPointAction(() =>
                                    {
                                        ChangeMedia(detectedMedia);
                                        SelectedColor = detectedColor;
                                    });
                                }
                                else
                                {
                                    IsPrinterMediaMismatch = true;
                                    RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
                                }
                            }

                            if (IsMediaSizeSame(SelectedMedia!, detectedMedia)) UpdateRollRemaining(printer);

                            FocusView();
                            RaisePropertyChanged(null);
                        });
                    }
                });

                // Raised after the switch so that every binding reads the new model's lists, media
                // and colour.
                RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Returns the paper whose id equals the document's media id, or the first paper when none
        /// matches. Returns null when there is no document or the list is empty.
        /// </summary>
        public Paper? SelectedMedia
        {
            get
            {
                if (_lbxObjectHandler?.Lbx != null && SupportMedias.Count > 0)
                {
                    return SupportMedias.FirstOrDefault(m => m.Id == _lbxObjectHandler.Lbx.MediaId) ?? SupportMedias.FirstOrDefault();
                }
                return null;
            }
            set
            {
                if (value == null) return;
                // Setting the media the document already uses does nothing, and adds no undo
                // point.
                if (_lbxObjectHandler?.Lbx?.MediaId == value.Id) return;

                _undoManager.RegisterUndoPoint();
                _undoManager.IgnoringRegisterUndoPointAction(() =>
                {
                    // `ChangeMedia` also resets the colour list and repairs the colour. The query
                    // afterwards only reports on the printer; it never changes the media back.
                    ChangeMedia(value);

                    var printer = PrinterFactory.Get(SelectedPrinter!);

                    InitialMediaStatus();

                    GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
                    {
                        if (ret == MediaInfoType.Cancel || ret == MediaInfoType.Unknown)
                        {
                            return;
                        }

                        var detectedMedia = mediaInfo.ExistMedia!;
                        var detectedColor = mediaInfo.ExistColor!;

                        // Compares against the media that was just set (`value`), not a fresh
                        // reading of `SelectedMedia`.
                        if (!IsMediaSizeSame(value, detectedMedia) || SelectedColor != detectedColor)
                        {
                            IsPrinterMediaMismatch = true;
                            RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
                        }

                        if (IsMediaSizeSame(value, detectedMedia)) UpdateRollRemaining(printer);

                        FocusView();
                    });
                });
                RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Changes the document's media first. It then rebuilds the colour list for the new media,
        /// and finally sets a colour valid on that media, so the old colour carries over when it is
        /// supported.
        /// </summary>
        private void ChangeMedia(Paper media)
        {
            _lbxObjectHandler!.ChangeMedia((int)media.Id);
            _lbxObjectHandler.IsRerenderRequired.Value = true;

            // IndexChangedでメディア変更に伴う色リストの取得も行うので先に行わないとダメ
            var oldColor = SelectedColor;
            SupportMediaColors.ClearAndAddRange(UpdateSupportMediaColors(media.Id));

            // メディアを変更したら、新しいメディアで指定色を使えるかどうか確認し、使えないならデフォルトにするため実行
            SelectedColor = GetSupportMediaColorOrDefault(oldColor.PaperColor.Color, oldColor.InkColor.Color, oldColor.MultiInkColor?.Color, media.Id);
        }

        /// <summary>
        /// Does nothing before `Initialize` has set the handler.
        /// </summary>
        public void FocusView()
        {
            if (_lbxObjectHandler != null)
                _lbxObjectHandler.FocusView();
        }

        /// <summary>
        /// The colour is read from the layout sheet's mono paper and ink colours. A
        /// `MulticolorMediaId` of 0 means no multi ink. Otherwise the multi ink comes from the id
        /// 129 entry's second `Rgbs` value, or red when that entry is missing. The result is always
        /// an entry of `SupportMediaColors`, or the default from that list.
        /// </summary>
        public LabelColorCombination? SelectedColor
        {
            get
            {
                if (_lbxObjectHandler != null && _lbxObjectHandler.Lbx != null && SupportMediaColors.Count > 0)
                {
                    var layoutSheet = _lbxObjectHandler.Lbx.GetLayoutSheet();

                    if (_lbxObjectHandler.Lbx.MulticolorMediaId == 0)
                    {
                        return GetSupportMediaColorOrDefault(layoutSheet.MonoPaperColor, layoutSheet.MonoInkColor, null, SelectedMedia!.Id);
                    }
                    else
                    {
                        var multi = _lbxObjectHandler.Lbx.EnumMulticolorMediaInfo().FirstOrDefault(x => x.Id == 129);
                        var multiColor = multi != null ? multi.Rgbs[1] : LabelColorGenerator.GenerateInkColor(InkColor.Red).Color;
                        return GetSupportMediaColorOrDefault(layoutSheet.MonoPaperColor, layoutSheet.MonoInkColor, multiColor, SelectedMedia!.Id);
                    }
                }

                return null;
            }
            set
            {
                // A null value, or no document, leaves the colour unchanged.
                if (_lbxObjectHandler?.Lbx == null || value == null) return;

                var multi = _lbxObjectHandler.Lbx.EnumMulticolorMediaInfo()?.FirstOrDefault(x => x.Id == 129);
                // As in the getter, red is assumed when there is no id 129 entry.
                var multiColor = multi != null ? multi.Rgbs[1] : LabelColorGenerator.GenerateInkColor(InkColor.Red).Color;

                // Undo戻りでUI操作しなくても発生する前提。その場合は、下の処理を中断し、カラー設定を触らない
                var layoutSheet = _lbxObjectHandler.Lbx.GetLayoutSheet();
                // Under id 129 the value's multi ink must equal the current one. Under any other
                // id the value must have no multi ink at all.
                var isActualMultiMatch = _lbxObjectHandler.Lbx.MulticolorMediaId == 129
                    ? PtemctService.IsSameColor(value.MultiInkColor?.Color, multiColor)
                    : value.MultiInkColor == null;
                // When the value already equals the document's colours, the setter returns before
                // registering an undo point or querying the printer.
                if (PtemctService.IsSameColor(layoutSheet.MonoPaperColor, value.PaperColor.Color) &&
                    PtemctService.IsSameColor(layoutSheet.MonoInkColor, value.InkColor.Color) &&
                    isActualMultiMatch)
                    return;

                _undoManager.RegisterUndoPoint();
                // Only documents that are not in mono mode get `ShowMode.AllAreas`.
                if (!_lbxObjectHandler.Lbx.IsMonoMode)
                {
                    _lbxObjectHandler.Lbx.ShowMode = ShowMode.AllAreas;
                }

                // 多色の組み合わせなら MulticolorMediaId を多色用の値にし、そうでなければ 0 にする
                var isMultiColorMedia = value.MultiInkColor != null;
                // The colours are written straight to the layout sheet through `GetLayoutSheet()`.
                // The notification that follows makes the getter resolve the new entry again.
                _lbxObjectHandler.Lbx.MulticolorMediaId = isMultiColorMedia ? (byte)129 : (byte)0;
                _lbxObjectHandler.Lbx.GetLayoutSheet().MonoPaperColor = value.PaperColor.Color;
                _lbxObjectHandler.Lbx.GetLayoutSheet().MonoInkColor = value.InkColor.Color;
                _lbxObjectHandler.SetModified(false);  // 裏でドキュメントを変更
                _lbxObjectHandler.IsRerenderRequired.Value = true;
                RaisePropertyChanged(nameof(SelectedColor));

                // After a colour change the printer is asked again, so the mismatch flag reflects
                // the new colour.
                var printer = PrinterFactory.Get(SelectedPrinter!);

                IsPrinterMediaMismatch = false;
                RaisePropertyChanged(nameof(IsPrinterMediaMismatch));

                GetMediaInfoFromPrinter(printer, (ret, mediaInfo) =>
                {
                    if (ret == MediaInfoType.Cancel || ret == MediaInfoType.Unknown)
                    {
                        return;
                    }

                    var detectedMedia = mediaInfo.ExistMedia!;
                    var detectedColor = mediaInfo.ExistColor!;

                    // Compares the colour that was set (`value`) with the detected one. The media
                    // side uses `SelectedMedia` as it is when the result arrives.
                    if (!IsMediaSizeSame(SelectedMedia!, detectedMedia) || value != detectedColor)
                    {
                        IsPrinterMediaMismatch = true;
                        RaisePropertyChanged(nameof(IsPrinterMediaMismatch));
                    }

                    if (IsMediaSizeSame(SelectedMedia!, detectedMedia)) UpdateRollRemaining(printer);

                    _lbxObjectHandler.IsRerenderRequired.Value = true;
                    RaisePropertyChanged(nameof(SelectedColor));
                });
            }
        }

        /// <summary>
        /// The length limits come from the selected paper's `MaxLength` and `MinLength`. Both are 0
        /// when there is no paper.
        /// </summary>
        public double MaximumTapeLength
        {
            get
            {
                return SelectedMedia != null ? GetValueForDisplay(SelectedMedia.MaxLength) : 0;
            }
        }

        public double MinimumTapeLength
        {
            get
            {
                return SelectedMedia != null ? GetValueForDisplay(SelectedMedia.MinLength) : 0;
            }
        }

        /// <summary>
        /// Reads the sheet rectangle with margins included. Its height is used for portrait and its
        /// width for landscape. For example, a 300×100 rectangle in portrait gives 300 document
        /// units, converted to the display unit.
        /// </summary>
        public double SelectedTapeLength
        {
            get
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    Rectangle rect = Rectangle.Empty;
                    _lbxObjectHandler.Lbx.GetSheetRect(ref rect, true);//余白を含んだレイアウトシートの面積を取得

                    return GetValueForDisplay(_lbxObjectHandler.IsLbxPortrait.Value ? rect.Height : rect.Width);
                }

                return 0;
            }
            set
            {
                if (_lbxObjectHandler != null)
                {
                    // The display value is compared first, so setting the same value adds no undo
                    // point. The new length is then converted from display units to whole document
                    // units.
                    if (value != SelectedTapeLength)
                    {
                        _undoManager.RegisterUndoPoint();

                        // `Mm` uses the millimetre converter. Any other unit uses the inch
                        // converter.
                        int size = (Unit == DisplayUnit.Mm) ? UnitConverter.MmValueForLbxLibFromDisplayValue(value) : UnitConverter.InchValueForLbxLibFromDisplayValue(value);
                        _lbxObjectHandler.ChangeLength(size);
                        _lbxObjectHandler.IsRerenderRequired.Value = true;
                    }
                }
            }
        }

        /// <summary>
        /// True only when there is a handler and auto length is off. With no handler, the
        /// comparison `null == false` gives false.
        /// </summary>
        public bool SelectedFixLength
        {
            get
            {
                return _lbxObjectHandler?.IsLbxAutoLength.Value == false;
            }
            set
            {
                if (_lbxObjectHandler != null)
                {
                    if (value != SelectedFixLength)
                    {
                        _undoManager.RegisterUndoPoint();
                        _lbxObjectHandler.IsLbxAutoLength.Value = !value;
                        _lbxObjectHandler.IsRerenderRequired.Value = true;
                    }
                }
            }
        }

        /// <summary>
        /// The getter has a side effect: it copies the paper's `CanChangeLength` into the handler's
        /// `CanChangeLabelLength` each time it is read.
        /// </summary>
        public bool SelectableFixLength
        {
            get
            {
                if (SelectedMedia != null)
                {
                    _lbxObjectHandler!.CanChangeLabelLength = SelectedMedia.CanChangeLength;
                    return SelectedMedia.CanChangeLength;
                }
                return false;
            }
            set { }// WPFデータバインドの概念のため
        }

        /// <summary>
        /// With a fixed length, the limit comes from the layout sheet: its maximum top margin in
        /// portrait, or its maximum left margin in landscape. Otherwise it comes from the paper's
        /// `MaxCarryingDirectionMargin`.
        /// </summary>
        public double MaximumTapeMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    if (SelectedFixLength)
                    {
                        int margin = IsPortrait ? _lbxObjectHandler!.Lbx!.GetLayoutSheet().MaxTopMargin : _lbxObjectHandler!.Lbx!.GetLayoutSheet().MaxLeftMargin;

                        return GetValueForDisplay(margin);
                    }

                    return GetValueForDisplay(SelectedMedia.MaxCarryingDirectionMargin);
                }

                return 0;
            }
        }

        public double MinimumTapeMargin
        {
            get
            {
                return SelectedMedia != null ? GetValueForDisplay(SelectedMedia.MinCarryingDirectionMargin) : 0;
            }
        }

        /// <summary>
        /// The tape margin is the top margin in portrait and the left margin in landscape, the same
        /// choice as in `MaximumTapeMargin`.
        /// </summary>
        public double SelectedTapeMargin
        {
            get
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    int margin = IsPortrait ? _lbxObjectHandler.Lbx.GetLayoutSheet().TopMargin : _lbxObjectHandler.Lbx.GetLayoutSheet().LeftMargin;
                    return GetValueForDisplay(margin);
                }

                return 0;
            }
            set
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    if (value != SelectedTapeMargin)
                    {
                        // Two values are compared. A display value that differs but converts to
                        // the current whole-unit margin returns before any undo point is made.
                        int newMargin = (Unit == DisplayUnit.Mm) ? UnitConverter.MmValueForLbxLibFromDisplayValue(value) : UnitConverter.InchValueForLbxLibFromDisplayValue(value);
                        int currentMargin = IsPortrait
                            ? _lbxObjectHandler.Lbx.GetLayoutSheet().TopMargin
                            : _lbxObjectHandler.Lbx.GetLayoutSheet().LeftMargin;
                        if (newMargin == currentMargin) return;
                        _undoManager.RegisterUndoPoint();

                        _lbxObjectHandler.ChangeMargin(newMargin);
                        _lbxObjectHandler.IsRerenderRequired.Value = true;

                        // Update individual page margins when tape margin changes
                        UpdateIndividualMarginProperties();
                    }
                }
            }
        }

        /// <summary>
        /// The eight limit getters read the layout sheet only while a paper is selected. Otherwise
        /// they return 0, like the tape limits above.
        /// </summary>
        public double MaximumLeftMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MaxLeftMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MinimumLeftMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MinLeftMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MaximumTopMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MaxTopMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MinimumTopMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MinTopMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MaximumRightMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MaxRightMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MinimumRightMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MinRightMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MaximumBottomMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MaxBottomMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        public double MinimumBottomMargin
        {
            get
            {
                if (SelectedMedia != null)
                {
                    int margin = _lbxObjectHandler!.Lbx!.GetLayoutSheet().MinBottomMargin;
                    return GetValueForDisplay(margin);
                }
                return 0;
            }
        }

        /// <summary>
        /// Left and top are the two margins that can be the tape margin, depending on orientation.
        /// That is why only these two setters raise `SelectedTapeMargin` again.
        /// </summary>
        public double SelectedLeftMargin
        {
            get => GetMargin(sheet => sheet.LeftMargin);
            set
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    if (value != SelectedLeftMargin)
                    {
                        // The getter passed as the last argument lets `SetMargin` skip the change
                        // when the converted value equals the current margin.
                        SetMargin((sheet, margin) => sheet.LeftMargin = margin, value, (sheet) => sheet.LeftMargin);
                        // Update to make sure it's lined up
                        RaisePropertyChanged(nameof(SelectedTapeMargin));
                    }
                }
            }
        }

        public double SelectedRightMargin
        {
            get => GetMargin(sheet => sheet.RightMargin);
            set
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    if (value != SelectedRightMargin)
                    {
                        SetMargin((sheet, margin) => sheet.RightMargin = margin, value, (sheet) => sheet.RightMargin);
                    }
                }
            }
        }

        public double SelectedTopMargin
        {
            get => GetMargin(sheet => sheet.TopMargin);
            set
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    if (value != SelectedTopMargin)
                    {
                        SetMargin((sheet, margin) => sheet.TopMargin = margin, value, (sheet) => sheet.TopMargin);
                        // Update to make sure it's lined up
                        RaisePropertyChanged(nameof(SelectedTapeMargin));
                    }
                }
            }
        }

        public double SelectedBottomMargin
        {
            get => GetMargin(sheet => sheet.BottomMargin);
            set
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    if (value != SelectedBottomMargin)
                    {
                        SetMargin((sheet, margin) => sheet.BottomMargin = margin, value, (sheet) => sheet.BottomMargin);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 before a document is present. Otherwise it converts the chosen sheet margin to
        /// the display unit.
        /// </summary>
        private double GetMargin(Func<ILayoutSheet, double> getter)
        {
            if (_lbxObjectHandler?.Lbx != null)
            {
                var margin = getter(_lbxObjectHandler.Lbx.GetLayoutSheet());
                return GetValueForDisplay(margin);
            }
            return 0;
        }

        /// <summary>
        /// Converts the display value with the same unit rule as the tape setters. When the
        /// converted value equals the current one it returns without an undo point. Otherwise it
        /// writes the margin and then recalculates the regular cut line for the new margins.
        /// </summary>
        private void SetMargin(Action<ILayoutSheet, int> setter, double value, Func<ILayoutSheet, int>? getter = null)
        {
            int newMargin = (Unit == DisplayUnit.Mm) ? UnitConverter.MmValueForLbxLibFromDisplayValue(value) : UnitConverter.InchValueForLbxLibFromDisplayValue(value);

            if (getter != null)
            {
                var currentMargin = getter(_lbxObjectHandler.Lbx.GetLayoutSheet());
                if (newMargin == currentMargin) return;
            }

            _undoManager.RegisterUndoPoint();

            setter(_lbxObjectHandler.Lbx.GetLayoutSheet(), newMargin);

            // 余白の変更に合わせてカットラインの間隔を再設定する
            int interval = _lbxObjectHandler.GetRegularCutlineInterval();
            // The interval is read back from the handler after the margin is written, then applied
            // again with `SetRegularCutline`.
            _lbxObjectHandler.SetRegularCutline(interval);

            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        /// <summary>
        /// False while there is no document. The setter adds an undo point only when the
        /// orientation really changes.
        /// </summary>
        public bool IsPortrait
        {
            get => _lbxObjectHandler?.Lbx != null && _lbxObjectHandler.IsLbxPortrait.Value;
            set
            {
                if (_lbxObjectHandler?.Lbx != null)
                {
                    if (value != IsPortrait)
                    {
                        _undoManager.RegisterUndoPoint();

                        _lbxObjectHandler.IsLbxPortrait.Value = value;

                        _lbxObjectHandler.IsRerenderRequired.Value = true;

                        // Length and margin limits swap between height, width, top and left with
                        // the orientation, so they are all raised again.
                        RaisePropertyChanged(nameof(SelectedTapeLength));
                        UpdateIndividualMarginProperties();
                    }
                }
            }
        }

        /// <summary>
        /// 現在のラベル設定から「直前に編集していたラベル」のデータを作る
        /// </summary>
        private LastEditLabelInfo? BuildLastEditLabel()
        {
            // Returns null unless a printer, a media and a document are all present.
            // `SaveLastEditLabel` then skips saving, and `CaptureCurrentLabelForNew` stores the
            // null.
            if (SelectedPrinter == null || SelectedMedia == null || _lbxObjectHandler?.Lbx == null) return null;
            Rectangle r = Rectangle.Empty;
            _lbxObjectHandler.Lbx.GetSheetRect(ref r, true);
            var isPortrait = _lbxObjectHandler.IsLbxPortrait.Value;
            var sheet = _lbxObjectHandler.Lbx.GetLayoutSheet();
            // Both ids stay null for media with a single colour, and `ApplyRememberedColor` later
            // ignores null ids.
            int? paperColorId = null, inkColorId = null;
            // 色の選択肢が複数あるときだけ色を保存、モノカラーならnullのままにして保存しない
            if (SupportMediaColors.Count > 1 && SelectedColor != null)
            {
                paperColorId = SelectedColor.PaperColor.Id;
                inkColorId   = SelectedColor.InkColor.Id;
            }

            // The tape length and the margins are stored in raw document units, not display units,
            // so applying them needs no conversion.
            return new LastEditLabelInfo
            {
                PrinterName  = SelectedPrinter.Name,
                PrinterModel = SelectedPrinter.Model,
                Paper = new LastPaperSettingInfo
                {
                    MediaId        = SelectedMedia.Id,
                    IsAutoLength   = _lbxObjectHandler.IsLbxAutoLength.Value,
                    // 向きに合わせて縦か横のサイズを保存する
                    TapeLength   = isPortrait ? r.Height : r.Width,
                    LeftMargin   = sheet.LeftMargin,
                    RightMargin  = sheet.RightMargin,
                    TopMargin    = sheet.TopMargin,
                    BottomMargin = sheet.BottomMargin,
                    PaperColorId = paperColorId,
                    InkColorId   = inkColorId, // モノカラーはnullでOK
                    IsPortrait   = isPortrait,
                },
            };
        }

        /// <summary>
        /// 現在のラベル設定を「直前に編集していたラベル」として保存する
        /// </summary>
        public void SaveLastEditLabel()
        {
            // Nothing is saved when there is not enough state to build an entry.
            var entry = BuildLastEditLabel();
            if (entry == null) return;
            _applicationInfoService.UpdateLastEditLabel(entry);
        }

        /// <summary>
        /// 現在のラベル設定を「現在のラベルで新規作成」用にステージする。
        /// 次の編集画面の初期化で拾われる
        /// </summary>
        public void CaptureCurrentLabelForNew()
        {
            // The entry is staged even when it is null. `Initialize` takes it for a
            // `NewFromCurrentLabel` load, where a null `Paper` leaves the new label unchanged.
            var entry = BuildLastEditLabel();
            _pendingLabelSettingService.Set(entry);
        }

        /// <summary>
        /// 新規作成時、直前のラベル設定を引き継ぐ。
        /// 同じプリンター機種ならメディアを再現し、そのうえで記憶属性（向き・長さ・余白・色）を上書きする
        /// </summary>
        private void ApplyNewLabelFromLastSetting(LastEditLabelInfo? saved)
        {
            // The media is changed only when the saved printer model equals the current one and
            // the saved media id is still in `SupportMedias`. After that, the attributes are laid
            // over it with colour included.
            if (saved?.Paper == null) return;
            if (IsSameAsLastPrinter(saved))
            {
                var media = SupportMedias.FirstOrDefault(m => m.Id == saved.Paper.MediaId);
                if (media != null) ChangeMedia(media);
            }
            OverlayRememberedAttributes(saved, true);
        }

        /// <summary>
        /// 記憶属性（向き/長さ/余白/色）を、現在選択中メディア上に上書き適用。
        /// <see cref="SaveLastEditLabel"/> が保存された値を反映する。
        /// applyColor=false は実機メディア優先時にその色には上書きしないオプション
        /// </summary>
        private void OverlayRememberedAttributes(LastEditLabelInfo? saved, bool applyColor)
        {
            // Orientation is applied for any printer. Length, margins and colour are applied only
            // when the model matches. A re-render is requested even when only the orientation was
            // applied.
            if (saved?.Paper == null) return;

            // 向きはプリンター差を超えて適用
            _lbxObjectHandler!.IsLbxPortrait.Value = saved.Paper.IsPortrait;
            // テープ長/余白/色は同じプリンター機種のときだけ適用する
            if (IsSameAsLastPrinter(saved))
            {
                ApplyRememberedLength(saved.Paper);
                ApplyRememberedMargins(saved.Paper);
                if (applyColor) ApplyRememberedColor(saved.Paper);
            }
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        /// <summary>
        /// 保存先プリンター機種と現在の実機が同一かどうか
        /// </summary>
        private bool IsSameAsLastPrinter(LastEditLabelInfo? saved)
        {
            // Compares models, not printer names. A saved entry with no model never counts as a
            // match.
            return SelectedPrinter != null
                // 機種情報がない保存データは同一とみなさない
                && !string.IsNullOrEmpty(saved?.PrinterModel)
                && SelectedPrinter.Model == saved!.PrinterModel;
        }

        /// <summary>テープ長を適用。値がなければ無変更。メディアが長さ変更対応でなければ無視</summary>
        private void ApplyRememberedLength(LastPaperSettingInfo paper)
        {
            // Skipped when no length was saved or the selected paper can't change length. With
            // auto length on, only the flag is restored and the stored length is not applied.
            if (paper.TapeLength == null || SelectedMedia?.CanChangeLength != true) return;
            _lbxObjectHandler!.IsLbxAutoLength.Value = paper.IsAutoLength;
            if (!paper.IsAutoLength) _lbxObjectHandler.ChangeLength(paper.TapeLength.Value);
        }

        /// <summary>余白を適用。余白指定時のみ → <c>SetRegularCutline</c>で再計算</summary>
        private void ApplyRememberedMargins(LastPaperSettingInfo paper)
        {
            // Margins whose saved value is null keep their current value. The cut line is
            // recalculated afterwards, as `SetMargin` also does.
            var sheet = _lbxObjectHandler!.Lbx!.GetLayoutSheet();
            if (sheet == null) return;
            if (paper.LeftMargin   != null) sheet.LeftMargin   = paper.LeftMargin.Value;
            if (paper.RightMargin  != null) sheet.RightMargin  = paper.RightMargin.Value;
            if (paper.TopMargin    != null) sheet.TopMargin    = paper.TopMargin.Value;
            if (paper.BottomMargin != null) sheet.BottomMargin = paper.BottomMargin.Value;
            _lbxObjectHandler.SetRegularCutline(_lbxObjectHandler.GetRegularCutlineInterval());
        }

        /// <summary>色を適用。保存値がない場合・モノカラー（色選択肢が1つ）の場合・一致する組み合わせがない場合は変更しない</summary>
        private void ApplyRememberedColor(LastPaperSettingInfo paper)
        {
            // Needs both ids and more than one colour choice, which mirrors the condition
            // `BuildLastEditLabel` uses to save them.
            if (paper.PaperColorId == null || paper.InkColorId == null || SupportMediaColors.Count <= 1) return;
            var match = SupportMediaColors.FirstOrDefault(x => x.PaperColor.Id == paper.PaperColorId && x.InkColor.Id == paper.InkColorId);
            // Goes through the `SelectedColor` setter, so a colour change also starts a new
            // printer query.
            if (match != null) SelectedColor = match;
        }

        /// <summary>
        /// Disposing more than once only repeats `CompositeDisposable.Dispose`, which releases
        /// nothing further once it has been disposed.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
