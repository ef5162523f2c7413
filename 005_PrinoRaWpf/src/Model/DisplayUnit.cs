/*
 * Represents a display unit, millimetres or inches, as a value-like object that wraps a private
 * enum. The Mm and Inch properties create a new instance on every access. Comparisons therefore
 * rely on the value equality and operators, which compare the wrapped enum rather than references.
 */
using System;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Unit in which coordinates and widths are displayed on the UI.
/// </summary>
public class DisplayUnit : IEquatable<DisplayUnit>
{
    private enum Unit
    {
        Mm,
        Inch
    }

    private readonly Unit _unit;

    public static DisplayUnit Mm => new(Unit.Mm);

    public static DisplayUnit Inch => new(Unit.Inch);

    private DisplayUnit(Unit unit) => _unit = unit;

    public override string ToString() => _unit switch
    {
        Unit.Mm => "mm",
        Unit.Inch => "in.",
        _ => throw new NotSupportedException(),
    };

    public bool Equals(DisplayUnit? other) => other is not null && _unit == other._unit;

    public override bool Equals(object? obj) => Equals(obj as DisplayUnit);

    public override int GetHashCode() => _unit.GetHashCode();

    public static bool operator ==(DisplayUnit lh, DisplayUnit rh)
    {
        if (ReferenceEquals(lh, rh)) return true;
        // Past the reference check, at most one operand is null, so the two units differ.
        if (lh is null || rh is null) return false;
        return lh._unit == rh._unit;
    }
    public static bool operator !=(DisplayUnit lh, DisplayUnit rh) => !(lh == rh);
}
