// Stands in for the outside LibPtDatabase library, which is not to be had: an Excel workbook (.xls, .xlsx,
// .xlsm) opened as a set of tables, named the way an OLE DB connection names worksheets ("Sheet1$",
// "'My Sheet$'"). The reading is handed on to ExcelDataReader.
using System.Data;
using System.Text;
using ExcelDataReader;

namespace LibPtDatabase;

public class PtDatabase
{
    private DataSet? _workbook;

    static PtDatabase()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>Opens the workbook; with hdr the first row of each sheet names its columns.</summary>
    public bool FileOpen(string filePath, bool hdr)
    {
        FileClose();
        try
        {
            using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var reader = ExcelReaderFactory.CreateReader(stream);
            var workbook = new DataSet();
            do
            {
                workbook.Tables.Add(ReadSheet(reader, hdr));
            } while (reader.NextResult());
            _workbook = workbook;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public string[] GetTables() =>
        _workbook?.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray() ?? [];

    public DataTable? TableOpen(string tableName) =>
        _workbook != null && _workbook.Tables.Contains(tableName) ? _workbook.Tables[tableName]!.Copy() : null;

    public void FileClose()
    {
        _workbook?.Dispose();
        _workbook = null;
    }

    private static DataTable ReadSheet(IExcelDataReader reader, bool hdr)
    {
        var name = reader.Name + "$";
        var table = new DataTable(reader.Name.All(char.IsLetterOrDigit) ? name : $"'{name}'");
        var first = true;
        while (reader.Read())
        {
            if (first)
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var header = hdr ? Convert.ToString(reader.GetValue(i)) : null;
                    table.Columns.Add(string.IsNullOrEmpty(header) || table.Columns.Contains(header) ? $"F{i + 1}" : header, typeof(object));
                }
                first = false;
                if (hdr)
                {
                    continue;
                }
            }
            var row = table.NewRow();
            for (var i = 0; i < Math.Min(reader.FieldCount, table.Columns.Count); i++)
            {
                // ExcelDataReader dates a time alone 1899-12-31; OLE DB hands it on as 1899-12-30 plus the time.
                row[i] = reader.GetValue(i) is DateTime { Year: 1899 } time ? new DateTime(1899, 12, 30) + time.TimeOfDay : reader.GetValue(i);
            }
            table.Rows.Add(row);
        }
        return Typed(table);
    }

    /// <summary>
    /// Cells keep the values the reader gives (double, DateTime, bool, string; an empty cell is
    /// DBNull), and a column whose cells share one type takes that type, as OLE DB types a
    /// worksheet's columns; a column of mixed cells stays object.
    /// </summary>
    private static DataTable Typed(DataTable table)
    {
        var typed = table.Clone();
        foreach (DataColumn column in typed.Columns)
        {
            var types = table.Rows.Cast<DataRow>().Select(r => r[column.Ordinal]).Where(v => v != DBNull.Value).Select(v => v.GetType()).Distinct().ToList();
            column.DataType = types.Count == 1 ? types[0] : typeof(object);
        }
        foreach (DataRow row in table.Rows)
        {
            typed.ImportRow(row);
        }
        return typed;
    }
}
