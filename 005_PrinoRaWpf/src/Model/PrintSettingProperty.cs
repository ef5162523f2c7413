/*
 * Keeps a print dialog's state as bindable reactive properties and derives from it a label total,
 * a print-enabled flag and a live preview. It also turns that state into the setting objects a
 * print run takes. The constructor wires each property to UpdateTotalLabels,
 * UpdatePrintPreviewsAsync or UpdateCutImage. InitializeProperties must then be called with the
 * open document: it reads printer and model data, restores saved choices and builds a separate
 * preview document. The handlers share the record mode, cut-page mode, cut page count and running
 * preview task fields. ShowDetailedSettings publishes the printer dialog's result, in the same
 * shape that UpdatePropertiesFromPrintSettings takes.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using LbxViewBase.Wpf.Services;
using LbxViewBase.Wpf.Util;
using Prism.Events;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using LbxViewBase.Wpf.Models;
using LibLbx;
using Paper = LibLbx.Paper;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Owns every reactive property and subscription through _disposables, so one Dispose call releases
/// them and detaches the preview generator events.
/// </summary>
public class PrintSettingProperty : BindableBase, IDisposable
{
    /// <summary>
    /// Record numbers the user marked, copied from the document handler in InitializeProperties;
    /// stays empty when the layout has no database-merge object or no data table.
    /// </summary>
    private int[] _checkedRecordNumbers = Array.Empty<int>();
    /// <summary>
    /// Record numbers currently visible in the database view. Its length becomes MaxRecordIndex,
    /// and a length below the table's row count is what makes ExcludeHiddenRecords true.
    /// </summary>
    private int[] _visibleRecordNumbers = Array.Empty<int>();
    private string _collateReverseSetting;
    /// <summary>
    /// One-based number of the record shown in the editor; InitializeProperties clamps it to at
    /// least 1, so a document reporting record 0 still yields index 0.
    /// </summary>
    private int _currentRecordNumber = 1;
    private readonly IPrintPreviewGenerator _printPreviewGenerator;
    private readonly IDirectoryPathService _directoryPathService;
    private readonly OptionModel _optionModel;
    private readonly IEventAggregator _eventAggregator;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly IPrintSessionStore _printSessionStore;
    private uint _maxRecordIndex = 1;
    private uint _maxCutPageIndex = 1;
    /// <summary>
    /// Handler over a copy of the document saved to a temp file, so the page changes made for
    /// preview never touch the document being edited. Null until InitializeProperties succeeds, and
    /// every preview update returns early while it is null.
    /// </summary>
    private ILbxObjectHandler _lbxObjectHandlerForPreview;
    private IPrinter _printer;
    private IModelInfo _modelInfo;
    private string _printerName;
    private CutImageProvider _cutImageProvider;

    /// <summary>
    /// Changed only by the radio-button subscriptions when one of them turns true, and read by the
    /// total, copy and database-setting builders.
    /// </summary>
    private PrintRecordMode _printRecordMode;
    private DataTable _dataTable;
    /// <summary>
    /// True when some marked record is not visible; it decides whether the include-hidden option
    /// may be enabled.
    /// </summary>
    private bool _hasHiddenMarkedRecords;

    /// <summary>
    /// Starts as All, because IsAllCutPageChecked is created true and its subscription runs at once
    /// with that value.
    /// </summary>
    private LbxPrintCutPageMode _cutPageMode;

    private bool _isReversePrint;
    private bool _isCollatePrint;

    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Latest preview generation; UpdatePrintPreviewsAsync cancels and awaits it before starting
    /// another, and ShowDetailedSettings refuses to open while it runs.
    /// </summary>
    private Task _generatePreviewTask;
    private CancellationTokenSource _cts;
    private readonly object _lockPrintPreviews = new();
    /// <summary>
    /// Cleared while a cancelled generation is awaited, so calls arriving meanwhile return at once
    /// instead of stacking further awaits.
    /// </summary>
    private bool _canUpdatePrintPreviews = true;
    /// <summary>
    /// Captured at construction, so the object must be created on the UI thread for completion
    /// callbacks to be posted there; when null they run on the raising thread.
    /// </summary>
    private readonly SynchronizationContext _synchronizationContext;
    /// <summary>
    /// Number of cut pages in the selected range, one factor of TotalLabels. Stays 1 until the
    /// preview handler exists and is recomputed only at the end of InitializeProperties and after a
    /// page change in UpdatePrintPreview.
    /// </summary>
    private int _cutlines = 1;
    /// <summary>
    /// True while InitializeProperties sets many properties, so their subscriptions skip preview
    /// generation and cut-image refreshes until the final single update.
    /// </summary>
    private bool _isInitializing;

    /// <summary>
    /// Upper bound that CanPrint compares TotalLabels against and that is passed on when
    /// column-driven copy counts are read; 200 is replaced by the model's limit in
    /// InitializeProperties.
    /// </summary>
    public ReactiveProperty<int> MaxCopies { get; }
    public ReactiveProperty<uint> Copies { get; }
    public ObservableCollection<string> DatabaseFieldList { get; } = [];
    public ReactiveProperty<string> SelectedFieldName { get; }
    public ReactiveProperty<bool> IsSetDatabaseColumnChecked { get; }
    public ObservableCollection<PrintResolution> ResolutionList { get; } = [];

    public ReactiveProperty<PrintResolution> SelectedResolution { get; }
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
    public ReactiveProperty<bool> IsNumberingSettingsVisible { get; }
    public ReactiveProperty<uint> Count { get; }
    public ReactiveProperty<bool> IsResetOriginalValueChecked { get; }
    public ReactiveProperty<bool> IsRestartEachRecordChecked { get; }

    public ReactiveProperty<bool> IsCutPageSettingsVisible { get; }
    public ReactiveProperty<bool> IsAllCutPageChecked { get; }
    public ReactiveProperty<bool> IsRangeCutPageChecked { get; }
    public ReactiveProperty<uint?> StartCutPageIndex { get; }
    public ReactiveProperty<uint?> EndCutPageIndex { get; }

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

    /// <summary>
    /// Copies multiplied by records, numbering count and cut pages, or the exact total reported by
    /// the preview generator once a generation completes.
    /// </summary>
    public ReactiveProperty<uint> TotalLabels { get; }
    public ReactiveProperty<bool> CanPrint { get; }

    /// <summary>
    /// Filled by generator events that may come from another thread; all writes take
    /// _lockPrintPreviews, the lock registered for it with WPF.
    /// </summary>
    public ObservableCollection<PrintPreviewRow> PrintPreviewRows { get; } = [];

    /// <summary>
    /// Display text for the printer's collate and reverse flags; only UpdateProperties sets it.
    /// </summary>
    public string CollateReverseSetting
    {
        get => _collateReverseSetting;
        private set
        {
            _collateReverseSetting = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// Count of visible records, used as the upper bound of the record range and for All mode;
    /// stays 1 without database merge.
    /// </summary>
    public uint MaxRecordIndex
    {
        get => _maxRecordIndex;
        private set
        {
            _maxRecordIndex = value;
            RaisePropertyChanged();
        }
    }
    /// <summary>
    /// Number of cut pages in the layout when more than one exists; the All cut-page mode spans 0
    /// to this value minus 1.
    /// </summary>
    public uint MaxCutPageIndex
    {
        get => _maxCutPageIndex;
        private set
        {
            _maxCutPageIndex = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Creates every property with its default, registers the preview collection and generator
    /// events, and subscribes handlers. Because a ReactiveProperty pushes its current value to a
    /// new subscriber, each handler runs once here, while no preview handler exists yet, so only
    /// totals are computed.
    /// </summary>
    public PrintSettingProperty(IPrintPreviewGenerator printPreviewGenerator, IDirectoryPathService directoryPathService, OptionModel optionModel, IEventAggregator eventAggregator, IApplicationInfoService applicationInfoService, IPrintSessionStore printSessionStore)
    {
        _synchronizationContext = SynchronizationContext.Current;

        _printPreviewGenerator = printPreviewGenerator;
        _directoryPathService = directoryPathService;
        _optionModel = optionModel;
        _eventAggregator = eventAggregator;
        _applicationInfoService = applicationInfoService;
        _printSessionStore = printSessionStore;

        // Placeholder limit until InitializeProperties reads the model's maximum.
        MaxCopies = new ReactiveProperty<int>(200).AddTo(_disposables);
        Copies = new ReactiveProperty<uint>(1).AddTo(_disposables);
        SelectedFieldName = new ReactiveProperty<string>().AddTo(_disposables);
        IsSetDatabaseColumnChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        SelectedResolution = new ReactiveProperty<PrintResolution>().AddTo(_disposables);
        IsPrintQualityPriorityChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsPrintQualityPriorityVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsDatabaseSettingsVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsAllChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsCurrentRecordChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsMarkedRecordsChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsMarkedRecordsEnabled = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsIncludeHiddenRecordsChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsIncludeHiddenRecordsEnabled = new ReactiveProperty<bool>(false).AddTo(_disposables);
        IsIncludeHiddenRecordsVisible = new ReactiveProperty<bool>(false).AddTo(_disposables);
        AllRecordsLabel = new ReactiveProperty<string>(string.Empty).AddTo(_disposables);
        MarkedRecordsLabel = new ReactiveProperty<string>(string.Empty).AddTo(_disposables);
        IsRangeChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        StartRecordIndex = new ReactiveProperty<uint?>(1).AddTo(_disposables);
        EndRecordIndex = new ReactiveProperty<uint?>(1).AddTo(_disposables);
        IsNumberingSettingsVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        Count = new ReactiveProperty<uint>(1).AddTo(_disposables);
        IsResetOriginalValueChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsRestartEachRecordChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsCutPageSettingsVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsAllCutPageChecked = new ReactiveProperty<bool>(true).AddTo(_disposables);
        IsRangeCutPageChecked = new ReactiveProperty<bool>(false).AddTo(_disposables);
        StartCutPageIndex = new ReactiveProperty<uint?>(1).AddTo(_disposables);
        EndCutPageIndex = new ReactiveProperty<uint?>(1).AddTo(_disposables);
        CutImageResourceName = new ReactiveProperty<string>().AddTo(_disposables);
        IsAutoCutVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsPauseToCutVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsCutAtEndVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsHalfCutVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsCutMarkVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsChainPrintVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsMirrorPrintVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsSpecialTapeVisible = new ReactiveProperty<bool>().AddTo(_disposables);
        IsAutoCutChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsPauseToCutChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsCutAtEndChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsHalfCutChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsCutMarkChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsChainPrintChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsMirrorPrintChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        IsSpecialTapeChecked = new ReactiveProperty<bool>().AddTo(_disposables);
        TotalLabels = new ReactiveProperty<uint>(1).AddTo(_disposables);
        CanPrint = new ReactiveProperty<bool>().AddTo(_disposables);

        // Lets WPF bindings read PrintPreviewRows while generator threads add to it, provided
        // every writer takes the same lock, as AddPrintPreviews and UpdatePrintPreviewsAsync do.
        BindingOperations.EnableCollectionSynchronization(PrintPreviewRows, _lockPrintPreviews);

        _printPreviewGenerator.PrintPreviewGenerated += AddPrintPreviews;
        _printPreviewGenerator.PrintPreviewGenerationCompleted += OnPrintPreviewGenerationCompleted;
        // Detaches the generator events on Dispose; the generator may outlive this object, and its
        // handlers would otherwise keep updating disposed properties.
        _disposables.Add(Disposable.Create(() =>
        {
            _printPreviewGenerator.PrintPreviewGenerated -= AddPrintPreviews;
            _printPreviewGenerator.PrintPreviewGenerationCompleted -= OnPrintPreviewGenerationCompleted;
        }));

        // Every setting that changes how many labels come out recomputes the estimate and then
        // regenerates the preview, which later reports the exact total through
        // OnPrintPreviewGenerationCompleted.
        Copies.Subscribe(_ =>
        {
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);

        IsSetDatabaseColumnChecked.Subscribe(_ =>
        {
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        SelectedFieldName.Subscribe(_ =>
        {
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        // The record radio buttons form one group: only the handler whose value turns true sets
        // the mode, and the false from the deselected button is ignored, so the order of the two
        // notifications does not matter.
        IsAllChecked.Subscribe(x =>
        {
            if (!x) return;
            _printRecordMode = PrintRecordMode.All;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        IsCurrentRecordChecked.Subscribe(x =>
        {
            if (!x) return;
            _printRecordMode = PrintRecordMode.CurrentRecord;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        IsMarkedRecordsChecked.Subscribe(x =>
        {
            // Set before the early return, so unchecking marked records also disables the
            // include-hidden option; it is enabled only when hidden marked records exist.
            IsIncludeHiddenRecordsEnabled.Value = x && _hasHiddenMarkedRecords;
            if (!x) return;
            _printRecordMode = IsIncludeHiddenRecordsChecked.Value
                ? PrintRecordMode.MarkedRecordsIncludingHidden
                : PrintRecordMode.MarkedRecordsExcludingHidden;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        IsIncludeHiddenRecordsChecked.Subscribe(x =>
        {
            // The label count depends on this flag in any mode, but the record mode switches only
            // while marked records are selected.
            UpdateMarkedRecordsLabel();
            if (!IsMarkedRecordsChecked.Value) return;
            _printRecordMode = x ? PrintRecordMode.MarkedRecordsIncludingHidden : PrintRecordMode.MarkedRecordsExcludingHidden;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        IsRangeChecked.Subscribe(x =>
        {
            if (!x) return;
            _printRecordMode = PrintRecordMode.Range;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        StartRecordIndex.Subscribe(x =>
        {
            // Keeps start at or below end by pushing end up: start 5 with end 3 sets end to 5,
            // whose own handler also recomputes. A null on either side makes the lifted comparison
            // false, so nothing changes.
            if (x > EndRecordIndex.Value) EndRecordIndex.Value = x;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        EndRecordIndex.Subscribe(_ =>
        {
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        Count.Subscribe(_ =>
        {
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        // Cut-page radio group, handled like the record group: only the button turning true sets
        // _cutPageMode.
        IsAllCutPageChecked.Subscribe(x =>
        {
            if (!x) return;
            _cutPageMode = LbxPrintCutPageMode.All;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        IsRangeCutPageChecked.Subscribe(x =>
        {
            if (!x) return;
            _cutPageMode = LbxPrintCutPageMode.Range;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        StartCutPageIndex.Subscribe(x =>
        {
            // Same start-below-end rule as for records: start 4 with end 2 moves end to 4.
            if (x > EndCutPageIndex.Value) EndCutPageIndex.Value = x;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        EndCutPageIndex.Subscribe(_ =>
        {
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
        }).AddTo(_disposables);
        // Restarting numbering per record changes the preview content but not the label count, so
        // only the preview is refreshed.
        IsRestartEachRecordChecked.Subscribe(_ => UpdatePrintPreviewsAsync()).AddTo(_disposables);

        // Cut options change only the illustration of the cut result, not totals or previews.
        IsAutoCutChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsPauseToCutChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsCutAtEndChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsHalfCutChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsCutMarkChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsChainPrintChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsMirrorPrintChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
        IsSpecialTapeChecked.Subscribe(_ => UpdateCutImage()).AddTo(_disposables);
    }

    /// <summary>
    /// Reads the document, printer and model, fills the field and resolution lists, decides which
    /// sections are visible, chooses a default record mode, then applies printer and saved settings
    /// and builds the preview document. Appends to DatabaseFieldList and ResolutionList without
    /// clearing them. Totals, preview and cut image are produced once at the end, after
    /// _isInitializing is cleared.
    /// </summary>
    public void InitializeProperties(ILbxObjectHandler lbxObjectHandler, int numberingCount)
    {
        _isInitializing = true;
        var lbx = lbxObjectHandler.Lbx;
        _dataTable = lbxObjectHandler.DatabaseData.Value;
        _printerName = lbx.CurrentPrinterName;
        _printer = PrinterFactory.Get(_printerName);
        _modelInfo = ModelInfoContainer.Get(lbx.CurrentModelName);
        // DatabaseRecordNo below 1 is treated as record 1, so the current-record index is never
        // negative.
        _currentRecordNumber = Math.Max(1, lbx.DatabaseRecordNo);

        MaxCopies.Value = _modelInfo.MaxCopies;

        if (_dataTable is not null)
            DatabaseFieldList.AddRange(_dataTable.Columns.Cast<DataColumn>().Select(x => x.ColumnName));
        // Null when the table has no columns or is missing; the setter still triggers a total
        // update.
        SelectedFieldName.Value = DatabaseFieldList.FirstOrDefault();

        var resolutionList = lbx.GetCurrentPrinterResolutionList();
        ResolutionList.AddRange(resolutionList.Select(x => new PrintResolution(x.Width, x.Height)));

        IsPrintQualityPriorityVisible.Value = _modelInfo.IsAvailablePrintQualityPriority;

        var obj = lbx.GetPtObjects();

        // Database and numbering visibility are only determined when the layout has objects;
        // otherwise both stay hidden.
        if (obj.Length != 0)
        {
            IsDatabaseSettingsVisible.Value = obj.Any(x => x.IsDbMerge.Equals(true));
            if (IsDatabaseSettingsVisible.Value && _dataTable is not null)
            {
                _checkedRecordNumbers = lbxObjectHandler.CheckedDatabaseRecordNumbers.ToArray();
                _visibleRecordNumbers = lbxObjectHandler.VisibleDatabaseRecordNumbers?.ToArray() ?? Array.Empty<int>();
                // The range defaults to all visible records: 10 rows with 3 filtered out give
                // MaxRecordIndex 7 and end index 7.
                MaxRecordIndex = (uint)_visibleRecordNumbers.Length;
                EndRecordIndex.Value = MaxRecordIndex;
                var hasMarkedRecords = PrintRecordTargets.CountVisibleMarkedRecords(_checkedRecordNumbers, _visibleRecordNumbers) > 0;
                _hasHiddenMarkedRecords = PrintRecordTargets.HasHiddenMarkedRecords(_checkedRecordNumbers, _visibleRecordNumbers);
                IsMarkedRecordsEnabled.Value = hasMarkedRecords;
                IsIncludeHiddenRecordsVisible.Value = hasMarkedRecords && _hasHiddenMarkedRecords;
                AllRecordsLabel.Value = Resource.DlgPrintAllRecords + " " + _visibleRecordNumbers.Length;
                UpdateMarkedRecordsLabel();
                // Defaults to marked records when any visible marked record exists, else to the
                // current record; setting the radio fires its subscription and sets
                // _printRecordMode.
                if (hasMarkedRecords)
                    IsMarkedRecordsChecked.Value = true;
                else
                    IsCurrentRecordChecked.Value = true;
            }

            IsNumberingSettingsVisible.Value = obj.Any(x => x.IsNumbering);
            if (IsNumberingSettingsVisible.Value)
                Count.Value = (uint)numberingCount;
        }

        // Cut-page selection is offered only for more than one cutline: 3 rectangles give
        // MaxCutPageIndex 3 and end index 3.
        var cutlines = lbx.GetCutlineRects(false).Length;

        IsCutPageSettingsVisible.Value = cutlines > 1;
        if (IsCutPageSettingsVisible.Value)
        {
            MaxCutPageIndex = (uint)cutlines;
            EndCutPageIndex.Value = MaxCutPageIndex;
        }

        var printSettings = _printer.GetPrintSettings();

        try
        {
            // The printer's copy count is discarded so that UpdateProperties starts Copies at 1
            // and RestoreSettings decides the real value.
            printSettings.Copies = 1;
            var availableCutOption = GetAvailableCutOption(lbx.MediaId, _modelInfo);
            // Visibilities must be set before RestoreSettings, which restores a cut option only if
            // it is visible; UpdateProperties runs first so saved choices override the printer's
            // current ones.
            UpdateCutOptionVisibilities(availableCutOption);
            UpdateProperties(printSettings, availableCutOption);
            RestoreSettings();

            _lbxObjectHandlerForPreview = CreateLbxObjectHandlerForPreview(lbx);
            // A failed save or an empty resolution list leaves no preview document; initialization
            // ends without previews or a cut image refresh.
            if (_lbxObjectHandlerForPreview is null)
            {
                _isInitializing = false;
                return;
            }

            // Computed only now because GetCutPageCount returns 1 while no preview handler exists.
            _cutlines = GetCutPageCount();

            _isInitializing = false;
            UpdateTotalLabels();
            UpdatePrintPreviewsAsync();
            UpdateCutImage();
        }
        finally
        {
            // Disposed on every path, including the early return above.
            printSettings?.Dispose();
        }
    }

    /// <summary>
    /// Counts all marked records when hidden ones are included, else only the visible marked ones,
    /// and shows the number after the resource text.
    /// </summary>
    private void UpdateMarkedRecordsLabel()
    {
        var markedRecordCount = IsIncludeHiddenRecordsChecked.Value
            ? _checkedRecordNumbers.Length
            : PrintRecordTargets.CountVisibleMarkedRecords(_checkedRecordNumbers, _visibleRecordNumbers);
        MarkedRecordsLabel.Value = Resource.DlgPrintDbMarkedRecords + " " + markedRecordCount;
    }

    /// <summary>
    /// Builds the settings for an actual print. Copies is 1 when a database column drives the
    /// count, since per-record copies then come from GetCopiesPerRecord. Cut-page indices become
    /// zero-based: Range 2 to 3 gives 1 to 2, and All with 4 pages gives 0 to 3. Without cut-page
    /// settings those fields keep LbxPrintSettings' defaults.
    /// </summary>
    public LbxPrintSettings GetCurrentLbxPrintSettings()
    {
        var settings = new LbxPrintSettings
        {
            Copies = IsSetDatabaseColumnChecked.Value ? 1 : Copies.Value,
            NumberingCount = (int)Count.Value,
            CanResetNumberingAfterPrinting = IsResetOriginalValueChecked.Value,
            CanResetNumberingByRecord = IsRestartEachRecordChecked.Value,
            IsPrintQualityPriority = IsPrintQualityPriorityChecked.Value
        };

        settings.CutOption.CanAutoCut = IsAutoCutChecked.Value;
        settings.CutOption.CanPauseToCut = IsPauseToCutChecked.Value;
        settings.CutOption.CanCutAtEnd = IsCutAtEndChecked.Value;
        settings.CutOption.CanHalfCut = IsHalfCutChecked.Value;
        settings.CutOption.CanPrintCutMark = IsCutMarkChecked.Value;
        settings.CutOption.CanChainPrint = IsChainPrintChecked.Value;
        settings.CutOption.CanFlipHorizontal = IsMirrorPrintChecked.Value;
        settings.CutOption.CanNotCutForSpecialTape = IsSpecialTapeChecked.Value;

        if (IsCutPageSettingsVisible.Value)
        {
            settings.CutPageMode = _cutPageMode;
            settings.StartCutPageIndex = _cutPageMode == LbxPrintCutPageMode.Range ? (int)StartCutPageIndex.Value!.Value - 1 : 0;
            settings.EndCutPageIndex = (int)(_cutPageMode == LbxPrintCutPageMode.Range ? EndCutPageIndex.Value!.Value - 1 : MaxCutPageIndex - 1);
        }

        return settings;
    }

    /// <summary>
    /// Returns null when no database-merge object exists. Otherwise converts the chosen mode to
    /// zero-based record bounds and pairs them with per-record copies and the database formatting
    /// options.
    /// </summary>
    public DatabasePrintSettings? GetCurrentDatabasePrintSettings()
    {
        if (!IsDatabaseSettingsVisible.Value) return null;

        // Always the current record, zero-based, whatever the mode.
        var startRecordIndexValue = _currentRecordNumber - 1;

        int databaseStartRecordIndex;
        int databaseEndRecordIndex;
        switch (_printRecordMode)
        {
            case PrintRecordMode.CurrentRecord:
                databaseStartRecordIndex = _currentRecordNumber - 1;
                databaseEndRecordIndex = _currentRecordNumber - 1;
                break;

            // One-based range 3 to 6 becomes indices 2 to 5.
            case PrintRecordMode.Range:
                databaseStartRecordIndex = (int)StartRecordIndex.Value!.Value - 1;
                databaseEndRecordIndex = (int)EndRecordIndex.Value!.Value - 1;
                break;

            // Covers All and both marked modes: 0 to MaxRecordIndex minus 1, the visible record
            // count.
            default:
                databaseStartRecordIndex = 0;
                databaseEndRecordIndex = (int)MaxRecordIndex - 1;
                break;
        }

        const int databaseStartRecordNumber = 1;
        var copiesPerRecord = GetCopiesPerRecord();
        // When hidden records must be skipped the mode is forced to Select, so only records with a
        // nonzero entry in the copies array are printed.
        var databaseMode = ExcludeHiddenRecords ? DatabasePrintMode.Select : ToDatabasePrintMode(_printRecordMode);
        return new DatabasePrintSettings(databaseMode,
                                         startRecordIndexValue,
                                         databaseStartRecordIndex,
                                         databaseEndRecordIndex,
                                         databaseStartRecordNumber,
                                         _dataTable,
                                         copiesPerRecord,
                                         _optionModel.OptionData.Database.DataType,
                                         _optionModel.OptionData.Database.TimeType,
                                         _optionModel.OptionData.Database.IsNumberSeparator);
    }

    /// <summary>
    /// The current record maps to Range because its start and end indices are equal; both marked
    /// modes map to Select.
    /// </summary>
    private static DatabasePrintMode ToDatabasePrintMode(PrintRecordMode mode)
    {
        return mode switch
        {
            PrintRecordMode.All => DatabasePrintMode.All,
            PrintRecordMode.CurrentRecord => DatabasePrintMode.Range,
            PrintRecordMode.MarkedRecordsIncludingHidden => DatabasePrintMode.Select,
            PrintRecordMode.MarkedRecordsExcludingHidden => DatabasePrintMode.Select,
            PrintRecordMode.Range => DatabasePrintMode.Range,
            _ => DatabasePrintMode.All
        };
    }

    /// <summary>
    /// Returns one copy count per data-table row, where 0 means the row is not printed. Without a
    /// table it returns zeros sized to MaxRecordIndex. With hidden records excluded, only visible
    /// target rows keep their base count. Otherwise All mode without a column gives all ones, and
    /// every other case reads the column and lets PrintSettingUtil restrict the counts to the
    /// mode's records.
    /// </summary>
    private int[] GetCopiesPerRecord()
    {
        if (_dataTable is null) return new int[(int)MaxRecordIndex];
        if (ExcludeHiddenRecords)
        {
            var visibleCopies = new int[_dataTable.Rows.Count];
            var copiesPerRecord = GetBaseCopiesPerRecord();
            var targetRecordIndices = GetVisibleTargetRecordIndices();
            foreach (var recordIndex in targetRecordIndices)
            {
                // Indices outside the row count are skipped, so a stale visible-record list cannot
                // index past the array.
                if (recordIndex >= 0 && recordIndex < visibleCopies.Length)
                    visibleCopies[recordIndex] = copiesPerRecord[recordIndex];
            }
            return visibleCopies;
        }

        var allRecordCopies = new int[_dataTable.Rows.Count];
        var isSetDatabaseColumnChecked = IsSetDatabaseColumnChecked.Value;
        // Fast path: every row printed once, e.g. 5 rows give 1,1,1,1,1.
        if (!isSetDatabaseColumnChecked && _printRecordMode == PrintRecordMode.All) return Enumerable.Repeat(1, allRecordCopies.Length).ToArray();

        allRecordCopies = PrintSettingUtil.GetCopiesPerRecord(allRecordCopies, _dataTable, SelectedFieldName.Value, MaxCopies.Value);
        var databasePrintMode = ToDatabasePrintMode(_printRecordMode);
        // Unlike GetCurrentDatabasePrintSettings, these bounds stay one-based: the current record
        // or the range values as typed.
        var start = unchecked((int)(_printRecordMode == PrintRecordMode.CurrentRecord
            ? (uint)_currentRecordNumber
            : StartRecordIndex.Value!.Value));
        var end = unchecked((int)(_printRecordMode == PrintRecordMode.CurrentRecord
            ? (uint)_currentRecordNumber
            : EndRecordIndex.Value!.Value));
        // With a column selected the column values are kept for the targeted records; otherwise
        // the helper applies uniform counts to them.
        if (isSetDatabaseColumnChecked)
            allRecordCopies = PrintSettingUtil.SetColumnValues(allRecordCopies,
                                                              databasePrintMode,
                                                        _checkedRecordNumbers,
                                                              start,
                                                              end);
        else
            allRecordCopies = PrintSettingUtil.UnSetColumnValues(allRecordCopies,
                                                                databasePrintMode,
                                                          _checkedRecordNumbers,
                                                                start,
                                                                end);
        return allRecordCopies;
    }

    /// <summary>
    /// Persists global choices through the application info service, remembers copies and the
    /// column selection for the session, and stores printer-specific options under the printer
    /// name.
    /// </summary>
    public void SaveSettings()
    {
        // When a column drives the count, Copies is not what the user typed, so the session value
        // is kept and Copies is used only if none exists.
        var copies = IsSetDatabaseColumnChecked.Value
            ? _printSessionStore.Copies ?? Copies.Value
            : Copies.Value;
        var latestPrintSettings = new LatestPrintSettings
        {
            Copies = copies,
            IsResetOriginalValueChecked = IsResetOriginalValueChecked.Value,
            IsRestartEachRecordChecked = IsRestartEachRecordChecked.Value
        };
        _applicationInfoService.UpdateLatestPrintSettings(latestPrintSettings);
        _printSessionStore.Copies = copies;
        _printSessionStore.SetDatabaseColumnState(IsSetDatabaseColumnChecked.Value, SelectedFieldName.Value);

        // Printer-specific settings are skipped when no printer name is known.
        if (!string.IsNullOrEmpty(_printerName))
        {
            var printerPrintSettings = new PrinterPrintSettings
            {
                IsPrintQualityPriorityChecked = IsPrintQualityPriorityChecked.Value,
                ResolutionWidth = SelectedResolution.Value?.Width ?? 0,
                ResolutionHeight = SelectedResolution.Value?.Height ?? 0,
                IsAutoCutChecked = IsAutoCutChecked.Value,
                IsPauseToCutChecked = IsPauseToCutChecked.Value,
                IsCutAtEndChecked = IsCutAtEndChecked.Value,
                IsHalfCutChecked = IsHalfCutChecked.Value,
                IsCutMarkChecked = IsCutMarkChecked.Value,
                IsChainPrintChecked = IsChainPrintChecked.Value,
                IsMirrorPrintChecked = IsMirrorPrintChecked.Value,
                IsSpecialTapeChecked = IsSpecialTapeChecked.Value,
            };
            _applicationInfoService.UpdatePrinterPrintSettings(_printerName, printerPrintSettings);
        }
    }

    /// <summary>
    /// Applies saved values after UpdateProperties has applied the printer's own, so saved choices
    /// win where allowed.
    /// </summary>
    private void RestoreSettings()
    {
        var latestPrintSettings = _applicationInfoService.GetLatestPrintSettings();
        var startupCopiesBehavior = (_applicationInfoService.GetPreference()?.General?.StartupCopiesBehavior).GetValueOrDefault();
        // Copies come from StartupCopiesPolicy, given the session value, the last saved value, the
        // startup preference and a ceiling of MaxCopies but at least 1, and the result is written
        // back to the session.
        var copies = StartupCopiesPolicy.Resolve(_printSessionStore.Copies,
                                                 latestPrintSettings?.Copies,
                                                 startupCopiesBehavior,
                                                 (uint)Math.Max(1, MaxCopies.Value));
        Copies.Value = copies;
        _printSessionStore.Copies = copies;

        if (latestPrintSettings is not null)
        {
            IsResetOriginalValueChecked.Value = latestPrintSettings.IsResetOriginalValueChecked;
            IsRestartEachRecordChecked.Value = latestPrintSettings.IsRestartEachRecordChecked;
        }

        var printerSettings = string.IsNullOrEmpty(_printerName) ? null : _applicationInfoService.GetPrinterPrintSettings(_printerName);
        if (printerSettings is not null)
        {
            if (printerSettings.ResolutionHeight > 0)
            {
                // A saved resolution is used only if the current list has the exact width and
                // height pair; otherwise UpdateProperties' choice stays.
                var resolution = ResolutionList.FirstOrDefault(x => x.Width == printerSettings.ResolutionWidth && x.Height == printerSettings.ResolutionHeight);
                if (resolution is not null)
                    SelectedResolution.Value = resolution;
            }
            if (IsPrintQualityPriorityVisible.Value)
                IsPrintQualityPriorityChecked.Value = printerSettings.IsPrintQualityPriorityChecked;
            // Each option is restored only if the current media shows it; hidden options keep
            // UpdateProperties' value, which is false when unavailable.
            if (IsAutoCutVisible.Value)
                IsAutoCutChecked.Value = printerSettings.IsAutoCutChecked;
            if (IsPauseToCutVisible.Value)
                IsPauseToCutChecked.Value = printerSettings.IsPauseToCutChecked;
            if (IsCutAtEndVisible.Value)
                IsCutAtEndChecked.Value = printerSettings.IsCutAtEndChecked;
            if (IsHalfCutVisible.Value)
                IsHalfCutChecked.Value = printerSettings.IsHalfCutChecked;
            if (IsCutMarkVisible.Value)
                IsCutMarkChecked.Value = printerSettings.IsCutMarkChecked;
            if (IsChainPrintVisible.Value)
                IsChainPrintChecked.Value = printerSettings.IsChainPrintChecked;
            if (IsMirrorPrintVisible.Value)
                IsMirrorPrintChecked.Value = printerSettings.IsMirrorPrintChecked;
            if (IsSpecialTapeVisible.Value)
                IsSpecialTapeChecked.Value = printerSettings.IsSpecialTapeChecked;
        }

        // The column selection is restored only if the database section is shown and the saved
        // field still exists in this table.
        if (IsDatabaseSettingsVisible.Value && _printSessionStore.IsSetDatabaseColumnChecked)
        {
            var selectedField = _printSessionStore.SelectedFieldName;
            if (!string.IsNullOrEmpty(selectedField) && DatabaseFieldList.Contains(selectedField))
            {
                // The flag is set before the field name, so the field's handler computes totals
                // with column mode already on.
                IsSetDatabaseColumnChecked.Value = true;
                SelectedFieldName.Value = selectedField;
            }
        }
    }

    /// <summary>
    /// Opens the printer's own settings dialog with the current values and publishes the result.
    /// Does nothing while a preview generation is still running.
    /// </summary>
    public void ShowDetailedSettings()
    {
        if (_generatePreviewTask is { IsCompleted: false }) return;

        var printSettings = GetCurrentPrintSettings();
        var currentFreeLength = printSettings.FreeLength;

        try
        {
            // A false result means the dialog was cancelled; the finally block still disposes the
            // settings.
            if (!_printer.SetPrintSettingsWithUI(ref printSettings)) return;

            var modelInfo = ModelInfoContainer.Get(_lbxObjectHandlerForPreview.Lbx.CurrentModelName);
            var selectedPaper = modelInfo.PaperList.FirstOrDefault(x => x.Id == printSettings.PaperId);
            // A paper ID unknown to the model falls back to the model's first paper, and the
            // free-length change is then reported as false.
            var shouldReset = selectedPaper is not null;
            printSettings.PaperId = shouldReset ? printSettings.PaperId : (short)modelInfo.PaperList[0].Id;
            // Reports a length change only for a known paper that is not of type Tube and whose
            // free length differs from the value before the dialog.
            var freeLengthChanged = shouldReset && selectedPaper.Type != PaperType.Tube && printSettings.FreeLength != currentFreeLength;
            printSettings.ModelName = _lbxObjectHandlerForPreview.Lbx.CurrentModelName;
            // The published tuple carries the settings, their TwoColorMode as the multicolor media
            // ID and the length flag, matching UpdatePropertiesFromPrintSettings' parameters.
            _eventAggregator.GetEvent<PubSubEvent<(PrintSettings PrintSettings, byte MulticolorMediaId, bool FreeLengthChanged)>>().Publish((printSettings, printSettings.TwoColorMode, freeLengthChanged));
        }
        finally
        {
            // Disposes whichever object the ref parameter left in printSettings after the dialog
            // call.
            printSettings.Dispose();
        }
    }

    /// <summary>
    /// Rebuilds the preview page from settings chosen in the printer dialog: margins are turned
    /// into a rectangle, a temporary layout sheet is made for the chosen paper, and the page change
    /// is deferred into the preview update.
    /// </summary>
    private void UpdatePrintPreview(PrintSettings printSettings , byte multicolorMediaId, bool lengthChanged)
    {
        _lbxObjectHandlerForPreview.Lbx.MulticolorMediaId = multicolorMediaId;
        var layoutSheet = _lbxObjectHandlerForPreview.Lbx.GetLayoutSheet();
        var isPortrait = layoutSheet.IsPortrait;
        // In landscape the margins are taken rotated: left from bottom, top from left, right from
        // top and bottom from right.
        var printableAreaLeft = isPortrait ? layoutSheet.LeftMargin : layoutSheet.BottomMargin;
        var printableAreaTop = isPortrait ? layoutSheet.TopMargin : layoutSheet.LeftMargin;
        var printableAreaRight = isPortrait ? layoutSheet.RightMargin : layoutSheet.TopMargin;
        var printableAreaBottom = isPortrait ? layoutSheet.BottomMargin : layoutSheet.RightMargin;
        var marginRectangle = new Rectangle {
            X = printableAreaLeft,
            Y = printableAreaTop,
            Width = printableAreaRight - printableAreaLeft,
            Height = printableAreaBottom - printableAreaTop
        };

        // Feed arrives in tenths of a millimetre, so 35 becomes 3.5 mm before conversion to layout
        // units; it replaces the rectangle's top.
        var feed = (int)Math.Round(UnitConverter.ToLbxUnitFromMm(printSettings.Feed / 10.0));
        marginRectangle.Y = feed;
        // Only solution-mode printers keep the margin height; for all others it is zeroed.
        if (!PrinterUtil.IsSolutionModePrinter(_lbxObjectHandlerForPreview.Lbx.CurrentModelName)) marginRectangle.Height = 0;

        // Free length is also in tenths of a millimetre. Auto length is kept only if the dialog
        // did not change the length and the document already used auto length.
        var tempSheet = _lbxObjectHandlerForPreview.Lbx.CreateTempLayoutSheet(_lbxObjectHandlerForPreview.Lbx.GetLayoutSheet(), 
                                                                              printSettings.PaperId,
                                                                              (int)Math.Round(UnitConverter.ToLbxUnitFromMm(printSettings.FreeLength / 10.0)),
                                                                              marginRectangle,
                                                                              printSettings.IsPortrait,
                                                                              printSettings.IsBottomToTop,
                                                                              !lengthChanged && _lbxObjectHandlerForPreview.Lbx.IsAutoLength);
        // The page change runs inside the update, after any running generation is cancelled and
        // awaited, so the generator never sees the page switch mid-run; _cutlines is then
        // recounted for the new page.
        UpdatePrintPreviewsAsync(() =>
        {
            _lbxObjectHandlerForPreview.Lbx.ChangePage(tempSheet);
            _cutlines = GetCutPageCount();
        });
    }

    /// <summary>
    /// Releases everything in _disposables; UpdateCanPrintAsync checks IsDisposed after its delay
    /// so a pending call does not write to disposed properties.
    /// </summary>
    public void Dispose()
    {
        _disposables.Dispose();
    }

    /// <summary>
    /// Builds printer settings from the preview document and current choices, for the printer
    /// dialog. Lengths use tenths of a millimetre: 62.34 mm becomes 623. SelectedResolution must be
    /// non-null here.
    /// </summary>
    private PrintSettings GetCurrentPrintSettings()
    {
        var lbx = _lbxObjectHandlerForPreview.Lbx;
        var maxPaperSize = Rectangle.Empty;
        lbx.GetSheetRect(ref maxPaperSize, true);

        var paper = _modelInfo.PaperList.FirstOrDefault(p => p.Id == lbx.MediaId);

        return new PrintSettings
        {
            Copies = Copies.Value,
            XResolution = (uint)SelectedResolution.Value!.Width,
            YResolution = (uint)SelectedResolution.Value!.Height,
            IsPrintQualityPriority = IsPrintQualityPriorityChecked.Value,
            IsPortrait = lbx.IsPortrait,
            PaperId = (short)lbx.MediaId,
            FreeLength = (uint)Math.Round(UnitConverter.ToMmFromLbxUnit(_lbxObjectHandlerForPreview.Lbx.IsAutoLength ? (int)paper.MaxLength : lbx.IsPortrait ? maxPaperSize.Height : maxPaperSize.Width) * 10.0),
            Feed = (uint)Math.Round(UnitConverter.ToMmFromLbxUnit(lbx.IsPortrait ? lbx.GetLayoutSheet().TopMargin : lbx.GetLayoutSheet().LeftMargin) * 10.0),
            IsBottomToTop = lbx.GetLayoutSheet().IsBottomToTop,
            IsCollatePrint = _isCollatePrint,
            IsReversePrint = _isReversePrint,
            TwoColorMode = lbx.MulticolorMediaId,
            CutOption = {
                CanAutoCut = IsAutoCutChecked.Value,
                CanPauseToCut = IsPauseToCutChecked.Value,
                CanCutAtEnd = IsCutAtEndChecked.Value,
                CanHalfCut = IsHalfCutChecked.Value,
                CanPrintCutMark = IsCutMarkChecked.Value,
                CanChainPrint = IsChainPrintChecked.Value,
                CanFlipHorizontal = IsMirrorPrintChecked.Value,
                CanNotCutForSpecialTape = IsSpecialTapeChecked.Value
            }
        };
    }

    private NumberingPrintSettings GetCurrentNumberingPrintSettings()
    {
        return new NumberingPrintSettings((int)Count.Value, IsRestartEachRecordChecked.Value);
    }

    /// <summary>
    /// Returns null when the layout has at most one cutline. The range values are passed zero-based
    /// even in All mode; the mode tells the receiver which applies.
    /// </summary>
    public CutPagePrintSettings? GetCurrentCutPagePrintSettings()
    {
        if (!IsCutPageSettingsVisible.Value) return null;

        var startCutPageIndex = StartCutPageIndex.Value!.Value - 1;
        var endCutPageIndex = (int)EndCutPageIndex.Value!.Value - 1;

        return new CutPagePrintSettings((int)startCutPageIndex, endCutPageIndex, _cutPageMode);
    }

    /// <summary>
    /// FL media, as reported by MediaUtil.IsFL, allow auto cut only; any other media gets the
    /// model's full cut option set.
    /// </summary>
    private static CutOption GetAvailableCutOption(int mediaId, IModelInfo modelInfo)
    {
        if (MediaUtil.IsFL(modelInfo.Name, mediaId))
        {
            return new CutOption
            {
                CanAutoCut = true,
                CanPauseToCut = false,
                CanCutAtEnd = false,
                CanHalfCut = false,
                CanPrintCutMark = false,
                CanChainPrint = false,
                CanFlipHorizontal = false,
                CanNotCutForSpecialTape = false
            };
        }
        return modelInfo.AvailableCutOption;
    }

    /// <summary>
    /// Each option's checkbox is shown exactly when the media and model allow it.
    /// </summary>
    private void UpdateCutOptionVisibilities(CutOption availableCutOption)
    {
        IsAutoCutVisible.Value = availableCutOption.CanAutoCut;
        IsPauseToCutVisible.Value = availableCutOption.CanPauseToCut;
        IsCutAtEndVisible.Value = availableCutOption.CanCutAtEnd;
        IsHalfCutVisible.Value = availableCutOption.CanHalfCut;
        IsCutMarkVisible.Value = availableCutOption.CanPrintCutMark;
        IsChainPrintVisible.Value = availableCutOption.CanChainPrint;
        IsMirrorPrintVisible.Value = availableCutOption.CanFlipHorizontal;
        IsSpecialTapeVisible.Value = availableCutOption.CanNotCutForSpecialTape;
    }

    /// <summary>
    /// Copies printer settings into the properties. Each cut option is checked only if available
    /// and set by the printer, so unavailable options are always off. The resolution is matched on
    /// height only. A new CutImageProvider is created for this availability set.
    /// </summary>
    private void UpdateProperties(PrintSettings printSettings, CutOption availableCutOption)
    {
        Copies.Value = printSettings.Copies;
        SelectedResolution.Value = ResolutionList.FirstOrDefault(x => x.Height == printSettings.YResolution);
        IsPrintQualityPriorityChecked.Value = printSettings.IsPrintQualityPriority;
        _isCollatePrint = printSettings.IsCollatePrint;
        _isReversePrint = printSettings.IsReversePrint;
        CollateReverseSetting = GetCollateReverseSetting(_isCollatePrint, _isReversePrint).ToUIString();

        IsAutoCutChecked.Value = availableCutOption.CanAutoCut && printSettings.CutOption.CanAutoCut;
        IsPauseToCutChecked.Value = availableCutOption.CanPauseToCut && printSettings.CutOption.CanPauseToCut;
        IsCutAtEndChecked.Value = availableCutOption.CanCutAtEnd && printSettings.CutOption.CanCutAtEnd;
        IsHalfCutChecked.Value = availableCutOption.CanHalfCut && printSettings.CutOption.CanHalfCut;
        IsCutMarkChecked.Value = availableCutOption.CanPrintCutMark && printSettings.CutOption.CanPrintCutMark;
        IsChainPrintChecked.Value = availableCutOption.CanChainPrint && printSettings.CutOption.CanChainPrint;
        IsMirrorPrintChecked.Value = availableCutOption.CanFlipHorizontal && printSettings.CutOption.CanFlipHorizontal;
        IsSpecialTapeChecked.Value = availableCutOption.CanNotCutForSpecialTape && printSettings.CutOption.CanNotCutForSpecialTape;

        _cutImageProvider = new CutImageProvider(availableCutOption);
        // Suppressed during InitializeProperties, which refreshes the image itself at the end.
        UpdateCutImage();
    }

    /// <summary>
    /// Maps the checked cut options to an image resource name; the name is null while no provider
    /// exists.
    /// </summary>
    private void UpdateCutImage()
    {
        if (_isInitializing) return;
        var cutOption = new CutOption
        {
            CanAutoCut = IsAutoCutChecked.Value,
            CanPauseToCut = IsPauseToCutChecked.Value,
            CanCutAtEnd = IsCutAtEndChecked.Value,
            CanHalfCut = IsHalfCutChecked.Value,
            CanPrintCutMark = IsCutMarkChecked.Value,
            CanChainPrint = IsChainPrintChecked.Value,
            CanFlipHorizontal = IsMirrorPrintChecked.Value,
            CanNotCutForSpecialTape = IsSpecialTapeChecked.Value
        };
        CutImageResourceName.Value = _cutImageProvider?.GetCutImageResourceName(cutOption);
    }

    /// <summary>
    /// Estimates the label count as copies × records × numbering count × cut pages: 2 copies,
    /// records 3 to 7, count 3 and 2 pages give 60. With a column driving copies, copies is 1 and
    /// records is the sum of per-record counts, e.g. 2, 0 and 3 give 5.
    /// </summary>
    private void UpdateTotalLabels()
    {
        var copies = Copies.Value;
        var records = IsDatabaseSettingsVisible.Value ? GetNumberOfRecords() : 1;
        var numberingCount = IsNumberingSettingsVisible.Value ? Count.Value : 1;
        var pages = (uint)_cutlines;

        if (IsSetDatabaseColumnChecked.Value)
        {
            copies = 1;
            records = (uint)GetCopiesPerRecord().Sum();
        }

        TotalLabels.Value = copies * records * numberingCount * pages;
        UpdateCanPrintAsync();
    }

    /// <summary>
    /// The generator's own total replaces the estimate once a run finishes; it is posted to the
    /// captured context because the event may be raised off the UI thread.
    /// </summary>
    private void OnPrintPreviewGenerationCompleted(int totalCopies)
    {
        if (_synchronizationContext is not null)
        {
            _synchronizationContext.Post(_ =>
            {
                TotalLabels.Value = (uint)totalCopies;
                UpdateCanPrintAsync();
            }, null);
        }
        else
        {
            TotalLabels.Value = (uint)totalCopies;
            UpdateCanPrintAsync();
        }
    }

    /// <summary>
    /// Sets CanPrint after 300 ms when the total is between 1 and MaxCopies, e.g. 240 against a
    /// limit of 200 gives false. Each call reads the values current after its own delay, and
    /// exceptions are swallowed.
    /// </summary>
    private async void UpdateCanPrintAsync()
    {
        try
        {
            await Task.Delay(300);
            if (_disposables.IsDisposed) return;
            CanPrint.Value = TotalLabels.Value > 0 && TotalLabels.Value <= MaxCopies.Value;
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Counts records the print will include: visible targets when hidden ones are excluded, else
    /// by mode, where range 3 to 7 gives 5 records.
    /// </summary>
    private uint GetNumberOfRecords()
    {
        if (ExcludeHiddenRecords)
            return (uint)GetVisibleTargetRecordIndices().Length;

        return _printRecordMode switch
        {
            PrintRecordMode.All => MaxRecordIndex,
            PrintRecordMode.CurrentRecord => 1,
            PrintRecordMode.MarkedRecordsIncludingHidden => (uint)_checkedRecordNumbers.Length,
            PrintRecordMode.MarkedRecordsExcludingHidden => (uint)PrintRecordTargets.CountVisibleMarkedRecords(_checkedRecordNumbers, _visibleRecordNumbers),
            PrintRecordMode.Range => (EndRecordIndex.Value - StartRecordIndex.Value + 1).Value,
            _ => 1
        };
    }

    /// <summary>
    /// True when the database section is shown, a table exists, some rows are not visible and the
    /// mode is anything other than the current record or marked records including hidden ones.
    /// </summary>
    private bool ExcludeHiddenRecords =>
        IsDatabaseSettingsVisible.Value && _dataTable is not null && _visibleRecordNumbers.Length < _dataTable.Rows.Count
        && _printRecordMode is not (PrintRecordMode.CurrentRecord or PrintRecordMode.MarkedRecordsIncludingHidden);

    /// <summary>
    /// Null range ends are passed as 1.
    /// </summary>
    private int[] GetVisibleTargetRecordIndices()
    {
        return PrintRecordTargets.GetVisibleTargetRecordIndices(
            _printRecordMode,
            _visibleRecordNumbers,
            _checkedRecordNumbers,
            (int)(StartRecordIndex.Value ?? 1),
            (int)(EndRecordIndex.Value ?? 1));
    }

    /// <summary>
    /// Per-row base counts: the selected column's values when a column drives copies, otherwise 1
    /// for every row. Needs a non-null table.
    /// </summary>
    private int[] GetBaseCopiesPerRecord()
    {
        var copiesPerRecord = new int[_dataTable!.Rows.Count];
        if (IsSetDatabaseColumnChecked.Value)
            copiesPerRecord = PrintSettingUtil.GetCopiesPerRecord(copiesPerRecord, _dataTable, SelectedFieldName.Value, MaxCopies.Value);
        else
            copiesPerRecord.AsSpan().Fill(1);
        return copiesPerRecord;
    }

    /// <summary>
    /// Counts the cut pages to print, 1 while no preview handler exists: Range 2 to 4 gives 3, and
    /// All gives MaxCutPageIndex.
    /// </summary>
    private int GetCutPageCount()
    {
        if (_lbxObjectHandlerForPreview is null) return 1;
        var startCutPageIndex = _cutPageMode == LbxPrintCutPageMode.Range ? StartCutPageIndex.Value!.Value - 1 : 0;
        var endCutPageIndex = _cutPageMode == LbxPrintCutPageMode.Range ? EndCutPageIndex.Value!.Value - 1 : MaxCutPageIndex - 1;
        return (int)endCutPageIndex - (int)startCutPageIndex + 1;
    }

    /// <summary>
    /// Generator callback; takes the same lock registered for PrintPreviewRows.
    /// </summary>
    private void AddPrintPreviews(PrintPreviewRow data)
    {
        lock (_lockPrintPreviews)
            PrintPreviewRows.Add(data);
    }

    /// <summary>
    /// Regenerates previews from the current settings, skipped without a preview handler, during
    /// initialization or while another call is waiting. A running generation is cancelled and
    /// awaited first; settings are read after that wait, so the new run reflects changes made
    /// meanwhile.
    /// </summary>
    private async void UpdatePrintPreviewsAsync(Action? updatePrintSettingsAction = null)
    {
        if (_lbxObjectHandlerForPreview is null || !_canUpdatePrintPreviews || _isInitializing) return;

        if (_generatePreviewTask is { IsCompleted: false })
        {
            _canUpdatePrintPreviews = false;

            _cts?.Cancel();
            await _generatePreviewTask;

            _canUpdatePrintPreviews = true;
        }


        // Runs only after the previous generation has stopped, so changing the preview page cannot
        // disturb it.
        updatePrintSettingsAction?.Invoke();

        lock (_lockPrintPreviews)
            PrintPreviewRows.Clear();

        var numberingSettings = IsNumberingSettingsVisible.Value ? GetCurrentNumberingPrintSettings() : null;
        var databaseSettings = IsDatabaseSettingsVisible.Value ? GetCurrentDatabasePrintSettings() : null;
        var copies = IsSetDatabaseColumnChecked.Value ? 1u : Copies.Value;
        var cutPageSettings = IsCutPageSettingsVisible.Value ? GetCurrentCutPagePrintSettings() : null;

        _cts = new CancellationTokenSource();
        // The preview document gets the same data table and display options as the editor before
        // generation starts.
        _lbxObjectHandlerForPreview.DatabaseData.Value = _dataTable;
        _lbxObjectHandlerForPreview.SetOption(
            _optionModel.OptionData.Database.DataType,
            _optionModel.OptionData.Database.TimeType,
            _optionModel.OptionData.Database.IsNumberSeparator,
            _optionModel.OptionData.General.IsShowObjBorder,
            _optionModel.OptionData.General.IsShowAttributeIcon,
            _optionModel.OptionData.General.IsAlignToGuides,
            _optionModel.OptionData.General.IsAutoResize,
            _optionModel.OptionData.General.Alignment == AlignmentMode.Guide);

        _generatePreviewTask = _printPreviewGenerator.GeneratePrintPreviewsAsync(_lbxObjectHandlerForPreview,
                                                                                 _cts.Token,
                                                                                 IsSetDatabaseColumnChecked.Value,
                                                                                 numberingSettings,
                                                                                 databaseSettings,
                                                                                 cutPageSettings,
                                                                                 copies);
        // Database settings are disposed when the generation ends, whether it completed, failed or
        // was cancelled.
        _generatePreviewTask.ContinueWith(_ =>
        {
            databaseSettings?.Dispose();
        }, TaskScheduler.Default);
    }

    /// <summary>
    /// Saves the document to a timestamped file in the shared print-preview temp directory, loads
    /// that copy and gives it a resolution with equal width and height, or the first one if none is
    /// square. Returns null when the save fails or no resolution exists.
    /// </summary>
    private ILbxObjectHandler CreateLbxObjectHandlerForPreview(ILbx lbx)
    {
        var tempDir = _directoryPathService.GetSharedTempDirPath(SharedDirType.PrintPreview);
        var tempFileName = $"pp-{DateTime.Now:yyyyMMddhhmmssfff}.lbx";
        var tempFilePath = Path.Combine(tempDir, tempFileName);
        if (!lbx.Save(tempFilePath)) return null;

        var tempLbx = LbxFactory.CreateFromPath(tempFilePath);
        var resolutionList = lbx.GetCurrentPrinterResolutionList();
        if (resolutionList.Count() == 0) return null;
        var highResolution = resolutionList.FirstOrDefault(x => x.Width == x.Height);
        if (highResolution == default) highResolution = resolutionList.First();
        tempLbx.GetLayoutSheet().PrinterResolution = highResolution;

        var ptCanvas = PtCanvasFactory.Create("", "", "");
        var undoManager = new UndoManager(tempLbx);
        var clipboardService = new ClipboardService();
        var heavyProcessService = new HeavyProcessService();
        return LbxObjectHandlerFactory.Create(tempLbx, ptCanvas, undoManager, clipboardService, heavyProcessService);
    }

    /// <summary>
    /// Maps the two printer flags to one of four display values, e.g. collate with reverse gives
    /// CollateAndReverse.
    /// </summary>
    private static CollateReverseSetting GetCollateReverseSetting(bool IsCollatePrint, bool IsReversePrint)
    {
        return IsCollatePrint
            ? IsReversePrint
                ? PrinoRa.Wpf.Model.CollateReverseSetting.CollateAndReverse
                : PrinoRa.Wpf.Model.CollateReverseSetting.Collate
            : IsReversePrint
                ? PrinoRa.Wpf.Model.CollateReverseSetting.Reverse
                : PrinoRa.Wpf.Model.CollateReverseSetting.None;  
    }

    /// <summary>
    /// Applies a printer-dialog result: availability is recomputed from the settings' model name
    /// and paper ID, then visibilities, checked states and cut image are updated and the preview
    /// page is rebuilt. RestoreSettings is not called, so the dialog's choices stand. It needs the
    /// preview handler created by InitializeProperties.
    /// </summary>
    public void UpdatePropertiesFromPrintSettings(PrintSettings printSettings, byte multicolorMediaId, bool lengthChanged)
    {
        var modelInfo = ModelInfoContainer.Get(printSettings.ModelName);
        var availableCutOption = GetAvailableCutOption(printSettings.PaperId, modelInfo);
        UpdateCutOptionVisibilities(availableCutOption);
        UpdateProperties(printSettings, availableCutOption);
        UpdatePrintPreview(printSettings, multicolorMediaId, lengthChanged);
    }
}
