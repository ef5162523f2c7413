/*
 * Symbol thumbnail entry for a font that can be selected and exported as a symbol property with
 * the font name and index. An entry without an image path is invisible, and the parameterless
 * constructor builds a blank filler with index -1.
 */
using PrinoRa.Wpf.Utils;
using Prism.Mvvm;
using System.Runtime.CompilerServices;

namespace PrinoRa.Wpf.Model.DisplayModel;

public class SymbolItemPreview : BindableBase, ISelectableItemPreview
{
    private bool _isSelected;
    public string CategoryName { get; }
    public int Index { get; }

    public string PreviewImagePath { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsVisible { get; } = true;

    public SymbolItemPreview(string fontName, int index, string imagePath)
    {
        IsVisible = !string.IsNullOrEmpty(imagePath);
        // The font name is kept as the category name.
        CategoryName = fontName;
        Index = index;
        PreviewImagePath = imagePath;
    }

    public SymbolItemPreview()
    {
        IsVisible = false;
        CategoryName = "";
        Index = -1;
        PreviewImagePath = null;
    }

    public PtSelectableObjectProperty ExportToObjectProperty() => new PtSymbolProperty
    {
        CategoryName = CategoryName,
        Index = Index
    };

    /// <summary>
    /// Selection is not copied, so the clone starts unselected.
    /// </summary>
    public ISelectableItemPreview Clone() => new SymbolItemPreview(CategoryName, Index, PreviewImagePath);
}
