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
