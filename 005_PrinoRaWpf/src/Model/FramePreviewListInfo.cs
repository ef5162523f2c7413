/*
 * Maps preview rows for frame categories to and from plain JSON-serializable classes, at three
 * levels: list, row per category and one entry per frame item. Import copies fields into the
 * storage shapes and Export rebuilds the display objects. The head flag of each row is not stored;
 * Export derives it from whether a row's category name differs from the previous row's.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using PrinoRa.Wpf.Model.DisplayModel;

namespace PrinoRa.Wpf.Model;

public class FramePreviewListInfo
{
    public string AppVersionWhenCreated { get; set; }
    public string LanguageCodeWhenCreated { get; set; }
    public List<string> FrameCategoryNameList { get; set; }
    public List<FramePreviewRowInfo> Rows { get; set; }

    /// <summary>
    /// Version, language and category names are left blank here; the caller fills them in after
    /// import.
    /// </summary>
    public static FramePreviewListInfo Import(List<FrameCategoryPreviews> previewsList)
    {
        return new FramePreviewListInfo
        {
            AppVersionWhenCreated = "",
            LanguageCodeWhenCreated = "",
            FrameCategoryNameList = null,
            Rows = previewsList.Select(x => FramePreviewRowInfo.Import(x)).ToList()
        };
    }
    public List<FrameCategoryPreviews> Export()
    {
        List<FrameCategoryPreviews> list = [];
        string cur = "";
        foreach (var p in Rows)
        {
            // Only consecutive rows are compared. Example: categories A, A, B give heads true,
            // false, true, while A, B, A give true for all three.
            bool isHead = p.CategoryName != cur;
            var itemPreviewList = p.Export(isHead).FrameItemPreviews;
            cur = p.CategoryName;
            list.Add(new FrameCategoryPreviews(p.CategoryName, itemPreviewList, p.BitmapWidth, p.BitmapHeight, isHead));
        }
        return list;
    }
}
public class FramePreviewRowInfo
{
    public string CategoryName { get; set; }
    public List<FramePreviewInfo> Previews { get; set; }
    public int BitmapWidth { get; set; }
    public int BitmapHeight { get; set; }

    public static FramePreviewRowInfo Import(FrameCategoryPreviews previews)
    {
        return new FramePreviewRowInfo
        {
            CategoryName = previews.CategoryName,
            Previews = previews.FrameItemPreviews.Select(x => FramePreviewInfo.Import(x)).ToList(),
            BitmapWidth = previews.BitmapWidth,
            BitmapHeight = previews.BitmapHeight
        };
    }
    public FrameCategoryPreviews Export(bool isHead)
    {
        return new(CategoryName, Previews.Select(x => x.Export()).ToList(), BitmapWidth, BitmapHeight, isHead);
    }
}

public class FramePreviewInfo
{
    /// <summary>
    /// The category id is written by name, so reordering the enum's numeric values does not break
    /// stored files.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public FrameCategoryId CategoryId { get; set; }
    public int Index { get; set; }
    public string PreviewImagePath { get; set; }

    public static FramePreviewInfo Import(FrameItemPreview preview)
    {
        return new FramePreviewInfo
        {
            CategoryId = preview.CategoryId,
            Index = preview.Index,
            PreviewImagePath = preview.PreviewImagePath
        };
    }
    public FrameItemPreview Export()
    {
        return new(CategoryId, Index, PreviewImagePath);
    }
}
