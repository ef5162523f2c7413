/*
 * Builds preview images for the clipart, symbol and frame pickers by drawing each item through a
 * shared ILbx, saving every image as a PNG under an application data directory and grouping the
 * item previews into fixed-width rows. CreateClipartDataAsync and CreateFrameDataAsync are the
 * entry points. Each first reads a JSON info file and returns its saved previews when that file
 * matches the running app version and language; otherwise it renders everything and writes a new
 * info file. Every stage is kept in a static task field, so dependent stages share one category
 * load and later calls reuse the stored task instead of starting the work again.
 */
using LibLbx;
using PrinoRa.Wpf.Model.DisplayModel;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Model
{
    using Bitmap = System.Drawing.Bitmap;

    /// <summary>
    /// Rendering results live in static task fields shared by every instance. Whichever instance
    /// starts a stage first renders it with its own ILbx, and the other instances reuse that task.
    /// </summary>
    public class PartPreviewRepository(IDirectoryPathService directoryPathService, ILbxFactoryService lbxFactoryService)
    {
        /// <summary>
        /// Kept in the ClipartPreviews directory beside the clipart PNGs; see ClipartInfoFilePath.
        /// </summary>
        public static readonly string ClipartInfoFileName = "clipartinfo.json";
        /// <summary>
        /// The order of this list sets the order of the frame rows, and the same list is written
        /// into the frame info file.
        /// </summary>
        public readonly List<FrameCategoryId> FrameCategoryList =
        [
            FrameCategoryId.Basic,
            FrameCategoryId.Thin,
            FrameCategoryId.Thick,
            FrameCategoryId.Special,
            FrameCategoryId.Special2,
            FrameCategoryId.Special3,
            FrameCategoryId.Special4,
            FrameCategoryId.Special5,
            FrameCategoryId.Special6,
        ];
        /// <summary>
        /// Kept in the FramePreviews directory beside the frame PNGs; see FrameInfoFilePath.
        /// </summary>
        public static readonly string FrameInfoFileName = "frameinfo.json";

        /// <summary>
        /// One ILbx shared by every loader here. The loaders either query it directly or add their
        /// own clipart, symbol or frame object to it, then read category data and draw items
        /// through that object.
        /// </summary>
        private readonly ILbx _dedicatedLbx = lbxFactoryService.Create("", 0);

        /// <summary>
        /// Every clipart and symbol row holds this many previews; a short last row is padded with
        /// empty previews to reach it.
        /// </summary>
        private readonly int _numberOfClipartItemInRow = 5;
        /// <summary>
        /// Frame widths are display units chosen by column count. The rendered bitmap is _scale
        /// times larger in each direction, so 160 x 24 becomes 1280 x 192 pixels.
        /// </summary>
        private readonly int _oneColumnBitmapWidth = 160;
        private readonly int _twoColumnBitmapWidth = 76;
        private readonly int _threeColumnBitmapWidth = 48;
        private readonly int _scale = 8;
        /// <summary>
        /// Display height of every frame row. Multiplied by _scale it gives the 192-pixel bitmap
        /// height.
        /// </summary>
        private readonly int _bitmapHeight = 24;

        /// <summary>
        /// Each static task caches one stage. The first call stores its task, and later calls
        /// return or await that stored task rather than starting the work again.
        /// </summary>
        private static Task<(List<string> allNames, List<ClipartCategoryPreviews> previewsList)>? _createClipartDataTask = null;
        private static Task<List<string>>? _loadSymbolCategoryTask = null;
        private static Task<List<ClipartCategoryPreviews>>? _createSymbolPreviewImagesTask = null;
        private static Task<List<string>>? _loadClipartCategoryTask = null;
        private static Task<List<ClipartCategoryPreviews>>? _createClipartCategoryPreviewsTask = null;
        private static Task<List<FrameCategoryPreviews>>? _createFrameDataTask = null;
        private static Task<List<FrameCategoryPreviews>>? _createFramePreviewsTask = null;

        /// <summary>
        /// Column count of a frame row. Max shares the value 3 with Three, so it adds no further
        /// layout.
        /// </summary>
        private enum NumberOfColumns
        {
            One = 1,
            Two = 2,
            Three = 3,
            Max = 3
        }

        /// <summary>
        /// Version of the application's resource assembly as a string, or null when the assembly
        /// name carries no version. It is compared with the info files and written into them.
        /// </summary>
        private string? CurrentAppVersion
        {
            get
            {
                return Application.ResourceAssembly.GetName().Version?.ToString();
            }
        }
        /// <summary>
        /// Language code currently set on LibLbx. A different language also makes saved previews
        /// count as stale.
        /// </summary>
        private string CurrentLangCode => LibLbx.LibLbx.SpecifiedLangCode;

        private string ClipartInfoFilePath => System.IO.Path.Combine(directoryPathService.GetApplicationDataDirPath(SharedDirType.ClipartPreviews), ClipartInfoFileName);

        /// <summary>
        /// Saved info counts as current only when both the app version and the language code equal
        /// the running values. Any mismatch forces a fresh render.
        /// </summary>
        private bool HasLatestInfo(ClipartPreviewListInfoSerializer info)
        {
            return CurrentAppVersion == info.Version && CurrentLangCode == info.LanguageCode;
        }

        private bool HasLatestInfo(FramePreviewListInfoSerializer info)
        {
            return CurrentAppVersion == info.Version && CurrentLangCode == info.LanguageCode;
        }

        /// <summary>
        /// Returns all clipart and symbol category names, clipart first, plus their preview rows.
        /// The first call starts and returns the real task. Each later call gets a new task that
        /// awaits it and returns a list built from Clone() of each preview, while the names list is
        /// the same one the first call received.
        /// </summary>
        public Task<(List<string> allNames, List<ClipartCategoryPreviews> previewsList)> CreateClipartDataAsync()
        {
            if (_createClipartDataTask != null)
            {
                return Task.Run(
                    async () =>
                    {
                        (List<string> allNames, List<ClipartCategoryPreviews> previewsList) loaded = await _createClipartDataTask.ConfigureAwait(false);
                        (List<string> allNames, List<ClipartCategoryPreviews> saveList) = loaded;
                        return (allNames, saveList.Select(p => p.Clone()).ToList());
                    }
                );
            }

            // The task is stored as soon as Task.Run returns, so a call made while rendering is
            // still running takes the branch above and awaits this same task.
            _createClipartDataTask = Task.Run(
                async () =>
                {
                    var savedImageInfo = new ClipartPreviewListInfoSerializer(ClipartInfoFilePath);
                    // Fast path: when the saved JSON matches the running version and language,
                    // nothing is drawn and the stored previews are returned as they are.
                    if (HasLatestInfo(savedImageInfo))
                    {
                        // Saved names keep the same order as a fresh run: clipart categories, then
                        // symbol fonts.
                        var savedNames = savedImageInfo.ClipartCategoryNames.Concat(savedImageInfo.SymbolCategoryNames).ToList();
                        return (savedNames, savedImageInfo.PreviewsList);
                    }

                    var list = new List<ClipartCategoryPreviews>();

                    // These four tasks start together. The two preview builders await the two
                    // category loaders through the same static tasks, so each category list is
                    // read only once.
                    var clipartCategoryTask = LoadClipartCategoryAsync();
                    var symbolCategoryTask = LoadSymbolCategoryAsync();
                    var clipartTask = CreateClipartPreviewImagesAsync();
                    var symbolTask = CreateSymbolPreviewImagesAsync();

                    await Task.WhenAll(
                        [
                        clipartCategoryTask,
                        symbolCategoryTask,
                        clipartTask,
                        symbolTask
                        ]
                    ).ConfigureAwait(false);

                    // Clipart rows go first, then symbol rows; the saved file and the returned
                    // list both use this order.
                    list.AddRange(clipartTask.Result);
                    list.AddRange(symbolTask.Result);
                    // Writes the version, language, both name lists and all rows, so that the next
                    // start can take the fast path above.
                    savedImageInfo.Save(CurrentAppVersion!, CurrentLangCode, clipartCategoryTask.Result, symbolCategoryTask.Result, list);

                    var allNames = clipartCategoryTask.Result.Concat(symbolCategoryTask.Result).ToList();
                    return (allNames, list);
                }
            );

            return _createClipartDataTask;
        }

        /// <summary>
        /// Hands the bitmap and a drawing callback to DrawPartItemPreviewGenerator. The callback
        /// receives a canvas, draws one item into it and returns that same canvas.
        /// </summary>
        private static BitmapSource GeneratePreviewImage(Bitmap bitmap, DrawPartItemPreviewGenerator.DrawPartProcess drawPartProcess)
        {
            return DrawPartItemPreviewGenerator.GeneratePreviewImage(in bitmap, drawPartProcess);
        }

        /// <summary>
        /// Reads the symbol font names from the shared ILbx once and caches the task;
        /// CreateSymbolPreviewImagesAsync awaits this same task.
        /// </summary>
        private Task<List<string>> LoadSymbolCategoryAsync()
        {
            if (_loadSymbolCategoryTask != null)
            {
                return _loadSymbolCategoryTask;
            }

            _loadSymbolCategoryTask = Task.Run(() =>
                {
                    return _dedicatedLbx.GetSymbolFontList().ToList();
                }
            );

            return _loadSymbolCategoryTask;
        }

        /// <summary>
        /// Draws every item of every symbol font into a 100 x 100 bitmap and saves each one as a
        /// PNG named after the font and index. The previews are grouped into rows of
        /// _numberOfClipartItemInRow, with each font starting its own rows.
        /// </summary>
        private Task<List<ClipartCategoryPreviews>> CreateSymbolPreviewImagesAsync()
        {
            if (_createSymbolPreviewImagesTask != null)
            {
                return _createSymbolPreviewImagesTask;
            }

            _createSymbolPreviewImagesTask = Task.Run(
                async () =>
                {
                    var symbolPreviews = new List<ClipartCategoryPreviews>();
                    // One symbol object is added per run and reused to size each font and draw all
                    // of its items.
                    var symbolObj = _dedicatedLbx.AddNewObject(ObjectType.Symbol, System.Drawing.Rectangle.Empty, false, false) as ISymbolObj;

                    var fonts = await LoadSymbolCategoryAsync().ConfigureAwait(false);
                    foreach (var fontname in fonts)
                    {
                        List<ISelectableItemPreview> itemPreviews = [];
                        // Indices run from 0 to maxIndex inclusive, so a font has maxIndex + 1
                        // items. A negative maxIndex yields no items and no rows.
                        var maxIndex = symbolObj!.GetMaxIndex(fontname);
                        var numberOfItem = 0;
                        for (int itemIndex = 0; itemIndex <= maxIndex; itemIndex++)
                        {
                            using var bitmap = new Bitmap(100, 100);
                            var bitmapSource = GeneratePreviewImage(
                                bitmap,
                                (IPtCanvas canvas) =>
                                {
                                    symbolObj!.DrawPart(canvas, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), fontname, itemIndex);
                                    return canvas;
                                }
                            );

                            // The file name is the font name plus a four-digit index (index 7
                            // gives "-0007"). It passes through FileUtil.GetValidFileName before
                            // being joined to the SymbolPreviews directory.
                            var saveFilePath = System.IO.Path.Combine(directoryPathService.GetApplicationDataDirPath(SharedDirType.SymbolPreviews), FileUtil.GetValidFileName($"{fontname}-{itemIndex:0000}"));
                            SaveBitmapUtil.SaveBitmapSourceAsPng(bitmapSource, saveFilePath);
                            itemPreviews.Add(new SymbolItemPreview(fontname, itemIndex, saveFilePath));
                            numberOfItem++;
                            // Closes a full row on every fifth item. The last constructor argument
                            // is true only for a font's first row, where numberOfItem equals the
                            // row size. With exactly 5 items this is the only row and nothing is
                            // left to pad.
                            if (numberOfItem % _numberOfClipartItemInRow == 0)
                            {
                                symbolPreviews.Add(new ClipartCategoryPreviews(fontname, itemPreviews, numberOfItem == _numberOfClipartItemInRow));
                                itemPreviews.Clear();
                            }
                        }

                        // Pads a short last row with empty previews. Example: maxIndex 6 gives 7
                        // items, the loop closes one row of 5, and the 2 left over get 3 blanks.
                        // The flag maxIndex < 5 is true only when this padded row is also the
                        // font's first row, as with maxIndex 2.
                        if (itemPreviews.Count > 0)
                        {
                            var emptyItemCount = _numberOfClipartItemInRow - itemPreviews.Count;
                            for (var i = 0; i < emptyItemCount; i++)
                            {
                                itemPreviews.Add(new SymbolItemPreview());
                            }
                            symbolPreviews.Add(new ClipartCategoryPreviews(fontname, itemPreviews, maxIndex < _numberOfClipartItemInRow));
                        }
                    }

                    return symbolPreviews;
                }
            );

            return _createSymbolPreviewImagesTask;
        }

        /// <summary>
        /// Builds the clipart category list: PrinoRa-mode names as they are, followed by
        /// Classic-mode names with a "Classic_" prefix. This lets both modes share one string list,
        /// and a name used by both modes stays distinct.
        /// </summary>
        private Task<List<string>> LoadClipartCategoryAsync()
        {
            if (_loadClipartCategoryTask != null)
            {
                return _loadClipartCategoryTask;
            }

            _loadClipartCategoryTask = Task.Run(() =>
                {
                    var names = new List<string>();
                    var clipartObj = _dedicatedLbx.AddNewObject(ObjectType.Clipart, System.Drawing.Rectangle.Empty, false, false) as IClipartObj;
                    var newClipart = clipartObj!.GetCategoryList(ClipartCategoryMode.PrinoRa).ToList();
                    var classicClipart = clipartObj.GetCategoryList(ClipartCategoryMode.Classic).Select(x => "Classic_" + x).ToList();

                    names.AddRange(newClipart);
                    names.AddRange(classicClipart);

                    return names;
                }
            );

            return _loadClipartCategoryTask;
        }

        /// <summary>
        /// Draws every clipart item into a 224 x 224 bitmap and saves each as a PNG in the
        /// ClipartPreviews directory. Items are grouped into rows of five per category with the
        /// same row and padding rules as the symbol builder.
        /// </summary>
        private Task<List<ClipartCategoryPreviews>> CreateClipartPreviewImagesAsync()
        {
            if (_createClipartCategoryPreviewsTask != null)
            {
                return _createClipartCategoryPreviewsTask;
            }

            _createClipartCategoryPreviewsTask = Task.Run(
                async () =>
                {
                    var clipartPreviews = new List<ClipartCategoryPreviews>();
                    var clipartObj = _dedicatedLbx.AddNewObject(ObjectType.Clipart, System.Drawing.Rectangle.Empty, false, false) as IClipartObj;

                    var loadedCategoryList = await LoadClipartCategoryAsync().ConfigureAwait(false);
                    loadedCategoryList.ForEach(category =>
                    {
                        string categoryForLbx = category;
                        var mode = ClipartCategoryMode.PrinoRa;
                        // Recovers the mode from the prefix added in LoadClipartCategoryAsync,
                        // because the ILbx calls need the bare name together with the mode.
                        if (categoryForLbx.StartsWith("Classic_"))
                        {
                            mode = ClipartCategoryMode.Classic;
                            categoryForLbx = categoryForLbx.Replace("Classic_", "");
                        }

                        List<ISelectableItemPreview> itemPreviews = [];
                        // maxIndex is inclusive here, as with symbols.
                        var maxIndex = clipartObj!.GetMaxIndex(categoryForLbx, mode);
                        var numberOfItem = 0;
                        for (int itemIndex = 0; itemIndex <= maxIndex; itemIndex++)
                        {
                            var bitmap = new Bitmap(224, 224);

                            BitmapSource bitmapSource = GeneratePreviewImage(
                                bitmap,
                                (IPtCanvas canvas) =>
                                {
                                    clipartObj!.DrawPart(canvas, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), categoryForLbx, itemIndex, mode);
                                    return canvas;
                                }
                            );

                            // The file name keeps the prefixed category, so a Classic and a
                            // PrinoRa category with the same bare name write different files.
                            var saveFilePath = System.IO.Path.Combine(directoryPathService.GetApplicationDataDirPath(SharedDirType.ClipartPreviews), FileUtil.GetValidFileName($"{category}-{itemIndex:0000}"));
                            SaveBitmapUtil.SaveBitmapSourceAsPng(bitmapSource, saveFilePath);
                            itemPreviews.Add(new ClipartItemPreview(category, itemIndex, saveFilePath));
                            numberOfItem++;
                            if (numberOfItem % _numberOfClipartItemInRow == 0)
                            {
                                clipartPreviews.Add(new ClipartCategoryPreviews(category, itemPreviews, numberOfItem == _numberOfClipartItemInRow));
                                itemPreviews.Clear();
                            }
                        }

                        if (itemPreviews.Count > 0)
                        {
                            var emptyItemCount = _numberOfClipartItemInRow - itemPreviews.Count;
                            for (var i = 0; i < emptyItemCount; i++)
                            {
                                itemPreviews.Add(new ClipartItemPreview());
                            }
                            // The flag is true only when the category has at most five items, so
                            // this padded row is also its first row.
                            clipartPreviews.Add(new ClipartCategoryPreviews(category, itemPreviews, maxIndex < _numberOfClipartItemInRow));
                        }
                    });

                    return clipartPreviews;
                }
            );

            return _createClipartCategoryPreviewsTask;
        }

        /// <summary>
        /// Sizes the frame bitmap from the category's column count at _scale resolution: three
        /// columns give 384 x 192, two give 608 x 192, and one gives 1280 x 192. The 100 x 100
        /// default is used only for a column value other than these three.
        /// </summary>
        private Bitmap CreateBitmapForCategory(FrameCategoryId category)
        {
            Bitmap bitmap;
            switch (NumberOfColumnsForCategory(category))
            {
                case NumberOfColumns.One:
                    bitmap = new Bitmap(_oneColumnBitmapWidth * _scale, _bitmapHeight * _scale);
                    break;
                case NumberOfColumns.Two:
                    bitmap = new Bitmap(_twoColumnBitmapWidth * _scale, _bitmapHeight * _scale);
                    break;
                case NumberOfColumns.Three:
                    bitmap = new Bitmap(_threeColumnBitmapWidth * _scale, _bitmapHeight * _scale);
                    break;
                default:
                    bitmap = new Bitmap(100, 100);
                    break;
            }
            return bitmap;
        }

        /// <summary>
        /// Unscaled display width for the category's rows, passed together with _bitmapHeight to
        /// FrameCategoryPreviews. It equals the bitmap width divided by _scale; for example, 384
        /// gives 48.
        /// </summary>
        private int BitmapWidthForCategory(FrameCategoryId category)
        {
            int width;
            switch (NumberOfColumnsForCategory(category))
            {
                case NumberOfColumns.One:
                    width = _oneColumnBitmapWidth;
                    break;
                case NumberOfColumns.Two:
                    width = _twoColumnBitmapWidth;
                    break;
                case NumberOfColumns.Three:
                    width = _threeColumnBitmapWidth;
                    break;
                default:
                    width = _twoColumnBitmapWidth;
                    break;
            }

            return width;
        }

        /// <summary>
        /// Basic, Thin and Thick use three columns and Special5 uses one. The other Special
        /// categories, and any unlisted value, use two.
        /// </summary>
        private NumberOfColumns NumberOfColumnsForCategory(FrameCategoryId category)
        {
            NumberOfColumns numberOfColumns;
            switch (category)
            {
                case FrameCategoryId.Basic:
                    numberOfColumns = NumberOfColumns.Three;
                    break;
                case FrameCategoryId.Thin:
                    numberOfColumns = NumberOfColumns.Three;
                    break;
                case FrameCategoryId.Thick:
                    numberOfColumns = NumberOfColumns.Three;
                    break;
                case FrameCategoryId.Special:
                    numberOfColumns = NumberOfColumns.Two;
                    break;
                case FrameCategoryId.Special2:
                    numberOfColumns = NumberOfColumns.Two;
                    break;
                case FrameCategoryId.Special3:
                    numberOfColumns = NumberOfColumns.Two;
                    break;
                case FrameCategoryId.Special4:
                    numberOfColumns = NumberOfColumns.Two;
                    break;
                case FrameCategoryId.Special5:
                    numberOfColumns = NumberOfColumns.One;
                    break;
                case FrameCategoryId.Special6:
                    numberOfColumns = NumberOfColumns.Two;
                    break;
                default:
                    numberOfColumns = NumberOfColumns.Two;
                    break;
            }

            return numberOfColumns;
        }

        private string FrameInfoFilePath => System.IO.Path.Combine(directoryPathService.GetApplicationDataDirPath(SharedDirType.FramePreviews), FrameInfoFileName);

        /// <summary>
        /// Returns the frame preview rows using the same pattern as CreateClipartDataAsync. The
        /// first caller gets the stored task, later callers get a list built from Clone() of each
        /// row, and the saved frame info file is used when it matches the running version and
        /// language.
        /// </summary>
        public Task<List<FrameCategoryPreviews>> CreateFrameDataAsync()
        {
            if (_createFrameDataTask != null)
            {
                return Task.Run(
                    async () =>
                    {
                        List<FrameCategoryPreviews> list = await _createFrameDataTask.ConfigureAwait(false);
                        return list.Select(p => p.Clone()).ToList();
                    }
                );
            }

            _createFrameDataTask = Task.Run(
                async () =>
                {
                    var savedImageInfo = new FramePreviewListInfoSerializer(FrameInfoFilePath);
                    if (HasLatestInfo(savedImageInfo))
                    {
                        return savedImageInfo.PreviewsList;
                    }

                    var list = new List<FrameCategoryPreviews>();
                    var loadedFramePreviews = await CreateFramePreviewImagesAsync().ConfigureAwait(false);
                    list.AddRange(loadedFramePreviews);
                    // Saves FrameCategoryList along with the rows, so the file records which
                    // categories it was built from.
                    savedImageInfo.Save(CurrentAppVersion!, CurrentLangCode, FrameCategoryList, list);

                    return list;
                }
            );

            return _createFrameDataTask;
        }

        /// <summary>
        /// Draws each item of every category in FrameCategoryList and saves the PNGs to
        /// FramePreviews. Items are grouped into rows whose size is the category's column count
        /// rather than a fixed five.
        /// </summary>
        private Task<List<FrameCategoryPreviews>> CreateFramePreviewImagesAsync()
        {
            if (_createFramePreviewsTask != null)
            {
                return _createFramePreviewsTask;
            }

            _createFramePreviewsTask = Task.Run(
                () =>
                {
                    var framePreviews = new List<FrameCategoryPreviews>();
                    var frameObj = _dedicatedLbx.AddNewObject(ObjectType.Frame, System.Drawing.Rectangle.Empty, false, false) as IFrameObj;

                    FrameCategoryList.ForEach(category =>
                    {
                        // The column count doubles as the row size. Example: a two-column category
                        // with 5 items forms two full rows of 2, then a last row of 1 padded with
                        // one empty preview.
                        var numberOfColumns = (int)NumberOfColumnsForCategory(category);
                        List<FrameItemPreview> itemPreviews = [];
                        var ptCategory = FrameCategoryEnumUtil.ToPtFrameCategory(category);
                        // Frame lookups use the category as converted by
                        // FrameCategoryEnumUtil.ToPtFrameCategory, while file names and row titles
                        // use the app's own FrameCategoryId.
                        var maxIndex = frameObj!.GetMaxIndex(ptCategory);
                        var numberOfItem = 0;
                        for (int itemIndex = 0; itemIndex <= maxIndex; itemIndex++)
                        {
                            // The bitmap size depends on the category, and each item is drawn into
                            // the full rectangle of a new bitmap that is disposed at the end of
                            // the iteration.
                            using var bitmap = CreateBitmapForCategory(category);

                            var bitmapSource = GeneratePreviewImage(
                                bitmap,
                                (IPtCanvas canvas) =>
                                {
                                    frameObj!.DrawPart(canvas, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ptCategory, itemIndex);
                                    return canvas;
                                }
                            );

                            var saveFilePath = System.IO.Path.Combine(directoryPathService.GetApplicationDataDirPath(SharedDirType.FramePreviews), FileUtil.GetValidFileName($"{category}-{itemIndex:0000}"));
                            SaveBitmapUtil.SaveBitmapSourceAsPng(bitmapSource, saveFilePath);
                            itemPreviews.Add(new FrameItemPreview(category, itemIndex, saveFilePath));
                            numberOfItem++;
                            if (numberOfItem % numberOfColumns == 0)
                            {
                                // The row title comes from ToUIString. The width and height passed
                                // are display sizes, not the scaled bitmap size, and the last
                                // argument marks the category's first row.
                                framePreviews.Add(new FrameCategoryPreviews(category.ToUIString(), itemPreviews, BitmapWidthForCategory(category), _bitmapHeight, numberOfItem == numberOfColumns));
                                itemPreviews.Clear();
                            }
                        }

                        if (itemPreviews.Count > 0)
                        {
                            var emptyItemCount = numberOfColumns - itemPreviews.Count;
                            for (var i = 0; i < emptyItemCount; i++)
                            {
                                itemPreviews.Add(new FrameItemPreview());
                            }
                            // The flag maxIndex < numberOfColumns is true only when the whole
                            // category fits in one row. A one-column Special5 row is always full,
                            // so this branch never runs for it.
                            framePreviews.Add(new FrameCategoryPreviews(category.ToUIString(), itemPreviews, BitmapWidthForCategory(category), _bitmapHeight, maxIndex < numberOfColumns));
                        }
                    });

                    return framePreviews;
                }
            );

            return _createFramePreviewsTask;
        }
    }
}
