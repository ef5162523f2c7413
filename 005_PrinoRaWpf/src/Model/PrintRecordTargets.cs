/*
 * Chooses which visible record numbers to print for a print mode and compares checked records with
 * the visible set. The lists hold record numbers, while range bounds are 1-based positions within
 * the visible list.
 */
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.Model;

public static class PrintRecordTargets
{
    public static int[] GetVisibleTargetRecordIndices(PrintRecordMode mode, IReadOnlyList<int> visibleRecordNumbers, IReadOnlyList<int> checkedRecordNumbers, int rangeStart, int rangeEnd)
    {
        if (visibleRecordNumbers is null || visibleRecordNumbers.Count == 0)
            return [];

        switch (mode)
        {
            case PrintRecordMode.Range:
                var validStart = Math.Max(1, rangeStart);
                var validEnd = Math.Min(visibleRecordNumbers.Count, rangeEnd);
                if(validEnd < validStart)
                    return [];

                // Example: visible [3,7,9,12], range 2 to 10 gives validStart 2 and validEnd 4, so
                // Skip(1).Take(3) returns [7,9,12].
                return [.. visibleRecordNumbers.Skip(validStart - 1).Take((validEnd - validStart) + 1)];

            case PrintRecordMode.MarkedRecordsIncludingHidden:
            case PrintRecordMode.MarkedRecordsExcludingHidden:
                var visibleSet = new HashSet<int>(visibleRecordNumbers);
                // Both marked modes return the visible checked numbers in checked order;
                // duplicates in the checked list are kept.
                return [.. (checkedRecordNumbers ?? []).Where(visibleSet.Contains)];

            case PrintRecordMode.All:
            default:
                return [.. visibleRecordNumbers];
        }
    }

    public static int CountVisibleMarkedRecords(IReadOnlyList<int> checkedRecordNumbers, IReadOnlyList<int> visibleRecordNumbers)
    {
        if (checkedRecordNumbers is null || checkedRecordNumbers.Count == 0)
            return 0;

        var visibleSet = new HashSet<int>(visibleRecordNumbers ?? []);
        // A checked number listed twice is counted twice.
        return checkedRecordNumbers.Count(visibleSet.Contains);
    }

    public static bool HasHiddenMarkedRecords(IReadOnlyList<int> checkedRecordNumbers, IReadOnlyList<int> visibleRecordNumbers)
    {
        if (checkedRecordNumbers is null || checkedRecordNumbers.Count == 0)
            return false;

        var visibleSet = new HashSet<int>(visibleRecordNumbers ?? []);
        // True when some checked number is not visible; a null visible list makes every checked
        // number hidden.
        return checkedRecordNumbers.Any(recordNumber => !visibleSet.Contains(recordNumber));
    }
}
