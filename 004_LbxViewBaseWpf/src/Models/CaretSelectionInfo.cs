/*
 * Holds a caret index plus a selection given as start and length. Value equality covers all three
 * numbers, so two instances describing the same range compare equal. The comparer hands that same
 * equality to collections that take an IEqualityComparer.
 */
using System.Diagnostics.CodeAnalysis;

namespace LbxViewBase.Wpf.Models;

public class CaretSelectionInfo : IEquatable<CaretSelectionInfo>
{
    public int CaretIndex { get; set; }
    public int SelectionStart { get; set; }
    public int SelectionLength { get; set; }

    public CaretSelectionInfo(int caretIndex, int selectionStart, int selectionLength)
    {
        CaretIndex = caretIndex;
        SelectionStart = selectionStart;
        SelectionLength = selectionLength;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as CaretSelectionInfo);
    }

    public bool Equals(CaretSelectionInfo? other)
    {
        return other is not null &&
               CaretIndex == other.CaretIndex &&
               SelectionStart == other.SelectionStart &&
               SelectionLength == other.SelectionLength;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(CaretIndex, SelectionStart, SelectionLength);
    }

    /// <summary>
    /// Two nulls are equal and a null never equals a non-null; otherwise the three fields decide.
    /// </summary>
    public static bool operator ==(CaretSelectionInfo? lhs, CaretSelectionInfo? rhs)
    {
        if (lhs is null) return rhs is null;
        return lhs.Equals(rhs);
    }

    public static bool operator !=(CaretSelectionInfo? lhs, CaretSelectionInfo? rhs) => !(lhs == rhs);
}

public class CaretSelectionInfoComparer : IEqualityComparer<CaretSelectionInfo>
{
    public bool Equals([AllowNull] CaretSelectionInfo x, [AllowNull] CaretSelectionInfo y)
    {
        // When x is null the result is whether y is also null; otherwise x's value equality
        // decides, which returns false for a null y.
        return x?.Equals(y) ?? y == null;
    }

    public int GetHashCode([DisallowNull] CaretSelectionInfo obj)
    {
       return obj.GetHashCode();
    }
}
