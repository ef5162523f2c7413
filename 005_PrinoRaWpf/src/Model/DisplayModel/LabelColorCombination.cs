/*
 * Ink, optional second ink and paper colors shown under one name, with equality decided by the
 * colors alone.
 */
using System;
using LibLbx;

namespace PrinoRa.Wpf.Model.DisplayModel;

public class LabelColorCombination
{
    public LabelColor InkColor { get; }
    public LabelColor MultiInkColor { get; }
    public LabelColor PaperColor { get; }
    public string DisplayName { get; }
    public LabelColorCombination(LabelColor ink, LabelColor paper, string displayName, LabelColor multiInkColor = null)
    {
        InkColor = ink;
        MultiInkColor = multiInkColor;
        PaperColor = paper;
        DisplayName = displayName;
    }

    public override string ToString() => DisplayName;

    public override bool Equals(object obj) => Equals(obj as LabelColorCombination);

    /// <summary>
    /// DisplayName is ignored. Colors are compared through PtemctService.IsSameColor, and the
    /// second ink may be null on either side. InkColor and PaperColor must be set on both objects.
    /// </summary>
    public bool Equals(LabelColorCombination other)
    {
        return other != null &&
               PtemctService.IsSameColor(InkColor.Color, other.InkColor.Color) &&
               PtemctService.IsSameColor(MultiInkColor?.Color, other.MultiInkColor?.Color) &&
               PtemctService.IsSameColor(PaperColor.Color, other.PaperColor.Color);
    }

    /// <summary>
    /// Hashes the exact ARGB values, and a missing color hashes as null.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(InkColor?.Color.ToArgb(), MultiInkColor?.Color.ToArgb(), PaperColor?.Color.ToArgb());

    public static bool operator ==(LabelColorCombination lhs, LabelColorCombination rhs)
    {
        // Two nulls are equal, and a null left side never equals an object.
        if (lhs is null) return rhs is null;

        return lhs.Equals(rhs);
    }

    public static bool operator !=(LabelColorCombination lhs, LabelColorCombination rhs) => !(lhs == rhs);
}
