using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Utils;

/// <summary>
/// Rules for the check column of the database view. Record numbers are table row indexes.
/// </summary>
public static class RecordCheckPolicy
{
    /// <summary>
    /// A header click with any visible row checked clears the visible rows; with none checked it
    /// checks them all. Checks on hidden rows are kept either way.
    /// </summary>
    public static IReadOnlyCollection<int> GetCheckedAfterHeaderClick(IEnumerable<int> checkedRecordNumbers, IReadOnlyCollection<int> visibleRecordNumbers)
    {
        var current = checkedRecordNumbers?.ToList() ?? [];
        return visibleRecordNumbers.Any(current.Contains)
            ? current.Except(visibleRecordNumbers).ToList()
            : current.Union(visibleRecordNumbers).OrderBy(x => x).ToList();
    }

    /// <summary>Checks (or clears) the given rows, leaving the others as they are.</summary>
    public static IReadOnlyCollection<int> GetCheckedAfterMark(IEnumerable<int> checkedRecordNumbers, IEnumerable<int> recordNumbers, bool isOn)
    {
        var current = checkedRecordNumbers?.ToList() ?? [];
        return isOn
            ? current.Union(recordNumbers).OrderBy(x => x).ToList()
            : current.Except(recordNumbers).ToList();
    }

    /// <summary>True when every row is checked, false when none is, null (the dash) in between.</summary>
    public static bool? GetHeaderState(IEnumerable<int> checkedRecordNumbers, int totalCount)
    {
        int count = checkedRecordNumbers?.Distinct().Count() ?? 0;
        if (count == 0 || totalCount == 0)
        {
            return false;
        }
        return count >= totalCount ? true : null;
    }
}
