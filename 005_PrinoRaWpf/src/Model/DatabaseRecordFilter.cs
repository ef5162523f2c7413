using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Pure filtering logic for the database record window search and per-column filter
/// conditions. It is a stateless, WPF-free static class so the
/// matching rules are unit-testable in isolation from the window/view-model.
/// </summary>
public static class DatabaseRecordFilter
{
    /// <summary>
    /// Classifies a DataTable column as numeric or text using this rule: numeric when the
    /// DataType is an integer/float type, or when it is a text column whose
    /// non-empty values ALL parse as numbers; otherwise text.
    /// </summary>
    public static FilterColumnType DetectColumnType(DataColumn column)
    {
        var type = column.DataType;

        if (type == typeof(int) || type == typeof(long) || type == typeof(short) ||
            type == typeof(byte) || type == typeof(uint) || type == typeof(ulong) ||
            type == typeof(ushort) ||
            type == typeof(double) || type == typeof(float) || type == typeof(decimal))
        {
            return FilterColumnType.Numeric;
        }

        // Text columns are classified by scanning every row, so the cost grows with table size on
        // each call.
        if (type == typeof(string) && column.Table != null)
        {
            var nonEmpty = 0;
            foreach (DataRow row in column.Table.Rows)
            {
                var text = row[column] as string;
                if (string.IsNullOrWhiteSpace(text))
                {
                    continue;
                }
                nonEmpty++;
                // Only when every value is numeric is the column considered numeric.
                if (!TryParseNumber(text, out _))
                {
                    // A single non-numeric non-empty cell makes the whole column text, e.g. "1",
                    // "2", "x" gives Text.
                    return FilterColumnType.Text;
                }
            }

            // A column whose values are all blank, or a table with no rows, stays Text rather than
            // Numeric.
            if (nonEmpty > 0)
            {
                return FilterColumnType.Numeric;
            }
        }

        return FilterColumnType.Text;
    }

    /// <summary>
    /// True when the row's cells in the searchable columns match the search text.
    /// Empty search text shows every row.
    /// </summary>
    public static bool MatchesSearch(
        DataRow row,
        string? searchText,
        IReadOnlyList<string> searchableColumns,
        bool caseSensitive = false,
        bool exactMatch = false)
    {
        if (string.IsNullOrEmpty(searchText))
        {
            return true;
        }

        // A row matches when any one searchable column matches, so columns are OR-ed; an empty
        // column list matches nothing for a non-empty search.
        foreach (var columnName in searchableColumns)
        {
            if (MatchesCell(CellText(row, columnName), searchText, caseSensitive, exactMatch))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the given text matches the search text. Exact match requires equality; otherwise
    /// the text merely has to contain the search text. Empty search text never matches (the view
    /// shows every row for an empty search via <see cref="MatchesSearch"/>, which is expected to
    /// be checked first).
    /// </summary>
    public static bool MatchesCell(string? cellText, string? searchText, bool caseSensitive, bool exactMatch)
    {
        if (string.IsNullOrEmpty(searchText))
        {
            return false;
        }

        var text = cellText ?? "";
        // Ordinal comparison ignores culture, so case folding is per character with no
        // culture-specific casing rules.
        var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        return exactMatch
            ? text.Equals(searchText, comparison)
            : text.IndexOf(searchText, comparison) >= 0;
    }

    /// <summary>
    /// True when the row satisfies every enabled filter condition. A disabled condition is ignored
    /// entirely (it constrains nothing, not even the presence of its column).
    /// </summary>
    public static bool MatchesFilters(DataRow row, IReadOnlyList<ColumnFilterCondition>? conditions)
    {
        if (conditions == null)
        {
            return true;
        }

        foreach (var condition in conditions)
        {
            // Conditions with no column name or no value are skipped, so an unfinished condition
            // row never hides records.
            if (!IsEnabled(condition))
            {
                continue;
            }
            // Enabled conditions are AND-ed: the first failing one rejects the row.
            if (!MatchesCondition(row, condition))
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsEnabled(ColumnFilterCondition? condition)
    {
        return condition != null && !string.IsNullOrEmpty(condition.ColumnName) && !string.IsNullOrEmpty(condition.FilterValue);
    }

    private static bool MatchesCondition(DataRow row, ColumnFilterCondition condition)
    {
        // A condition naming a column absent from the table rejects every row instead of throwing.
        if (!row.Table.Columns.Contains(condition.ColumnName))
        {
            return false;
        }

        var cellText = CellText(row, condition.ColumnName);

        if (condition.FilterColumnType == FilterColumnType.Numeric)
        {
            // Blank or non-numeric cells fail every numeric operator, NotEqual included, so they
            // drop out whenever a numeric condition is active.
            if (!TryParseNumber(cellText, out var cellValue) || !TryParseNumber(condition.FilterValue, out var condValue))
            {
                return false;
            }
            return condition.NumericOperator switch
            {
                NumericFilterOperator.Equal => cellValue == condValue,
                NumericFilterOperator.NotEqual => cellValue != condValue,
                NumericFilterOperator.GreaterThan => cellValue > condValue,
                NumericFilterOperator.GreaterThanOrEqual => cellValue >= condValue,
                NumericFilterOperator.LessThan => cellValue < condValue,
                NumericFilterOperator.LessThanOrEqual => cellValue <= condValue,
                _ => false,
            };
        }

        // Text comparisons are case-insensitive; no wildcards beyond the word itself.
        var condValueText = condition.FilterValue;
        // Because cellText is never null, negated operators match blank cells, e.g. NotContains
        // "a" keeps an empty cell.
        return condition.TextOperator switch
        {
            TextFilterOperator.Equals => cellText.Equals(condValueText, StringComparison.OrdinalIgnoreCase),
            TextFilterOperator.NotEquals => !cellText.Equals(condValueText, StringComparison.OrdinalIgnoreCase),
            TextFilterOperator.StartsWith => cellText.StartsWith(condValueText, StringComparison.OrdinalIgnoreCase),
            TextFilterOperator.NotStartsWith => !cellText.StartsWith(condValueText, StringComparison.OrdinalIgnoreCase),
            TextFilterOperator.EndsWith => cellText.EndsWith(condValueText, StringComparison.OrdinalIgnoreCase),
            TextFilterOperator.NotEndsWith => !cellText.EndsWith(condValueText, StringComparison.OrdinalIgnoreCase),
            TextFilterOperator.Contains => cellText.IndexOf(condValueText, StringComparison.OrdinalIgnoreCase) >= 0,
            TextFilterOperator.NotContains => cellText.IndexOf(condValueText, StringComparison.OrdinalIgnoreCase) < 0,
            _ => false,
        };
    }

    private static string CellText(DataRow row, string columnName)
    {
        var value = row[columnName];
        // DBNull and null become "", so blank cells compare as empty text rather than failing the
        // comparison.
        return value != null && value != DBNull.Value ? value.ToString()! : "";
    }

    /// <summary>
    /// Invariant-culture number parser. Returns false for
    /// non-numeric text so such cells never match a numeric condition.
    /// </summary>
    private static bool TryParseNumber(string? text, out double value)
    {
        // NumberStyles.Any accepts thousands separators, currency symbols and parentheses, so
        // "1,000" parses as 1000 and "(5)" as -5 under the invariant culture.
        return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
    }
}
