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
                    table.Columns.Add(string.IsNullOrEmpty(header) || table.Columns.Contains(header) ? $"F{i + 1}" : header);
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
                row[i] = Convert.ToString(reader.GetValue(i)) ?? "";
            }
            table.Rows.Add(row);
        }
        return table;
    }
}
