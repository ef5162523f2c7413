/*
 * Holds the category name and index chosen for a clipart or a symbol, with clipart also carrying a
 * Mode; two values are equal when name and index match, whatever their concrete type or Mode.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using LibLbx;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

public abstract class PtSelectableObjectProperty : BindableBase, IEquatable<PtSelectableObjectProperty>
{
    public string CategoryName { get; set; }
    public int Index { get; set; }
    public bool Equals([AllowNull] PtSelectableObjectProperty other)
    {
        if (other == null) { return false; }
        return CategoryName == other.CategoryName && Index == other.Index;
    }
    public override bool Equals(object? obj) => Equals(obj as PtSelectableObjectProperty);

    /// <summary>
    /// The hash uses the same two values as Equals, so equal instances hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(CategoryName, Index);
}

public class PtClipartProperty : PtSelectableObjectProperty
{
    public ClipartCategoryMode Mode;

    public PtClipartProperty(){}

    /// <summary>
    /// The copy constructors copy every stored value, including Mode for clipart.
    /// </summary>
    public PtClipartProperty(PtClipartProperty original)
    {
        CategoryName =  original.CategoryName;
        Index = original.Index;
        Mode = original.Mode;
    }
}

public class PtSymbolProperty : PtSelectableObjectProperty
{
    public PtSymbolProperty(){}
    public PtSymbolProperty(PtSymbolProperty original)
    {
        CategoryName = original.CategoryName;
        Index = original.Index;
    }
}
