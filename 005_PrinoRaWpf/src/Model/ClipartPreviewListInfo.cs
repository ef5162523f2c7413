/*
 * Converts between the app's clipart preview objects and plain settable classes that a JSON
 * serializer can write and read back. Import flattens each category row and its item previews into
 * these classes. Export rebuilds the preview objects, recomputing each row's head flag rather than
 * storing it, and restores each item's concrete type from a text tag.
 */
using System.Collections.Generic;
using PrinoRa.Wpf.Model.DisplayModel;
using System.Linq;

namespace PrinoRa.Wpf.Model;

public class ClipartPreviewListInfo
{
    public string? AppVersionWhenCreated { get; set; }
    public string? LanguageCodeWhenCreated { get; set; }
    public List<string>? ClipartCategoryNameList { get; set; }
    public List<string>? SymbolCategoryNameList { get; set; }
    public List<ClipartPreviewRowInfo>? Rows { get; set; }

    /// <summary>
    /// Leaves the version, the language and both category name lists unset, so the caller fills
    /// them in before saving.
    /// </summary>
    public static ClipartPreviewListInfo Import(List<ClipartCategoryPreviews> previewsList)
    {
        return new ClipartPreviewListInfo
        {
            AppVersionWhenCreated = "",
            LanguageCodeWhenCreated = "",
            ClipartCategoryNameList = null,
            SymbolCategoryNameList = null,
            Rows = previewsList
                .Select(x => ClipartPreviewRowInfo.Import(x))
                .ToList(),
        };
    }

    public List<ClipartCategoryPreviews> Export()
    {
        var result = new List<ClipartCategoryPreviews>();
        // Starts empty, so the first row counts as a head unless its own category name is empty.
        // For rows named A, A, B the head flags come out true, false, true.
        var previousCategoryName = "";
        // Rows must be set before Export is called, because the null-forgiving operator does not
        // guard against null.
        foreach (var row in Rows!)
        {
            var isHead = row.CategoryName != previousCategoryName;
            var previews = row.Export(isHead).ClipartItemPreviews;
            previousCategoryName = row.CategoryName;
            result.Add(new ClipartCategoryPreviews(row.CategoryName!, previews, isHead));
        }
        return result;
    }
}

public class ClipartPreviewRowInfo
{
    public string? CategoryName { get; set; }
    public List<ClipartPreviewInfo>? Previews { get; set; }

    public static ClipartPreviewRowInfo Import(ClipartCategoryPreviews previews)
    {
        return new ClipartPreviewRowInfo
        {
            CategoryName = previews.CategoryName,
            Previews = previews.ClipartItemPreviews
                .Select(x => ClipartPreviewInfo.Import(x))
                .ToList(),
        };
    }

    public ClipartCategoryPreviews Export(bool isHead)
    {
        return new ClipartCategoryPreviews(CategoryName!,
            Previews!.Select(x => x.Export()).ToList(), isHead
        );
    }
}

public class ClipartPreviewInfo
{
    public string? CategoryName { get; set; }
    public int Index { get; set; }
    public string? PreviewImagePath { get; set; }
    public string? Notes { get; set; }

    /// <summary>
    /// Notes tags the concrete preview type so Export can recreate it; a preview of any other type
    /// keeps Notes null.
    /// </summary>
    public static ClipartPreviewInfo Import(ISelectableItemPreview preview)
    {
        var item = new ClipartPreviewInfo
        {
            CategoryName = preview.CategoryName,
            Index = preview.Index,
            PreviewImagePath = preview.PreviewImagePath,
        };
        if (preview is ClipartItemPreview)
        {
            item.Notes = "Clipart";
        }
        else if (preview is SymbolItemPreview)
        {
            item.Notes = "Symbol";
        }
        return item;
    }

    /// <summary>
    /// Any Notes value other than the two tags yields null, so an exported row can contain null
    /// entries.
    /// </summary>
    public ISelectableItemPreview? Export()
    {
        switch (Notes)
        {
            case "Clipart":
                return new ClipartItemPreview(CategoryName!, Index, PreviewImagePath!);
            case "Symbol":
                return new SymbolItemPreview(CategoryName!, Index, PreviewImagePath!);
            default:
                return null;
        }
    }
}
