/*
 * Builds and keeps current the template catalogue that the WPF views bind to: a category selector
 * list, a category panel list and a flat template list in which each category's header row comes
 * before its templates. UpdateEscloudDataAsync picks a source on a background task. It reuses the
 * stored cache, downloads from the cloud, or merges the two by reusing stored templates whose ID
 * and version match. Background writes to the template list take a shared lock, and the dispatcher
 * is given idle time between batches so the UI can lay out. A published DisplayUnit change waits
 * for the running load, then switches every tape width between mm and inch.
 */
using LbxViewBase.Wpf.Models;
using Prism.Events;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Properties.Resx;
using PrinoRa.Wpf.Utils;
using LibLbx;
using LibEscloud;
using PaperType = LibEscloud.PaperType;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;

namespace PrinoRa.Wpf.Services
{
    /// <summary>
    /// テンプレートデータを提供するクラス
    /// </summary>
    public class TemplateDataProvider : ITemplateDataProvider
    {
        /// <summary>
        /// Caches whose AppVersionWhenCreated is below this version, or cannot be parsed, get their
        /// thumbnail rotation recomputed on load.
        /// </summary>
        private static readonly Version CacheRecalculateRequiredVersion = new Version("6.13.0.0");
        private readonly IEscloudDataDownloader _escloudDownloader;
        private readonly ITemplateMediaPropertyProvider _templateMediaProvider;
        private readonly IEscloudDataStorage _escloudStorage;
        private readonly IAssemblyInfoService _assemblyInfoService;
        private readonly ILbxsHelperService _lbxsHelperService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IApplicationInfoService _applicationInfoService;
        /// <summary>
        /// Guards TemplateList between background loaders and WPF, which reads the collection under
        /// the same lock once synchronization is enabled in the constructor.
        /// </summary>
        private readonly object _lockTemplateList;

        /// <summary>
        /// Current display unit; it is read when widths are set during a load, and it is replaced
        /// only after a running load has finished.
        /// </summary>
        private DisplayUnit _unit;
        /// <summary>
        /// Storage folder for the language, content type, paper type and market of the current
        /// cloud update; downloads and cache cleanup build category folders under it.
        /// </summary>
        private string _baseStorageDirPath;

        /// <summary>
        /// Language of the data last read from storage, written by the out parameter of Load; when
        /// it differs from the cloud language, stored templates are not reused.
        /// </summary>
        private LangId _loadedLangId;
        private Market _market;
        private PaperType _paperType;

        /// <summary>
        /// Null until the first update starts; ChangeUnitAsync ignores unit changes until then and
        /// otherwise awaits this task.
        /// </summary>
        private Task _updateEscloudDataAsyncTask;

        // カテゴリー一覧
        public ReactiveCollection<CategoryDisplayModel> CategoryNameList { get; }

        // カテゴリーリスト
        public ReactiveCollection<CategoryDisplayModel> CategoryPanelList { get; }

        // テンプレートリスト
        public ObservableCollection<TemplateDisplayModel> TemplateList { get; }

        /// <summary>
        /// Compared with CategoryName, not CategoryId, on both the local path and the cloud path.
        /// </summary>
        private readonly string[] _qLExcludedCategoryName = ["QL_EX", "QL_PR", "QL_WR", "QL_DF", "QL_NB2"]; // QL系プリンターのテンプレートに表示されてはいけないカテゴリー
        private readonly string[] _qL2ExcludedCategoryName = ["QL_ME"]; // QL2系プリンターのテンプレートに表示されてはいけないカテゴリー

