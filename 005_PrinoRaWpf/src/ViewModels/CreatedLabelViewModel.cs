/*
 * Keeps the list of recently saved and printed labels: it builds display entries from the stored
 * access and print history, opens the selected one, and renders thumbnails on demand. List
 * rebuilds run on a task queue. They publish into a collection that WPF bindings share under one
 * lock, and that lock also guards every thumbnail bookkeeping set. Views call RequestThumbnail and
 * ReleaseThumbnail as rows appear and disappear. Loads pass a one-slot gate, render off the UI
 * thread, and are applied on the UI thread only if the visible thumbnails stay within a byte
 * budget; loads that don't fit wait and are retried one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using static LibLbx.Imaging;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels;

/// <summary>
/// Prism reuses this instance on navigation because IsNavigationTarget returns true, and Destroy
/// releases the thumbnails and every subscription.
/// </summary>
public class CreatedLabelViewModel : BindableBase, INavigationAware, IDestructible
{
    #region Constant

    /// <summary>
    /// The same flag value goes to both the displayed render and the probe render, so the two draw
    /// the same content.
    /// </summary>
    private static readonly uint _thumbnailDrawFlag = 0xFFD7FFF4u;

    /// <summary>
    /// The displayed thumbnail is drawn on white, and the lazily run probe render is drawn on
    /// black.
    /// </summary>
    private static readonly Color ThumbnailBackgroundColor = Color.White;
    private static readonly Color ThumbnailProbeBackgroundColor = Color.Black;

    /// <summary>
    /// Records an item whose rendered thumbnail did not fit the budget, with the bytes it needs, so
    /// a later retry can choose an item that now fits.
    /// </summary>
    private readonly record struct PendingThumbnail(CreatedLbxFileDisplayModel Item, long Bytes);

    /// <summary>
    /// Carries a render result from the worker thread to the UI thread; the default value has a
    /// null Image and means nothing was rendered.
    /// </summary>
    private readonly record struct ThumbnailSource(string MediaName, System.Windows.Media.Imaging.BitmapImage Image, double Scale);

    #endregion

    private readonly IWindowService _windowService;

    private readonly CompositeDisposable _disposables = new();
    private readonly IEventAggregator _eventAggregator;
    private readonly ILbxFactoryService _lbxFactoryService;
    private readonly IDirectoryPathService _directoryPathService;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly ILbxsHelperService _lbxsHelperService;
    private readonly IWin32Service _win32Service;
    private readonly ISystemParameterService _systemParameterService;
    /// <summary>
    /// Guards CreatedLbxFileList and every thumbnail set, flag and counter below; it is also the
    /// lock WPF uses for collection synchronization.
    /// </summary>
    private readonly object _lockCreatedLabelList = new();
    private readonly SingleTaskQueue _taskQueue = new();
    /// <summary>
    /// Lets only one thumbnail load render and apply at a time.
    /// </summary>
    private readonly SemaphoreSlim _thumbnailGate = new(1, 1);
    /// <summary>
    /// Loaded thumbnails in least-recently-used order: the oldest is at the front, and TouchLocked
    /// moves an item to the back.
    /// </summary>
    private readonly LinkedList<CreatedLbxFileDisplayModel> _loadedThumbnails = new();
    /// <summary>
    /// Rows currently shown; their thumbnails are never evicted, and only their bytes count when
    /// deciding whether a new thumbnail fits.
    /// </summary>
    private readonly HashSet<CreatedLbxFileDisplayModel> _visibleItems = new();
    /// <summary>
    /// Volatile because RequestThumbnail reads it without taking the lock.
    /// </summary>
    private volatile bool _isListVisible = true;

    /// <summary>
    /// Items with a load running, so that a second request cannot start a parallel load of the same
    /// item.
    /// </summary>
    private readonly HashSet<CreatedLbxFileDisplayModel> _inFlightThumbnails = new();

    /// <summary>
    /// Items requested again while their load was running; that load's finally block restarts one
    /// load for them if they are still current.
    /// </summary>
    private readonly HashSet<CreatedLbxFileDisplayModel> _requestedWhileInFlight = new();
    /// <summary>
    /// Kept in arrival order, with at most one entry per item.
    /// </summary>
    private readonly List<PendingThumbnail> _pendingBudgetItems = new();
    private bool _pendingRetryInFlight;
    /// <summary>
    /// Incremented on every full cache release, so a load that snapshotted an older value discards
    /// its result.
    /// </summary>
    private int _listGeneration;

    /// <summary>
    /// 24 * 1024 * 1024 * 8 = 201,326,592 bytes (192 MiB). Trimming compares it with all loaded
    /// thumbnails, and applying compares it with the visible ones only.
    /// </summary>
    private const long ThumbnailMemoryBudgetBytes = 24 * 1024 * 1024 * 8L;
    private const int ExpectedRealizedRows = 24;
    /// <summary>
    /// Passed as the cap to the decode-scale computation in RenderThumbnail.
    /// </summary>
    private const long MaxThumbnailBytes = 8L * 1024 * 1024;
    /// <summary>
    /// Sum of the bytes evicted since the last forced collection, updated with Interlocked because
    /// loads finish on pool threads.
    /// </summary>
    private long _evictedBytesSinceCollect;
    private const long EvictedBytesBeforeCollect = 64L * 1024 * 1024;

    // 1 thumbnail lbx unit = 288/720 source pixels.
    private const int ThumbnailWindowExt = 720;
    private const int ThumbnailViewportExt = 288;

    public CreatedLabelViewModel(IDirectoryPathService directoryPathService,
                                 ILbxFactoryService lbxFactoryService,
                                 IWindowService windowService,
                                 IWin32Service win32Service,
                                 IEventAggregator eventAggregator,
                                 IApplicationInfoService applicationInfoService,
                                 ILbxsHelperService lbxsHelperService,
                                 ISystemParameterService systemParameterService)
    {
        _directoryPathService = directoryPathService;
        CreatedLbxFileList = new ObservableCollectionExtended<CreatedLbxFileDisplayModel>();
        // Lets WPF bindings read the collection while a background rebuild writes to it, provided
        // both sides use this same lock.
        BindingOperations.EnableCollectionSynchronization(CreatedLbxFileList, _lockCreatedLabelList);
        _windowService = windowService;
        _eventAggregator = eventAggregator;
        _lbxFactoryService = lbxFactoryService;
        _applicationInfoService = applicationInfoService;
        _lbxsHelperService = lbxsHelperService;
        _win32Service = win32Service;
        _systemParameterService = systemParameterService;
        _taskQueue.AddTo(_disposables);
        _applicationInfoService.LbxFileAccessInfoChanged += LbxFileAccessInfoChanged;
        // Detaches the handler on dispose; otherwise the service's event would keep a reference to
        // this view model.
        _disposables.Add(Disposable.Create(() =>
        {
            _applicationInfoService.LbxFileAccessInfoChanged -= LbxFileAccessInfoChanged;
        }));

        _eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>().Subscribe(_ =>
        {
            UpdateCreatedLabelIfNeeded();
        }).AddTo(_disposables);

        // When saving created labels is turned off, the stored entries are deleted before the
        // rebuild, so the rebuild reads the state after deletion.
        _eventAggregator.GetEvent<PubSubEvent<General>>().Subscribe((general) =>
        {
            if (!applicationInfoService.GetPreference().General.IsSaveCreatedLabels)
            {
                applicationInfoService.DeleteAllCreatedLabelInfo();
            }

            UpdateCreatedLabelIfNeeded();
        }).AddTo(_disposables);

        // The order matches the index set during a rebuild: 0 for saved, 1 for printed.
        LabelTypeList = new List<string>
        {
            ResourceUtil.ToUIString(CreatedLbxType.Saved),
            ResourceUtil.ToUIString(CreatedLbxType.Printed)
        };
        LabelTypeSelectedIndex = new ReactiveProperty<int>().AddTo(_disposables);
        LabelSelectedItem = new ReactiveProperty<CreatedLbxFileDisplayModel?>().AddTo(_disposables);

        OpenFileCommand = new DelegateCommand(() =>
        {
            string filter = Resource.DlgOpenLbxFilterAll + "|" + Resource.DlgOpenLbxFilter + "|" + Resource.DlgOpenLbxFilter2;
            // The chosen file becomes the latest access entry with the current time, and is then
            // published as a load request of type Other.
            win32Service.OpenFileDialog(Resource.DlgOpenLbxTitle, filter, (filename) =>
            {
                this._applicationInfoService.AddOrChangeLatestFileAccessInfo(new LbxFileAccessInfo
                {
                    Path = filename,
                    AccessOrPrintDate = DateTime.Now
                });
                _eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>()
                    .Publish(new LoadFileModel(LoadFileType.Other, filename));
            });
        });

        // CreateCommand is enabled only with a non-empty list and a selection. DecideLabelCommand
        // has no such guard and relies on StartCreateLabel returning early when nothing is
        // selected.
        CreateCommand = new DelegateCommand(StartCreateLabel, () => CreatedLbxFileList.Any() && LabelSelectedItem.Value != null);
        CancelCommand = new DelegateCommand(() => windowService.CloseHomeWindow());
        DecideLabelCommand = new DelegateCommand(StartCreateLabel);
        // A change of selection re-evaluates CreateCommand's enabled state.
        LabelSelectedItem.Subscribe(_ => CreateCommand?.RaiseCanExecuteChanged()).AddTo(_disposables);
    }

    public DelegateCommand OpenFileCommand { get; }

    public DelegateCommand CreateCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand DecideLabelCommand { get; }

    public List<string> LabelTypeList { get; }

    public ReactiveProperty<int> LabelTypeSelectedIndex { get; }

    public ReactiveProperty<CreatedLbxFileDisplayModel?> LabelSelectedItem { get; }

    public ObservableCollectionExtended<CreatedLbxFileDisplayModel> CreatedLbxFileList { get; }

    public event EventHandler? CreatedLabelUpdated;
    private DisplayUnit _displayUnit = DisplayUnit.Mm;

    /// <summary>
    /// Handed to every display model as its removal callback: saved entries leave the access
    /// history and printed entries leave the print history.
    /// </summary>
    private void RemoveLabel(CreatedLbxFileDisplayModel item)
    {
        if (item.LbxType == CreatedLbxType.Saved)
        {
            _applicationInfoService.RemoveLatestFileAccessInfo(item.FilePath);
        }
        else
        {
            _applicationInfoService.RemoveLatestPrintInfo(item.FilePath, true);
        }
    }

    /// <summary>
    /// Printed entries are opened from a copy in the shared temp directory for printed labels, not
    /// from the logged file itself. If the file to open is gone, an error dialog appears and a
    /// forced rebuild refreshes the history.
    /// </summary>
    private void StartCreateLabel()
    {
        var createdLbxFileDisplayModel = LabelSelectedItem.Value;
        if (createdLbxFileDisplayModel == null)
        {
            return;
        }

        var tmpFilePath = createdLbxFileDisplayModel.FilePath;
        var type = createdLbxFileDisplayModel.LbxType;
        if (type == CreatedLbxType.Printed)
        {
            // The destination is the temp directory plus the original file name; the path
            // RenameCopyIfExisted returns is the one checked and loaded afterwards.
            tmpFilePath = Path.Combine(_directoryPathService.GetSharedTempDirPath(SharedDirType.Printed),
                Path.GetFileName(tmpFilePath));
            tmpFilePath =
                FileUtil.RenameCopyIfExisted(createdLbxFileDisplayModel.FilePath, tmpFilePath);
        }

        if (File.Exists(tmpFilePath))
        {
            var loadType = type == CreatedLbxType.Printed ? LoadFileType.PrintLog : LoadFileType.SavedLabel;
            _eventAggregator.GetEvent<PubSubEvent<LoadFileModel>>().Publish(new LoadFileModel(loadType, tmpFilePath));
        }
        else
        {
            _windowService.ShowOpenErrorDialog(null);
            UpdateCreatedLabelIfNeeded(true);
        }
    }

    void LbxFileAccessInfoChanged(object? sender, EventArgs e) => UpdateCreatedLabelIfNeeded();

    /// <summary>
    /// Forces a rebuild; returns false when the forced read reported a change, and true once the
    /// rebuild is queued.
    /// </summary>
    public bool UpdateCreatedLabel() => UpdateCreatedLabelIfNeeded(true);

    /// <summary>
    /// The list and thumbnail cache are cleared synchronously, while the new models are built later
    /// on the task queue. The view shows an empty list in between, and loads for old entries become
    /// stale.
    /// </summary>
    private bool UpdateCreatedLabelIfNeeded(bool shouldUpdate = false)
    {
        List<LbxFileAccessInfo> latestFileAccessInfoFromjson;
        List<LbxFileAccessInfo> latestPrintInfoFromjson;
        bool isChanged;
        DisplayUnit unit;
        // Without shouldUpdate, the three values are read separately. The forced path takes them
        // together from GetCreatedLabel, which first drops unsupported entries; when it did, it has
        // already raised LbxFileAccessInfoChanged, whose handler rebuilt the list, so this call stops.
        if (!shouldUpdate)
        {
            (latestFileAccessInfoFromjson, latestPrintInfoFromjson, unit, isChanged) = (_applicationInfoService.GetLatestFileAccessInfo(),
          _applicationInfoService.GetLatestPrintInfo(), _applicationInfoService.GetUnit(), false);
        }
        else
        {
            (latestFileAccessInfoFromjson, latestPrintInfoFromjson, unit, isChanged) = _applicationInfoService.GetCreatedLabel();
        }

        if (isChanged)
        {
            return false;
        }

        // Stored so that thumbnail loads can snapshot the unit under the lock.
        _displayUnit = unit;

        lock (_lockCreatedLabelList)
        {
            CreatedLbxFileList.Clear();
        }

        // Increments the generation, so renders still running for the old entries are discarded
        // when they finish.
        ClearThumbnailCache();

        _taskQueue.Enqueue((cancellationToken) => Task.Run(() =>
        {
            var createdLabelModels = new List<CreatedLbxFileDisplayModel>();
            this.AppendModels(createdLabelModels, CreatedLbxType.Saved, latestFileAccessInfoFromjson);
            this.AppendModels(createdLabelModels, CreatedLbxType.Printed, latestPrintInfoFromjson);
            lock (_lockCreatedLabelList)
            {
                // A rebuild whose token was cancelled leaves the list empty instead of filling it
                // with models built from older data.
                if (cancellationToken.IsCancellationRequested)
                {
                    this.CreatedLbxFileList.Clear();
                    return;
                }

                CreatedLbxFileList.ClearAndAddRange(createdLabelModels);
            }

            // Saved models are appended before printed ones, each newest first. The first model is
            // therefore the newest saved entry, or the newest printed entry when nothing was
            // saved.
            var labelModel = createdLabelModels.FirstOrDefault();

            if (labelModel == null)
            {
                // With no entries, the type index becomes -1, and re-evaluating CreateCommand
                // disables it because the list is empty.
                this.LabelTypeSelectedIndex.Value = -1;
                CreateCommand?.RaiseCanExecuteChanged();
                return;
            }

            // The index follows LabelTypeList order, so a printed first entry gives 1.
            LabelTypeSelectedIndex.Value = labelModel.LbxType != CreatedLbxType.Saved ? 1 : 0;
            LabelSelectedItem.Value = labelModel;

            // Raised only when the list has entries, with null event args.
            CreatedLabelUpdated?.Invoke(this, null!);

            CreateCommand?.RaiseCanExecuteChanged();
        }));
        return true;
    }

    /// <summary>
    /// Adds nothing for a null or empty history; otherwise entries with later AccessOrPrintDate
    /// come first, and each model receives RemoveLabel as its removal callback.
    /// </summary>
    private void AppendModels(List<CreatedLbxFileDisplayModel> models,
                              CreatedLbxType type,
                              List<LbxFileAccessInfo> info)
    {
        if (info == null || info.Count == 0)
        {
            return;
        }

        foreach (var e in info.OrderByDescending(e => e.AccessOrPrintDate))
        {
            models.Add(new CreatedLbxFileDisplayModel(type, e.Path, e.AccessOrPrintDate, RemoveLabel));
        }
    }

    /// <summary>
    /// While hidden, RequestThumbnail ignores requests; thumbnails already loaded are kept.
    /// </summary>
    public void SetListVisible(bool isVisible)
    {
        _isListVisible = isVisible;
    }

    /// <summary>
    /// Marks the item visible. A loaded item is moved to the newest end and the cache is trimmed;
    /// an item already loading gets a repeat flag; any other item starts a new load.
    /// </summary>
    public void RequestThumbnail(CreatedLbxFileDisplayModel item)
    {
        if (item is null || !_isListVisible)
        {
            return;
        }

        bool isLoaded;
        lock (_lockCreatedLabelList)
        {
            _visibleItems.Add(item);
            isLoaded = item.IsThumbnailLoaded;
            if (isLoaded)
            {
                // Touching moves the item to the back of the LRU list, so it is evicted last.
                TouchLocked(item);
            }
            else if (!_inFlightThumbnails.Add(item))
            {
                _requestedWhileInFlight.Add(item);
                return;
            }
        }

        // Trimming happens after the lock is released because TrimThumbnailCache runs on the UI
        // thread and takes the lock itself.
        if (isLoaded)
        {
            TrimThumbnailCache();
            return;
        }

        // Not awaited; LoadThumbnailAsync handles its own failures and clears the in-flight mark
        // in its finally block.
        _ = LoadThumbnailAsync(item);
    }

    /// <summary>
    /// Removing the item from the visible set makes its thumbnail evictable. If it was loaded, its
    /// bytes no longer count as visible, so a pending item may now fit and is retried.
    /// </summary>
    public void ReleaseThumbnail(CreatedLbxFileDisplayModel item)
    {
        if (item is null)
        {
            return;
        }

        bool releasedLoadedThumbnail;
        lock (_lockCreatedLabelList)
        {
            releasedLoadedThumbnail = _visibleItems.Remove(item) && item.IsThumbnailLoaded;
        }

        TrimThumbnailCache();
        if (releasedLoadedThumbnail)
        {
            RequestNextPendingBudgetItem();
        }
    }

    /// <summary>
    /// Snapshots the unit and generation, waits for the gate, renders on the pool, then checks the
    /// budget, evicts and applies in one UI-thread call. The finally block clears the in-flight
    /// mark, releases the gate, and may chain a repeat load or the next pending retry.
    /// </summary>
    private async Task LoadThumbnailAsync(CreatedLbxFileDisplayModel item, bool isPendingRetry = false)
    {
        DisplayUnit unit;
        int generation;
        // Snapshotted under the lock, so a rebuild during the render shows up as a generation
        // mismatch.
        lock (_lockCreatedLabelList)
        {
            unit = _displayUnit;
            generation = _listGeneration;
        }

        var acquired = false;
        try
        {
            var dpiScale = _systemParameterService.DisplayScale();
            // ConfigureAwait(false) lets the rest continue on a pool thread; UI work goes through
            // InvokeOnUi.
            await _thumbnailGate.WaitAsync().ConfigureAwait(false);
            acquired = true;
            lock (_lockCreatedLabelList)
            {
                // Checked again after the wait: the row may have scrolled away, the list may have
                // been rebuilt, or another load may have filled it. Returning here still runs
                // finally, which releases the gate.
                if (IsStaleLocked(item, generation))
                {
                    return;
                }
            }

            var source = await Task.Run(() => RenderThumbnail(item, unit, dpiScale)).ConfigureAwait(false);
            // A null Image means the source file was missing, so there is nothing to apply.
            if (source.Image is null)
            {
                return;
            }

            var newBytes = EstimateBitmapBytes(source.Image);
            var applied = false;
            long releasedBytes = 0;
            // The budget check, eviction and apply all happen in one UI-thread call under the
            // lock, so no other load can change the LRU list between the check and the apply.
            InvokeOnUi(() =>
            {
                var evicted = new List<CreatedLbxFileDisplayModel>();
                lock (_lockCreatedLabelList)
                {
                    if (IsStaleLocked(item, generation))
                    {
                        return;
                    }

                    // Evicts down to the budget minus the new size to make room. With 200 MiB
                    // loaded, 10 MiB new and a 192 MiB budget, the oldest non-visible thumbnails
                    // go until at most 182 MiB remain.
                    evicted = SelectEvictionCandidates(_loadedThumbnails, _visibleItems,
                        ThumbnailMemoryBudgetBytes - newBytes);
                    foreach (var victim in evicted)
                    {
                        releasedBytes += EstimateThumbnailBytes(victim);
                        _loadedThumbnails.Remove(victim);
                    }

                    // Only visible bytes count here. If they plus the new image exceed the budget,
                    // the rendered image is dropped and the item is queued as pending with its
                    // size.
                    if (CanHoldThumbnail(_loadedThumbnails, _visibleItems, newBytes, ThumbnailMemoryBudgetBytes))
                    {
                        item.ApplyThumbnail(source.MediaName, source.Image, source.Scale);
                        TouchLocked(item);
                        applied = true;
                    }
                    else
                    {
                        AddPendingBudgetItemLocked(item, newBytes);
                    }
                }

                // Evicted images are released after the lock is left, still on the UI thread.
                foreach (var victim in evicted)
                {
                    victim.ReleaseThumbnail();
                }
            });

            // When the thumbnail was not applied, its rendered image is dropped too, so its bytes
            // are added to the evicted total.
            CollectIfMuchEvicted(applied ? releasedBytes : releasedBytes + newBytes);
        }
        catch (Exception)
        {
        }
        finally
        {
            // Decided under the lock: a repeat request made during this load restarts it only if
            // the item is still current, and marking it in flight again in the same step blocks a
            // parallel start.
            var retryLatest = false;
            lock (_lockCreatedLabelList)
            {
                _inFlightThumbnails.Remove(item);
                retryLatest = _requestedWhileInFlight.Remove(item)
                    && !IsStaleLocked(item, generation)
                    && _inFlightThumbnails.Add(item);
            }

            if (acquired)
            {
                // The gate is released before the repeat load starts so that the repeat load can
                // acquire it.
                _thumbnailGate.Release();
            }

            if (retryLatest)
            {
                // Passing isPendingRetry on keeps the pending-retry flag held by the repeated
                // load.
                _ = LoadThumbnailAsync(item, isPendingRetry);
            }
            else if (isPendingRetry)
            {
                // A finished pending retry clears the flag and starts the next one, so pending
                // items are retried one after another.
                lock (_lockCreatedLabelList)
                {
                    _pendingRetryInFlight = false;
                }

                RequestNextPendingBudgetItem();
            }
        }
    }

    /// <summary>
    /// Call with the lock held. An item is stale when the list generation changed, its row is no
    /// longer visible, or it already has a thumbnail.
    /// </summary>
    private bool IsStaleLocked(CreatedLbxFileDisplayModel item, int generation)
        => generation != _listGeneration
           || !_visibleItems.Contains(item)
           || item.IsThumbnailLoaded;

    /// <summary>
    /// An item already pending keeps its queue position and takes the newer byte size; otherwise it
    /// is appended.
    /// </summary>
    private void AddPendingBudgetItemLocked(CreatedLbxFileDisplayModel item, long bytes)
    {
        for (var i = 0; i < _pendingBudgetItems.Count; i++)
        {
            if (ReferenceEquals(_pendingBudgetItems[i].Item, item))
            {
                _pendingBudgetItems[i] = new PendingThumbnail(item, bytes);
                return;
            }
        }

        _pendingBudgetItems.Add(new PendingThumbnail(item, bytes));
    }

    /// <summary>
    /// Does nothing while a pending retry is running. Choosing the item and setting the flag happen
    /// under one lock, so two callers cannot both start a retry.
    /// </summary>
    private void RequestNextPendingBudgetItem()
    {
        CreatedLbxFileDisplayModel? next;
        lock (_lockCreatedLabelList)
        {
            if (_pendingRetryInFlight)
            {
                return;
            }

            next = TakeNextPendingBudgetItemLocked();
            if (next is null)
            {
                return;
            }

            _pendingRetryInFlight = true;
        }

        _ = LoadThumbnailAsync(next, true);
    }

    /// <summary>
    /// Returns the first pending item, in arrival order, that is not loading and fits beside the
    /// visible bytes. With 190 MiB visible and pending sizes [5, 1] MiB against 192 MiB, index 1 is
    /// chosen.
    /// </summary>
    private CreatedLbxFileDisplayModel? TakeNextPendingBudgetItemLocked()
    {
        // Drops entries whose row is gone or that already have a thumbnail.
        _pendingBudgetItems.RemoveAll(x => !_visibleItems.Contains(x.Item) || x.Item.IsThumbnailLoaded);
        var visibleBytes = GetVisibleThumbnailBytes(_loadedThumbnails, _visibleItems);

        var candidateBytes = new List<long>();
        var candidateIndexes = new List<int>();
        for (var i = 0; i < _pendingBudgetItems.Count; i++)
        {
            // Skips items a normal request is already loading.
            if (_inFlightThumbnails.Contains(_pendingBudgetItems[i].Item))
            {
                continue;
            }

            candidateIndexes.Add(i);
            candidateBytes.Add(_pendingBudgetItems[i].Bytes);
        }

        var candidateIndex = FindRetryablePendingIndex(candidateBytes, visibleBytes,
            ThumbnailMemoryBudgetBytes);
        if (candidateIndex < 0)
        {
            return null;
        }

        var retryIndex = candidateIndexes[candidateIndex];
        var retry = _pendingBudgetItems[retryIndex].Item;
        _pendingBudgetItems.RemoveAt(retryIndex);
        // Marked in flight before the lock is released, so RequestThumbnail for the same row
        // records a repeat instead of starting a second load.
        _inFlightThumbnails.Add(retry);
        return retry;
    }

    /// <summary>
    /// Runs on a pool thread and returns the default source when the file to draw does not exist.
    /// </summary>
    private ThumbnailSource RenderThumbnail(CreatedLbxFileDisplayModel item, DisplayUnit displayUnit, double dpiScale)
    {
        var lbxFilePath = item.FilePath;
        var extractDir = "";
        try
        {
            // An .lbxs file, with the extension compared in lowercase, is extracted by the helper
            // first. On success the extracted file is drawn and its directory is deleted
            // afterwards; on failure the original path is tried.
            if (Path.GetExtension(item.FilePath).ToLower() == ".lbxs")
            {
                if (_lbxsHelperService.LoadLbxs(item.FilePath, out var filePath, out _, out _))
                {
                    lbxFilePath = filePath;
                    extractDir = Path.GetDirectoryName(filePath)!;
                }
            }

            if (!File.Exists(lbxFilePath))
            {
                return default;
            }

            // The canvas draws through a device context taken from Graphics.FromHwnd with a zero
            // handle.
            using var ptCanvas = PtCanvasFactory.Create();
            using var graphics = Graphics.FromHwnd(nint.Zero);
            var hdc = nint.Zero;
            // These flags record what was acquired, so the finally block undoes only those steps
            // and detaches the canvas before releasing the device context.
            var attached = false;
            try
            {
                hdc = graphics.GetHdc();
                ptCanvas.Attach(hdc);
                attached = true;
                ptCanvas.SetMapMode(IPtCanvas.MappingMode.Text);
                // 720 logical units map to 288 device units, a factor of 0.4; for example, 1800
                // units become 720 pixels.
                ptCanvas.SetWindowExt(ThumbnailWindowExt, ThumbnailWindowExt);
                ptCanvas.SetViewportExt(ThumbnailViewportExt, ThumbnailViewportExt);

                using var lbx = _lbxFactoryService.CreateFromPath(lbxFilePath);
                var rotation = LbxThumbnailUtil.GetThumbnailRotation(lbx);
                var mediaName = lbx.GetMediaName(displayUnit == DisplayUnit.Inch);
                var sheetRect = Rectangle.Empty;
                lbx.GetSheetRect(ref sheetRect, true);
                var paperLength = LbxThumbnailUtil.GetPaperHeightLbxUnit(sheetRect, rotation);
                var logicalScale = LbxThumbnailUtil.GetThumbnailScale(
                    UnitConverter.ToMmFromLbxUnit(paperLength));
                // The decode scale comes from the logical scale, the DPI scale and the full-size
                // byte estimate, with MaxThumbnailBytes as the cap.
                var decodeScale = LbxThumbnailUtil.GetThumbnailDecodeScale(logicalScale, dpiScale,
                    GetFullSizeBytes(sheetRect), MaxThumbnailBytes);
                // The white-background render is drawn now. The black-background probe is passed
                // as a delegate, so it runs only if CreateThumbnailImage calls it.
                var thumbnail = CreatedLbxFileDisplayModel.CreateThumbnailImage(
                    LbxToStream(lbxFilePath, (DrawFlag)(int)_thumbnailDrawFlag, ptCanvas, ThumbnailBackgroundColor),
                    ThumbnailBackgroundColor,
                    () => LbxToStream(lbxFilePath, (DrawFlag)(int)_thumbnailDrawFlag, ptCanvas,
                        ThumbnailProbeBackgroundColor),
                    rotation,
                    GetDecodePixelWidth(sheetRect, decodeScale));
                // The scale returned is logical over decode; a logical scale of 0.5 with a decode
                // scale of 0.25 gives 2.0.
                return new ThumbnailSource(mediaName, thumbnail,
                    logicalScale / decodeScale);
            }
            finally
            {
                if (attached)
                {
                    ptCanvas.Detach();
                }

                if (hdc != nint.Zero)
                {
                    graphics.ReleaseHdc(hdc);
                }
            }
        }
        finally
        {
            // The extraction directory is deleted even when rendering throws. IO and access errors
            // during the deletion are ignored.
            if (Directory.Exists(extractDir))
            {
                try
                {
                    Directory.Delete(extractDir, true);
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Evicts the oldest non-visible thumbnails until the total loaded bytes fit the budget, then
    /// feeds the freed bytes to CollectIfMuchEvicted.
    /// </summary>
    private void TrimThumbnailCache()
    {
        long releasedBytes = 0;
        InvokeOnUi(() =>
        {
            List<CreatedLbxFileDisplayModel> evicted;
            lock (_lockCreatedLabelList)
            {
                evicted = SelectEvictionCandidates(_loadedThumbnails, _visibleItems,
                    ThumbnailMemoryBudgetBytes);
                foreach (var victim in evicted)
                {
                    releasedBytes += EstimateThumbnailBytes(victim);
                    _loadedThumbnails.Remove(victim);
                }
            }

            foreach (var victim in evicted)
            {
                victim.ReleaseThumbnail();
            }
        });

        CollectIfMuchEvicted(releasedBytes);
    }

    /// <summary>
    /// Only visible thumbnails count. With 180 MiB visible and a 192 MiB budget, a 12 MiB image
    /// fits and a 13 MiB image does not.
    /// </summary>
    public static bool CanHoldThumbnail(IEnumerable<CreatedLbxFileDisplayModel>? loaded,
                                        ICollection<CreatedLbxFileDisplayModel>? visibleItems,
                                        long newBytes, long budgetBytes)
        => GetVisibleThumbnailBytes(loaded, visibleItems) + newBytes <= budgetBytes;

    /// <summary>
    /// Sums the estimated bytes of loaded items that are also visible; a null collection gives 0.
    /// </summary>
    public static long GetVisibleThumbnailBytes(IEnumerable<CreatedLbxFileDisplayModel>? loaded,
                                                ICollection<CreatedLbxFileDisplayModel>? visibleItems)
    {
        long visibleBytes = 0;
        if (loaded is not null)
        {
            foreach (var item in loaded)
            {
                if (visibleItems is not null && visibleItems.Contains(item))
                {
                    visibleBytes += EstimateThumbnailBytes(item);
                }
            }
        }
        return visibleBytes;
    }

    /// <summary>
    /// Returns the first index whose size fits beside the visible bytes, or -1 for null input or
    /// when none fits.
    /// </summary>
    public static int FindRetryablePendingIndex(IReadOnlyList<long>? pendingBytes,
                                                long visibleBytes, long budgetBytes)
    {
        if (pendingBytes is null)
        {
            return -1;
        }

        for (var i = 0; i < pendingBytes.Count; i++)
        {
            if (visibleBytes + pendingBytes[i] <= budgetBytes)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Sums all loaded bytes, including visible ones, then walks from oldest to newest, skipping
    /// visible items. For loaded [A 100 MiB, B 80 MiB visible, C 50 MiB] and a 192 MiB budget, the
    /// 230 MiB total drops to 130 MiB after A, so only A is returned.
    /// </summary>
    public static List<CreatedLbxFileDisplayModel> SelectEvictionCandidates(
        IEnumerable<CreatedLbxFileDisplayModel>? loadedOldestFirst,
        ICollection<CreatedLbxFileDisplayModel>? visibleItems, long budgetBytes)
    {
        var candidates = new List<CreatedLbxFileDisplayModel>();
        if (loadedOldestFirst is null)
        {
            return candidates;
        }

        var orderedLoaded = loadedOldestFirst.ToList();
        var estimated = orderedLoaded.Sum(EstimateThumbnailBytes);
        foreach (var victim in orderedLoaded)
        {
            // Stops as soon as the total is at or under the budget. Because visible items are
            // skipped, the result can still leave the total above the budget.
            if (estimated <= budgetBytes)
            {
                break;
            }

            if (visibleItems is not null && visibleItems.Contains(victim))
            {
                continue;
            }

            estimated -= EstimateThumbnailBytes(victim);
            candidates.Add(victim);
        }

        return candidates;
    }

    /// <summary>
    /// Returns 0 when decodeScale is 1 or more. Otherwise it scales the source width and rounds,
    /// with a minimum of 1: width 1800 gives 720 pixels, and a scale of 0.5 gives 360.
    /// </summary>
    private static int GetDecodePixelWidth(Rectangle sheetRect, double decodeScale)
        => decodeScale >= 1
            ? 0
            : (int)Math.Max(1, Math.Round(GetSourcePixel(sheetRect.Width) * decodeScale));

    /// <summary>
    /// Estimates 4 bytes per source pixel; a 1800 by 900 sheet gives 720 * 360 * 4 = 1,036,800
    /// bytes.
    /// </summary>
    private static long GetFullSizeBytes(Rectangle sheetRect)
        => GetSourcePixel(sheetRect.Width) * GetSourcePixel(sheetRect.Height) * 4;

    /// <summary>
    /// Uses long arithmetic and multiplies before dividing, truncating only at the end: 1001 units
    /// give 288,288 / 720 = 400.
    /// </summary>
    private static long GetSourcePixel(int lbxUnit)
        => (long)lbxUnit * ThumbnailViewportExt / ThumbnailWindowExt;

    /// <summary>
    /// Adds up evicted bytes; once the total reaches 64 MiB, for example 40 MiB and then 30 MiB, it
    /// resets the counter and runs a forced collection on the thread pool.
    /// </summary>
    private void CollectIfMuchEvicted(long evictedBytes)
    {
        if (evictedBytes <= 0)
        {
            return;
        }

        if (Interlocked.Add(ref _evictedBytesSinceCollect, evictedBytes) < EvictedBytesBeforeCollect)
        {
            return;
        }

        Interlocked.Exchange(ref _evictedBytesSinceCollect, 0);
        _ = Task.Run(() =>
        {
            // Finalizers run between two full collections, so memory they free can be reclaimed by
            // the second one.
            GC.Collect(2, GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
            GC.Collect(2, GCCollectionMode.Forced);
        });
    }

    /// <summary>
    /// Leaves the in-flight sets in place so running loads still clear their own marks; the
    /// generation bump makes them discard their results.
    /// </summary>
    public void ReleaseAllThumbnails() => ReleaseLoadedThumbnails(false);

    /// <summary>
    /// Also forgets the in-flight and repeat marks, as used for a list rebuild and for Destroy.
    /// </summary>
    private void ClearThumbnailCache() => ReleaseLoadedThumbnails(true);

    /// <summary>
    /// Resets all bookkeeping under one lock and clears the visible set, so views must request
    /// thumbnails again. Images are released on the UI thread after the lock is left.
    /// </summary>
    private void ReleaseLoadedThumbnails(bool clearInFlight)
    {
        List<CreatedLbxFileDisplayModel> loaded;
        long releasedBytes;
        lock (_lockCreatedLabelList)
        {
            loaded = _loadedThumbnails.ToList();
            releasedBytes = loaded.Sum(EstimateThumbnailBytes);
            _loadedThumbnails.Clear();
            _visibleItems.Clear();
            _pendingBudgetItems.Clear();
            _pendingRetryInFlight = false;
            _listGeneration++;
            if (clearInFlight)
            {
                _inFlightThumbnails.Clear();
                _requestedWhileInFlight.Clear();
            }
        }

        ReleaseThumbnails(loaded);
        CollectIfMuchEvicted(releasedBytes);
    }

    private static void ReleaseThumbnails(List<CreatedLbxFileDisplayModel> items)
    {
        if (items.Count == 0)
        {
            return;
        }

        InvokeOnUi(() =>
        {
            foreach (var item in items)
            {
                item.ReleaseThumbnail();
            }
        });
    }

    /// <summary>
    /// Call with the lock held. Removing the item and appending it again moves it to the newest end
    /// of the LRU list.
    /// </summary>
    private void TouchLocked(CreatedLbxFileDisplayModel item)
    {
        _loadedThumbnails.Remove(item);
        _loadedThumbnails.AddLast(item);
    }

    private static long EstimateThumbnailBytes(CreatedLbxFileDisplayModel item)
        => EstimateBitmapBytes(item.ThumbnailImage);

    /// <summary>
    /// Counts 4 bytes per pixel; a 1000 by 500 image gives 2,000,000 bytes.
    /// </summary>
    private static long EstimateBitmapBytes(System.Windows.Media.Imaging.BitmapSource? image)
        => image is null ? 0 : (long)image.PixelWidth * image.PixelHeight * 4;

    /// <summary>
    /// Runs the action inline when there is no application dispatcher or when already on the UI
    /// thread; otherwise it blocks until the UI thread has run it. Callers here call it without
    /// holding the list lock.
    /// </summary>
    private static void InvokeOnUi(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            dispatcher.Invoke(action);
        }
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// The thumbnail cache is cleared before the subscriptions and the task queue are disposed.
    /// </summary>
    public void Destroy()
    {
        ClearThumbnailCache();
        _disposables.Dispose();
    }
}
