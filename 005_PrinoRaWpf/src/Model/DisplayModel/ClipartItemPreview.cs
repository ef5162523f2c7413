
/*
 * Clipart thumbnail entry that can be selected and exported as a clipart object property. An entry
 * without an image path is invisible, and the parameterless constructor builds such a blank filler
 * with index -1.
 */
namespace PrinoRa.Wpf.Model.DisplayModel;

public class ClipartItemPreview : SelectableBase, ISelectableItemPreview
{
    public string CategoryName { get; }
    public int Index { get; }

    public string PreviewImagePath { get; }

    public bool IsVisible { get; } = true;

    public ClipartItemPreview(string categoryName, int index, string imagePath)
    {
        IsVisible = !string.IsNullOrEmpty(imagePath);
        CategoryName = categoryName;
        Index = index;
        PreviewImagePath = imagePath;
    }

    public ClipartItemPreview()
    {
        IsVisible = false;
        CategoryName = "";
        Index = -1;
        PreviewImagePath = null;
    }

    /// <summary>
    /// "Classic_Animals" gives Classic mode; any other name, including the filler's "", gives the
    /// other mode.
    /// </summary>
    public PtSelectableObjectProperty ExportToObjectProperty() => new PtClipartProperty
    {
        CategoryName = CategoryName,
        Index = Index,
        Mode = CategoryName.StartsWith("Classic_") ? LibLbx.ClipartCategoryMode.Classic : LibLbx.ClipartCategoryMode.PrinoRa
    };

    /// <summary>
    /// Selection state is not copied, so the clone starts unselected.
    /// </summary>
    public ISelectableItemPreview Clone() => new ClipartItemPreview(CategoryName, Index, PreviewImagePath);
}