        /// <summary>
        /// テンプレートデータプロバイダーのコンストラクタ
        /// </summary>
        /// <param name="downloader">エスクラウドデータダウンローダーのインスタンス</param>
        /// <param name="storage">エスクラウドデータストレージのインスタンス</param>
        /// <param name="assemblyInfoService">アセンブリ情報サービスのインスタンス</param>
        /// <param name="eventAggregator">イベントアグリゲーターのインスタンス</param>
        public TemplateDataProvider(IEscloudDataDownloader downloader, ITemplateMediaPropertyProvider provider, IEscloudDataStorage storage, IAssemblyInfoService assemblyInfoService, IApplicationInfoService appInfoService, IEventAggregator eventAggregator, ILbxsHelperService lbxsHelperService, IDispatcherService dispatcherService)
        {
            _escloudDownloader = downloader;
            _templateMediaProvider = provider;
            _escloudStorage = storage;
            _assemblyInfoService = assemblyInfoService;
            _lbxsHelperService = lbxsHelperService;
            _dispatcherService = dispatcherService;
            _applicationInfoService = appInfoService;
            _unit = appInfoService.GetUnit();

            _lockTemplateList = new object();
            CategoryNameList = new ReactiveCollection<CategoryDisplayModel>();
            CategoryPanelList = new ReactiveCollection<CategoryDisplayModel>();
            TemplateList = new ObservableCollectionExtended<TemplateDisplayModel>();
            // Lets WPF bindings observe TemplateList while background tasks modify it, as long as
            // those writers hold _lockTemplateList.
            BindingOperations.EnableCollectionSynchronization(TemplateList, _lockTemplateList);

            var printerModelName = appInfoService.GetLatestPrinterModelName();
            // A solution-mode printer gives Market.Solution; otherwise the app mode picks between
            // PT_CIV and PT_HomeOffice.
            var market = PrinterUtil.IsSolutionModePrinter(printerModelName) ? Market.Solution
                        : (appInfoService.GetMode() == AppMode.Civ ? Market.PT_CIV : Market.PT_HomeOffice);
            // Only the Solution market varies the paper type: TD for TD or RJ printers, otherwise
            // Ttp; every other market uses Lam.
            var paperType = market != Market.Solution ? PaperType.Lam
                            : (PrinterUtil.IsTDOrRJPrinter(printerModelName) ? PaperType.TD : PaperType.Ttp);

            // Seeds the lists with their fixed leading entries before any data is loaded.
            InitTemplateLists(market, paperType);

            // The handler is async void in effect, so any exception from ChangeUnitAsync is not
            // observed here.
            eventAggregator.GetEvent<PubSubEvent<DisplayUnit>>().Subscribe(async (unit) =>
            {
                await ChangeUnitAsync(unit).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Clears the lists and re-adds their fixed entries, so that categories appended later
        /// always follow these dummies. It also records the market and paper type that the
        /// background load reads.
        /// </summary>
        private void InitTemplateLists(Market market, PaperType paperType)
        {
            // ※順序注意
            CategoryNameList.Clear();
            CategoryNameList.Add(new CategoryDisplayModel("00_Top", Resource.HNewLblTop, null)); // 標準ラベルを表示するためのダミーカテゴリー
            // A model with all-null values, used only to open a gap before the popup panel.
            CategoryNameList.Add(new CategoryDisplayModel(null, null, null)); // PopupPanelとのスペーサー

            CategoryPanelList.Clear();
            var newCatPath = market == Market.PT_CIV ? "pack://application:,,,/Resources/Images/New_CIV_Label.png" : "pack://application:,,,/Resources/Images/New_Label.png";
            CategoryPanelList.Add(new CategoryDisplayModel("99_NEW", Resource.HNewLblNewLbl, newCatPath));  // New ラベルを表示するためのダミーカテゴリー

            // This Clear runs outside _lockTemplateList, on the thread that calls the update.
            TemplateList.Clear();
            _market = market;
            _paperType = paperType;
        }

        /// <summary>
        /// Reapplies tape widths for a new unit; it returns early before the first update or when
        /// the unit is unchanged.
        /// </summary>
        private async Task ChangeUnitAsync(DisplayUnit unit)
        {
            // UpdateXXXAsyncが未実行の時はActionの実行をスキップ
            if (_updateEscloudDataAsyncTask == null)
            {
                return;
            }

            if (_unit.Equals(unit))
            {
                return;
            }

            try
            {
                // Waits so that widths are not rewritten while a load is still adding items, which
                // would leave some of them in the old unit.
                await Task.WhenAll(_updateEscloudDataAsyncTask).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // 読み込みが中断・失敗した場合も単位は反映する
            }
            // Set only after the wait, so a load already in progress finishes entirely in the
            // previous unit before this loop converts everything.
            _unit = unit;

            // Fire-and-forget: the caller does not wait for the widths to change, and an exception
            // in this task is not observed.
            _ = Task.Run(() => // コンバータを使うだけなのでUIManager侵食の心配は無い
            {
                lock (_lockTemplateList)
                {
                    foreach (var item in TemplateList)
                    {
                        // Header rows are skipped; only template rows have their tape width set.
                        if (item is TemplateHeaderDisplayModel)
                        {
                            continue;
                        }
                        var tapeDisplayModel = item.ContentDisplayModel.TapeDisplayModel;
                        tapeDisplayModel.SetWidth(_unit == DisplayUnit.Mm ? tapeDisplayModel.MmWidth : tapeDisplayModel.InchWidth);
                    }
                }
            });
        }

        /// <summary>
        /// テンプレートリストをアップデートする
        /// </summary>
        /// <param name="market">市場区分</param>
        /// <param name="paperType">媒体タイプ</param>
        /// <param name="ct">キャンセルトークン</param>
        public void UpdateEscloudDataAsync(Market market, PaperType paperType, CancellationToken ct)
        {
            // QL and QL2 printers always reload, even when market and paper type are unchanged.
            var isQLPrinter = PrinterUtil.IsQLOrQL2Printer(_applicationInfoService.GetLatestPrinterModelName());
            // Example: with the same market and paper type, an update already started, and a
            // non-QL printer, the call returns and the current lists stay as they are.
            if (_market == market && _paperType == paperType && _updateEscloudDataAsyncTask != null && !isQLPrinter)
            {
                // 市場区分と媒体タイプが変更されていない場合は実行しない
                // ※QLの場合、PrinterSelectedで更新する必要がある
                return;
            }

            // Clears the lists before the new task starts, so the views empty at once and then
            // refill in the background.
            InitTemplateLists(market, paperType);
            // Passing ct to Task.Run means a token that is already cancelled stops the task from
            // starting, and the lists stay empty.
            _updateEscloudDataAsyncTask = Task.Run(async () =>
            {
                // Tries the requested language, then the default language; the language actually
                // found is written to _loadedLangId.
                var loadedData = _escloudStorage.Load(_escloudDownloader.RequestLangId, _escloudDownloader.DefaultLangId, ContentType.Template, _paperType, _market, out _loadedLangId);
                if (loadedData == null)
                {
                    // 保存されているデータが見つからないのでクラウドから取得した値を反映する
                    await UpdateByCloudTemplatesAsync(ct);
                    return;
                }

                // Recalculated values are written back with the current assembly version, so the
                // next start skips this step.
                if (NeedRecalculateCachedValues(loadedData.AppVersionWhenCreated))
                {
                    RecalculateCachedValues(loadedData);

                    // 古い方式でキャッシュされたテンプレート固有の情報を再計算した場合、再計算版のAppVersionWhenCreatedを指定してキャッシュを保存し直して次回起動時にこの処理をスキップ
                    loadedData.AppVersionWhenCreated = _assemblyInfoService.AssemblyVersion;
                    _escloudStorage.Save(loadedData, _loadedLangId, ContentType.Template, _paperType, _market);
                }

                // Cached widths are reset to the current unit before any item is shown.
                foreach (var template in loadedData.DownloadedTemplateDataList)
                {
                    var tapeDisplayModel = template.ContentDisplayModel.TapeDisplayModel;
                    tapeDisplayModel.Width = _unit == DisplayUnit.Inch ? tapeDisplayModel.InchWidth : tapeDisplayModel.MmWidth;
                }

                var categoryList = await _escloudDownloader.GetCategoryListAsync(_market, _paperType);

                // With no categories from the cloud, for example while offline, the cache is shown
                // as it is.
                if (categoryList == null || categoryList.Count < 1)
                {
                    // クラウドから該当マーケットが返ってこなかった時はローカルに保存されているデータで更新する
                    UpdateByLocalTemplates(loadedData.DownloadedTemplateDataList, ct);
                }
                else if (_loadedLangId != categoryList.First().LangId.ToEnumOrZero<LangId>())
                {
                    // クラウドとローカルの言語が異なる場合はクラウドのデータで更新する
                    await UpdateByCloudTemplatesAsync(categoryList, ct);
                }
                else
                {
                    // True when the cache was checked today, which selects the local path. Caches
                    // saved with yesterday's date (see the save loop) fail this check, so they are
                    // refreshed from the cloud.
                    var isOutOfDateTemplateData = loadedData.UpdateCheckedDate.Equals(DateTime.Today);
                    if (isOutOfDateTemplateData)
                    {
                        // 本日すでに更新確認済みの場合、ローカルのデータで更新する
                        UpdateByLocalTemplates(loadedData.DownloadedTemplateDataList, ct);
                    }
                    else
                    {
                        // Passing the cached list allows templates with the same ID and version to
                        // be reused instead of downloaded.
                        await UpdateByCloudTemplatesAsync(categoryList, ct, loadedData.DownloadedTemplateDataList);
                    }
                }
            }, ct);
        }

        /// <summary>
        /// Shows cached templates grouped by category. It removes excluded categories from the
        /// passed list itself, and then adds items in small batches.
        /// </summary>
        private void UpdateByLocalTemplates(List<TemplateDisplayModel> templateViewSources, CancellationToken ct)
        {
            // QL系のテンプレートにQL_EX、QL_PR、QL_WR、QL_DF、QL_NB2のカテゴリーのテンプレートが表示されないようにする
            var printerModelName = _applicationInfoService.GetLatestPrinterModelName();
            if (PrinterUtil.IsQLPrinter(printerModelName))
            {
                templateViewSources.RemoveAll(item => _qLExcludedCategoryName.Contains(item.CategoryName));
            }
            else if (PrinterUtil.IsQL2Printer(printerModelName))
            {
                templateViewSources.RemoveAll(item => _qL2ExcludedCategoryName.Contains(item.CategoryName));
            }

            // GroupBy keeps the order in which each category first appears, so categories show in
            // cache order.
            foreach (var tp in templateViewSources.GroupBy(x => x.CategoryId))
            {
                // The category's header row is built from its first template, whose category
                // fields describe the whole group.
                var header = tp.First().AsHeader();

                var category = new CategoryDisplayModel(header.CategoryId, header.CategoryDisplayName, header.CategoryThumbnailPath);
                ct.ThrowIfCancellationRequested();
                CategoryNameList.AddOnScheduler(category);
                CategoryPanelList.AddOnScheduler(category);

                // This is a lazy sequence: each Skip adds another layer, and Any and Take
                // enumerate it again from the start.
                var it = tp.AsEnumerable().Prepend(header); // ヘッダーの追加
                // Example: 7 templates plus the header make 8 items, added as batches of 3, 3 and
                // 2 with an idle wait after each batch.
                while (it.Any())
                {
                    // 3つずつ読み込む(w, hそれぞれ3種類ある)
                    lock (_lockTemplateList)
                    {
                        TemplateList.AddRange(it.Take(3));
                    }
                    it = it.Skip(3);

                    // A blocking invoke at idle priority, so the loop waits until the UI thread
                    // has processed layout for the previous batch.
                    _dispatcherService.DispatcherInvoke(() => { /* レイアウトパスの反映待ち */ }, DispatcherPriority.ApplicationIdle);
                }
            }
        }

        private static bool NeedRecalculateCachedValues(string appVersionWhenCreated)
        {
            return !Version.TryParse(appVersionWhenCreated, out var parsedVersion) || parsedVersion < CacheRecalculateRequiredVersion;
        }

        /// <summary>
        /// Only ThumbnailRotation is recomputed; templates whose file no longer exists keep their
        /// stored value.
        /// </summary>
        private void RecalculateCachedValues(EscloudData data)
        {
            foreach (var template in data.DownloadedTemplateDataList)
            {
                var path = template.ContentDisplayModel.LbxFilePath;
                if (!File.Exists(path))
                {
                    continue;
                }

                var lbxPath = path;
                string extractedDirPath = "";
                // An .lbxs file is extracted first and the extracted .lbx is read. If extraction
                // fails, the .lbxs path itself is passed on.
                if (Path.GetExtension(path).Equals(".lbxs", StringComparison.OrdinalIgnoreCase) &&
                    _lbxsHelperService.LoadLbxs(path, out var extractedLbxPath, out _, out _))
                {
                    lbxPath = extractedLbxPath;
                    extractedDirPath = Path.GetDirectoryName(extractedLbxPath);
                }

                using var lbx = LbxFactory.CreateFromPath(lbxPath);
                template.ContentDisplayModel.ThumbnailRotation = LbxThumbnailUtil.GetThumbnailRotation(lbx);

                // extractedDirPath stays empty when nothing was extracted, and Directory.Exists
                // returns false for an empty path, so nothing is deleted.
                if (Directory.Exists(extractedDirPath))
                {
                    Directory.Delete(extractedDirPath, true);
                }
            }
        }

        /// <summary>
        /// クラウドから取得したテンプレートで更新する
        /// </summary>
        private async Task UpdateByCloudTemplatesAsync(CancellationToken ct)
        {
            var categoryList = await _escloudDownloader.GetCategoryListAsync(_market, _paperType);
            // An empty list is caught here too, because the overload below calls First() on it.
            if (categoryList == null || categoryList.Count < 1)
            {
                return;
            }

            await UpdateByCloudTemplatesAsync(categoryList, ct);
        }

        /// <summary>
        /// クラウドから取得したカテゴリーリストで更新する
        /// </summary>
        /// <param name="categoryList">更新するカテゴリーリスト</param>
        /// <param name="ct">キャンセルトークン</param>
        private async Task UpdateByCloudTemplatesAsync(List<ICategoryData> categoryList, CancellationToken ct, List<TemplateDisplayModel> localTemplateViewSources = null)
        {
            // QL系のテンプレートにQL_*のカテゴリーのテンプレートが表示されないようにする。
            var printerModelName = _applicationInfoService.GetLatestPrinterModelName();
            if (PrinterUtil.IsQLPrinter(printerModelName))
            {
                // This mutates the caller's list; later lookups, Last() and the cleanup all see
                // the filtered list.
                categoryList.RemoveAll(item => _qLExcludedCategoryName.Contains(item.CategoryName));
            }
            else if (PrinterUtil.IsQL2Printer(printerModelName))
            {
                categoryList.RemoveAll(item => _qL2ExcludedCategoryName.Contains(item.CategoryName));
            }

            // Keyed by CategoryId, so a repeated category ID makes Dictionary.Add throw.
            var categoryThumbnailTaskTable = new Dictionary<string, Task<string>>();
            var contentListTaskTable = new Dictionary<string, Task<List<IContentData>>>();

            // データダウンロードは量が大きくなるのでブロッキング待機をする
            var cloudLangId = (LangId)Enum.Parse(typeof(LangId), categoryList.First().LangId);
            // Storage is resolved for the cloud language, which may differ from the language the
            // cache was loaded in.
            _baseStorageDirPath = _escloudStorage.GetStorageDirPath(cloudLangId, ContentType.Template, _paperType, _market);
            foreach (var categoryData in categoryList)
            {
                var categoryDirPath = Path.Combine(_baseStorageDirPath, categoryData.CategoryId);
                // A category without a thumbnail address gets no thumbnail (null), as content thumbnails do.
                categoryThumbnailTaskTable.Add(categoryData.CategoryId, categoryData.ThumbnailUrl == null ? Task.FromResult<string>(null) : _escloudDownloader.DownloadCategoryThumbnailAsync(new Uri(categoryData.ThumbnailUrl), categoryDirPath));

                contentListTaskTable.Add(categoryData.CategoryId, _escloudDownloader.GetContentListAsync(categoryData.CategoryId, cloudLangId, _market, _paperType));
            }

            // All thumbnail and content-list requests run at the same time; reading .Result below
            // does not block, because every task has already finished.
            await Task.WhenAll(categoryThumbnailTaskTable.Values);
            await Task.WhenAll(contentListTaskTable.Values);

            var templatesTableDictionary = new Dictionary<string, Dictionary<string, List<TemplateDisplayModel>>>(); // CategoryId:UsagePathForSort:Templates
            foreach (var category in categoryList)
            {
                var categoryThumbnailPath = categoryThumbnailTaskTable[category.CategoryId].Result;
                var contentList = contentListTaskTable[category.CategoryId].Result;

                // Categories with an empty or null content list are left out of the table, so the
                // second pass skips them too.
                if (contentList != null && contentList.Count > 0)
                {
                    templatesTableDictionary.Add(
                        category.CategoryId,
                        new Dictionary<string, List<TemplateDisplayModel>>());      // UsagePathForSortが異なれば改めて解説文の表示を行う

                    await UpdateTemplatesTableDictionaryAsync(templatesTableDictionary, localTemplateViewSources, cloudLangId, category.CategoryId, category.CategoryName, category.DisplayName, categoryThumbnailPath, contentList.First());

                    // ダウンロードが中断された場合は、このカテゴリのデータは保存しない
                    var header = templatesTableDictionary[category.CategoryId].Values.FirstOrDefault()?.FirstOrDefault();
                    // No header means the first content could not be downloaded, even after a
                    // retry. The category is then dropped entirely and is neither shown nor saved.
                    if (header == null)
                    {
                        templatesTableDictionary.Remove(category.CategoryId);
                        continue;
                    }

                    ct.ThrowIfCancellationRequested();

                    // ヘッダーを表示
                    lock (_lockTemplateList)
                    {
                        TemplateList.Add(header.AsHeader());
                        TemplateList.Add(header);
                    }

                    // カテゴリーを表示
                    var categoryViewSource = new CategoryDisplayModel(category.CategoryId, category.DisplayName, categoryThumbnailTaskTable[category.CategoryId].Result);
                    ct.ThrowIfCancellationRequested();

                    CategoryNameList.AddOnScheduler(categoryViewSource); // カテゴリーセレクター表示のためのリスト
                    CategoryPanelList.AddOnScheduler(categoryViewSource); // カテゴリーパネル表示のためのリスト
                }
            }

            // Accumulates across categories, so each save below contains every category processed
            // so far, not only the current one.
            var templateListWithoutHeader = new List<TemplateDisplayModel>();
            foreach (var category in categoryList)
            {
                if (!templatesTableDictionary.ContainsKey(category.CategoryId))
                {
                    continue;
                }

                var categoryThumbnailPath = categoryThumbnailTaskTable[category.CategoryId].Result;
                var contentList = contentListTaskTable[category.CategoryId].Result;
                if (contentList == null)
                {
                    continue;
                }

                /*
                 * TemplateListへの追加
                 */
                foreach (var content in contentList)
                {
                    // Reference comparison with the first content, which the first pass already
                    // handled.
                    if (content == contentList.First())
                    {
                        continue;
                    }

                    await UpdateTemplatesTableDictionaryAsync(templatesTableDictionary, localTemplateViewSources, cloudLangId, category.CategoryId, category.CategoryName, category.DisplayName, categoryThumbnailPath, content);
                }

                // Flattens the usage groups in the order the inner dictionary enumerates them.
                var templates = templatesTableDictionary[category.CategoryId].Values.SelectMany(x => x);
                templateListWithoutHeader.AddRange(templates);

                int insertCount;
                lock (_lockTemplateList)
                {
                    // 末尾のTemplateIndexを計算
                    insertCount = TemplateList.FindIndex(t => t.CategoryId == category.CategoryId) + 2;
                    // Drops the first template, which the first pass already inserted.
                    var insert = templates.Skip(1);
                    TemplateList.InsertRange(insertCount, insert);
                }

                _dispatcherService.DispatcherInvoke(() => { /* レイアウトパスの反映待ち */ }, DispatcherPriority.ApplicationIdle);

                // webから取得したカテゴリーがすべて最新とはならない。カテゴリーの前後順位によって古いカテゴリーとなるものが発生するため、
                // 暫定対応で、取得先が最後以外のカテゴリーに保存するデータの日付を、今日よりも1日前の日付にしている。
                var checkDate = DateTime.Today;
                // Only the final category saves today's date. If the run stops earlier, the saved
                // date is yesterday, and the next run checks the cloud again instead of trusting
                // the cache.
                if (category != categoryList.Last())
                {
                    checkDate = checkDate.AddDays(-1);
                }

                // テンプレートリストをキャッシュに保存(カテゴリーごとに保存)
                var data = new EscloudData(_assemblyInfoService.AssemblyVersion, checkDate, templateListWithoutHeader);
                _escloudStorage.Save(data, cloudLangId, ContentType.Template, _paperType, _market);
            }

            // Cleanup runs only when a cache in the same language was merged, so its paths belong
            // to this storage folder.
            if (localTemplateViewSources != null && _loadedLangId == cloudLangId)
            {
                // クラウドからローカル内に無いカテゴリーを削除
                var localCategoryIds = localTemplateViewSources.Select(x => x.CategoryId).Distinct();
                var cloudCategoryIds = categoryList.Select(x => x.CategoryId);
                foreach (var localCategoryId in localCategoryIds)
                {
                    // Category folders that the cloud no longer lists are deleted together with
                    // their contents.
                    if (!cloudCategoryIds.Contains(localCategoryId))
                    {
                        Directory.Delete(Path.Combine(_baseStorageDirPath, localCategoryId), true);
                    }
                }

                // ローカルからクラウド内に無いコンテンツを削除
                var localContentIds = localTemplateViewSources.Select(x => x.ContentDisplayModel.ContentID);
                // A local content missing from this list was either dropped by the cloud or
                // replaced by a different version.
                var cloudContentIds = templateListWithoutHeader.Select(x => x.ContentDisplayModel.ContentID);
                foreach (var localContentId in localContentIds)
                {
                    if (!cloudContentIds.Contains(localContentId))
                    {
                        var contentDisplayModel = localTemplateViewSources.First(x => x.ContentDisplayModel.ContentID == localContentId).ContentDisplayModel;
                        var lbxFilePath = contentDisplayModel.LbxFilePath;
                        var samplePath = contentDisplayModel.SamplePath;
                        var usagePath = contentDisplayModel.UsagePathForSort;

                        // Lbxが使われていない場合削除
                        if (!templateListWithoutHeader.Select(x => x.ContentDisplayModel.LbxFilePath).Contains(lbxFilePath) && File.Exists(lbxFilePath))
                        {
                            File.Delete(lbxFilePath);
                        }

                        // サンプルlbaが使われていない場合削除
                        if (!templateListWithoutHeader.Select(x => x.ContentDisplayModel.SamplePath).Contains(samplePath) && File.Exists(samplePath))
                        {
                            File.Delete(samplePath);
                        }

                        // 使用方法が使われていない場合削除
                        if (!templateListWithoutHeader.Select(x => x.ContentDisplayModel.UsagePathForSort).Contains(usagePath) && File.Exists(usagePath))
                        {
                            File.Delete(usagePath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one content to the table under its category and usage sort key. It reuses a cached
        /// template with the same ContentID and Version, and otherwise downloads.
        /// </summary>
        private async Task UpdateTemplatesTableDictionaryAsync(Dictionary<string, Dictionary<string, List<TemplateDisplayModel>>> templatesTableDictionary, List<TemplateDisplayModel> localTemplateViewSources, LangId cloudLangId, string categoryId, string categoryName, string categoryDisplayName, string categoryThumbnailPath, IContentData content)
        {
            // Without a cache, or with a cache in another language, nothing stored is reused.
            if (localTemplateViewSources == null || _loadedLangId != cloudLangId)
            {
                // 保存済みデータがなかった/使っている言語が違うなら最初からクラウドからダウンロードする
                await UpdateTemplatesTableDictionaryByCloudTemplatesAsync(templatesTableDictionary, categoryId, categoryName, categoryDisplayName, categoryThumbnailPath, content);
                return;
            }

            var sameTemplate = localTemplateViewSources.FirstOrDefault(x => x.ContentDisplayModel.ContentID == content.ContentId && x.ContentDisplayModel.Version == content.Version);
            if (sameTemplate != null)
            {
                // sameTemplateあり:IDとバージョンが一致するローカルデータを参照する
                var usagePath = sameTemplate.ContentDisplayModel.UsagePath;
                var sortKey = sameTemplate.ContentDisplayModel.UsagePathForSort;
                // The first template in a usage group keeps (or gets) a UsagePath, so the usage
                // text is shown once; later templates in the same group have it cleared.
                if (!templatesTableDictionary[categoryId].ContainsKey(sortKey))
                {
                    // カテゴリー内に要素が無い場合はヘッダーにも使用方法を表示
                    if (usagePath == null)
                    {
                        // If the cached first-in-group template has no UsagePath, the sort key is
                        // used as its UsagePath.
                        sameTemplate.ContentDisplayModel.UsagePath = sortKey;
                    }
                    templatesTableDictionary[categoryId].Add(sortKey, []);
                }
                else if (usagePath != null)
                {
                    // カテゴリー内に要素がある場合はヘッダーに使用方法を表示しない
                    sameTemplate.ContentDisplayModel.UsagePath = null;
                }

                templatesTableDictionary[categoryId][sortKey].Add(sameTemplate);
            }
            else
            {
                await UpdateTemplatesTableDictionaryByCloudTemplatesAsync(templatesTableDictionary, categoryId, categoryName, categoryDisplayName, categoryThumbnailPath, content);
            }
        }

        /// <summary>
        /// Downloads the template file, its thumbnail and, in HomeOffice only, its usage image, all
        /// at once. It returns their local paths.
        /// </summary>
        private async Task<(string lbxPath, string? thumbnailPath, string? usagePath)> DownloadTemplateFilesByCloudTemplateAsync(string dstDirPath, IContentData content)
        {
            // The content ID and the URLs share one dictionary as keys, so a duplicate key would
            // make Add throw.
            var contentTaskTable = new Dictionary<string, Task<string>>
            {
                { content.ContentId, _escloudDownloader.DownloadContentAsync(content.ContentId, dstDirPath) },
            };

            if (content.ThumbnailUrl != null)
            {
                contentTaskTable.Add(content.ThumbnailUrl, _escloudDownloader.DownloadContentThumbnailAsync(new Uri(content.ThumbnailUrl), dstDirPath));
            }

            if (_market == Market.PT_HomeOffice && content.UsagePicUrl != null)
            {
                contentTaskTable.Add(content.UsagePicUrl, _escloudDownloader.DownloadContentUsageImageAsync(new Uri(content.UsagePicUrl), dstDirPath));
            }

            await Task.WhenAll(contentTaskTable.Values.ToArray());

            var lbxPath = contentTaskTable[content.ContentId].Result;
            var thumbnailPath = content.ThumbnailUrl != null && contentTaskTable.TryGetValue(content.ThumbnailUrl, out var task1) ? task1.Result : null;
            // In HomeOffice, a content with no usage URL gives null, which the caller counts as a
            // failure. Other markets always get an empty string, so every content falls into one
            // usage group keyed "".
            var usagePath = (_market == Market.PT_HomeOffice) ? (content.UsagePicUrl != null && contentTaskTable.TryGetValue(content.UsagePicUrl, out var task2) ? task2.Result : null) : string.Empty;
            return (lbxPath, thumbnailPath, usagePath);
        }

        /// <summary>
        /// Downloads one content, reads its label file to get the thumbnail rotation and media
        /// names, and adds a TemplateDisplayModel to the table. Failed content is left out
        /// silently.
        /// </summary>
        private async Task UpdateTemplatesTableDictionaryByCloudTemplatesAsync(Dictionary<string, Dictionary<string, List<TemplateDisplayModel>>> templatesTableDictionary, string categoryId, string categoryName, string categoryDisplayName, string categoryThumbnailPath, IContentData content)
        {
            // クラウドからコンテンツをダウンロードする。
            var dstDirPath = Path.Combine(_baseStorageDirPath, categoryId);
            var (lbxPath, thumbnailPath, usagePath) = await DownloadTemplateFilesByCloudTemplateAsync(dstDirPath, content);
            // A failure is an empty lbx or thumbnail path, or a null usage path. There is one
            // retry, and after a second failure nothing is added, which the caller may read as a
            // missing header.
            if (string.IsNullOrEmpty(lbxPath) || string.IsNullOrEmpty(thumbnailPath) || usagePath == null)
            {
                // 取得に失敗した場合、再度ダウンロードを試行する
                (lbxPath, thumbnailPath, usagePath) = await DownloadTemplateFilesByCloudTemplateAsync(dstDirPath, content);
                if (string.IsNullOrEmpty(lbxPath) || string.IsNullOrEmpty(thumbnailPath) || usagePath == null)
                {
                    return; // JSONに記載されている情報が古い / httpでのダウンロード失敗
                }
            }

            var originalPath = lbxPath;
            var extractedDirPath = "";
            // The extension check is case-insensitive because of ToLower; the extracted copy is
            // read, but lbxPath still keeps the downloaded .lbxs.
            if (Path.GetExtension(lbxPath).ToLower() == ".lbxs" && _lbxsHelperService.LoadLbxs(lbxPath, out var extractedLbxPath, out _, out _))
            {
                originalPath = extractedLbxPath;
                extractedDirPath = Path.GetDirectoryName(extractedLbxPath);
            }

            using var lbx = LbxFactory.CreateFromPath(originalPath);
            var thumbnailRotation = LbxThumbnailUtil.GetThumbnailRotation(lbx);

            var mediaSolutionMediaName1 = "";
            var mediaSolutionMediaName2 = "";
            // The media name lookup is chosen by the model name stored in the label file, not by
            // the selected printer. A PaperId that is not an integer is passed as 9999.
            if (PrinterUtil.IsTDOrRJPrinter(lbx.CurrentModelName))
            {
                (mediaSolutionMediaName1, mediaSolutionMediaName2) = MediaUtil.GetTDMediaName((MediaTypeForTD)(int.TryParse(content.PaperId, out var number) ? number : 9999));
            }
            else if (PrinterUtil.IsPTPrinter(lbx.CurrentModelName))
            {
                (mediaSolutionMediaName1, mediaSolutionMediaName2) = MediaUtil.GetPTMediaName((MediaTypeForPT)(int.TryParse(content.PaperId, out var number) ? number : 9999));
            }
            else if (PrinterUtil.IsQL2Printer(lbx.CurrentModelName))
            {
                (mediaSolutionMediaName1, mediaSolutionMediaName2) = MediaUtil.GetQL2MediaName((MediaTypeForQL2)(int.TryParse(content.PaperId, out var number) ? number : 9999));
            }
            else if (PrinterUtil.IsQLPrinter(lbx.CurrentModelName))
            {
                (mediaSolutionMediaName1, mediaSolutionMediaName2) = MediaUtil.GetQLMediaName((MediaTypeForQL)(int.TryParse(content.PaperId, out var number) ? number : 9999));
            }

            var buyLabelUrl = _templateMediaProvider.GetBuyLabelUrl(lbx, mediaSolutionMediaName2);
            // Name1 is used as the inch text and Name2 as the mm text; both are stored so a later
            // unit change can switch between them.
            var tapeWidthString = _unit == DisplayUnit.Inch ? mediaSolutionMediaName1 : mediaSolutionMediaName2;

            var colorName = _templateMediaProvider.GetMediaColorName(lbx);
            var tapeDisplayModel = new TapeDisplayModel(content.PaperModelNum, buyLabelUrl, tapeWidthString, mediaSolutionMediaName1, mediaSolutionMediaName2, colorName);

            // True only in the Solution market with Ttp paper.
            var isCivSolution = _market == Market.Solution && _paperType == PaperType.Ttp;
            string usageForSort = null;
            // Only the first template in a usage group gets a non-null usageForSort; later
            // templates in the group pass null in that slot.
            if (!templatesTableDictionary[categoryId].ContainsKey(usagePath))
            {
                templatesTableDictionary[categoryId].Add(usagePath, []);
                usageForSort = usagePath;
            }

            templatesTableDictionary[categoryId][usagePath].Add(new TemplateDisplayModel(categoryId, categoryName, categoryDisplayName, categoryThumbnailPath, new ContentDisplayModel(content.ContentId, lbxPath, usageForSort, usagePath, thumbnailPath, thumbnailRotation, content.DisplayName, content.Note, content.Version, tapeDisplayModel, isCivSolution)));

            // 一時ファイル削除
            if (Directory.Exists(extractedDirPath))
            {
                Directory.Delete(extractedDirPath, true);
            }
        }
    }
}
