using System.Data;
using System.Linq;
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Model of the serial numbering dialog of the database editor: the text of the current cell, up to
/// two character ranges of it to number, and the table of cells (from the current cell to the
/// right and downwards) that the result is written to.
/// </summary>
/// <remarks>
/// A range is (start, length) as the dialog's text boxes give it; a length of 0 means no range.
/// </remarks>
public class SerializeProperty : BindableBase
{
    private string _initialText = "";
    /// <summary>
    /// 連番の元となるテキスト(選択中のセルの値)
    /// </summary>
    public string InitialText
    {
        get => _initialText;
        private set => SetProperty(ref _initialText, value);
    }

    private (int Start, int End) _range1;
    public (int Start, int End) Range1
    {
        get => _range1;
        set => SetProperty(ref _range1, value);
    }

    private (int Start, int End) _range2;
    public (int Start, int End) Range2
    {
        get => _range2;
        set => SetProperty(ref _range2, value);
    }

    private DataTable _dataTable = new();
    /// <summary>
    /// Cells from the current cell to the end of the database, the current cell first; empty cells
    /// leave the database unchanged when the result is pasted.
    /// </summary>
    public DataTable DataTable
    {
        get => _dataTable;
        private set => SetProperty(ref _dataTable, value);
    }

    /// <summary>
    /// Starts over from the current cell's text, with no ranges and a table of the given size that
    /// holds only that text in its first cell.
    /// </summary>
    public void InitDataTable(string currentCell, int columns, int rows)
    {
        InitialText = currentCell ?? "";
        Range1 = (0, 0);
        Range2 = (0, 0);

        var table = new DataTable();
        for (var c = 0; c < columns; c++)
        {
            table.Columns.Add(c.ToString(), typeof(string));
        }
        for (var r = 0; r < rows; r++)
        {
            table.Rows.Add(table.NewRow());
        }
        if (columns > 0 && rows > 0)
        {
            table.Rows[0][0] = InitialText;
        }
        DataTable = table;
    }

    /// <summary>
    /// True when each range lies within the text and holds only digits or only letters, so it
    /// can be counted up, and the two ranges do not overlap. An empty range is always acceptable.
    /// </summary>
    public bool CheckRangesAvailable((int Start, int End) range1, (int Start, int End) range2)
    {
        if (!IsCountable(range1) || !IsCountable(range2))
        {
            return false;
        }
        if (range1.End == 0 || range2.End == 0)
        {
            return true;
        }
        return range1.Start + range1.End <= range2.Start || range2.Start + range2.End <= range1.Start;
    }

    /// <summary>
    /// Writes the numbered series into DataTable, starting at the first cell. Range 1 counts up
    /// count1 times by step1, down the rows (across the columns when horizontal). With
    /// multi, range 2 counts by step2 as well: together with range 1 when simultaneous, else
    /// count2 times along the other direction, each time with a fresh range-1 series. Values
    /// that fall outside the table are left out.
    /// </summary>
    public void Serialize(int step1, int count1, int step2, int count2, bool multi, bool simultaneous, bool horizontal)
    {
        var table = DataTable.Clone();
        foreach (var _ in DataTable.Rows)
        {
            table.Rows.Add(table.NewRow());
        }
        var outer = multi && !simultaneous ? count2 : 1;
        for (var j = 0; j < outer; j++)
        {
            for (var i = 0; i < count1; i++)
            {
                var row = horizontal ? j : i;
                var col = horizontal ? i : j;
                if (row >= table.Rows.Count || col >= table.Columns.Count)
                {
                    continue;
                }
                var count2Index = simultaneous ? i : j;
                table.Rows[row][col] = NumberText(step1 * i, multi ? step2 * count2Index : 0);
            }
        }
        DataTable = table;
    }

    /// <summary>
    /// The initial text with range 1 counted up by add1 and range 2 by add2; the later range is
    /// replaced first so the earlier one's position still holds.
    /// </summary>
    private string NumberText(int add1, int add2)
    {
        var ranges = new[] { (Range: Range1, Add: add1), (Range: Range2, Add: add2) }
            .Where(r => r.Range.End > 0).OrderByDescending(r => r.Range.Start);
        var text = InitialText;
        foreach (var (range, add) in ranges)
        {
            var part = text.Substring(range.Start, range.End);
            text = text[..range.Start] + CountUp(part, add) + text[(range.Start + range.End)..];
        }
        return text;
    }

    /// <summary>
    /// Digits count as a number keeping their width with leading zeros; letters count as
    /// A..Z, AA.. (the case of the first letter is kept).
    /// </summary>
    private static string CountUp(string part, int add)
    {
        if (part.All(char.IsAsciiDigit))
        {
            return (long.Parse(part) + add).ToString(new string('0', part.Length));
        }
        var upper = char.IsAsciiLetterUpper(part[0]);
        long value = 0;
        foreach (var c in part.ToUpperInvariant())
        {
            value = value * 26 + (c - 'A' + 1);
        }
        value += add;
        var letters = "";
        for (; value > 0; value = (value - 1) / 26)
        {
            letters = (char)('A' + (value - 1) % 26) + letters;
        }
        return upper ? letters : letters.ToLowerInvariant();
    }

    private bool IsCountable((int Start, int End) range)
    {
        if (range.End == 0)
        {
            return true;
        }
        if (range.Start < 0 || range.End < 0 || range.Start + range.End > InitialText.Length)
        {
            return false;
        }
        var part = InitialText.Substring(range.Start, range.End);
        return part.All(char.IsAsciiDigit) || part.All(char.IsAsciiLetter);
    }
}
