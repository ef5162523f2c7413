/*
 * Converts between DataTable objects and quoted CSV text. Writing wraps every value in quotes and
 * doubles inner quotes, either for a whole table or for a rectangular cut of it. Reading splits
 * each line by the given delimiter and rejoins quoted values that hold delimiters or line breaks.
 * It adds F1, F2… columns as rows need them, and can then turn row 0 into unique column names.
 * AddHeaderLineToCsvFile chains the reader and the writer.
 */
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Utils;

public static class CsvUtil
{
    /// <summary>
    /// Returns false for a blank path, a null table or any write failure. The rows are produced
    /// lazily, so conversion errors also happen inside the try.
    /// </summary>
    public static bool SaveDataTableToCsvFile(string filePath, DataTable dataTable, bool useFirstRowAsHeader, bool forLbxs = false)
    {
        if (string.IsNullOrWhiteSpace(filePath) || dataTable == null)
            return false;

        var csvData = ConvertDataTableToCsvData(dataTable, useFirstRowAsHeader);
        try
        {
            if (forLbxs)
            {
                File.WriteAllLines(filePath, csvData, new UTF8Encoding(false)); // byte order mark無しで書き込み
            }
            else
            {
                File.WriteAllLines(filePath, csvData, new UnicodeEncoding()); // byte order markありで書き込み
            }
        }
        catch
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs only as the writer enumerates it. A value a"b is written as "a""b", and a DBNull value
    /// is written as "" because its text is empty.
    /// </summary>
    private static IEnumerable<string> ConvertDataTableToCsvData(DataTable dataTable, bool useFirstRowAsHeader)
    {
        if (useFirstRowAsHeader)
        {
            yield return string.Join(",",
                dataTable.Columns.OfType<DataColumn>()
                    .Select(col => "\"" + col.Caption.Replace("\"", "\"\"") + "\""));
        }

        foreach (DataRow dataRow in dataTable.Rows)
        {
            yield return string.Join(",",
                dataRow.ItemArray
                    .Select(item => "\"" + item.ToString()!.Replace("\"", "\"\"") + "\""));
        }
    }

    /// <summary>
    /// rangeはDataTable座標系（0始まり）であり、CSVヘッダ行を含めた範囲指定である必要あり。
    /// </summary>
    public static List<string> ConvertDataTableToCsvData(DataTable? dataTable, Rectangle range)
    {
        if (dataTable == null)
        { return []; }

        // Rows are cut first, then columns: X=1, Y=2, Width=2, Height=3 yields rows 2 to 4 and
        // columns 1 to 2 of each.
        return new List<string>(dataTable.Rows.OfType<DataRow>()
            .Skip(range.Y)
            .Take(range.Height)
            .Select(dr => string.Join(",",
                dr.ItemArray
                    .Skip(range.X)
                    .Take(range.Width)
                    .Select(item => "\"" + item.ToString()!.Replace("\"", "\"\"") + "\""))));
    }

    public static (DataTable?, DatabaseReadResult) ReadCsvToDataTable(string tableName, StreamReader srCsv, bool hdr, string delimiter)
    {
        Func<char, bool> Equals(char check) => ch => ch == check;

        var dt = new DataTable(tableName);
        string? line;
        // CSVはUTF-8で開かれている想定
        while ((line = srCsv.ReadLine()) != null)
        {
            // "で囲まれている場合の対処処理（1)
            // "が奇数ある場合、(改行が含まれている可能性があるため)次の行を読込んで統合する
            if (line.Count(Equals('"')) % 2 == 1)
            {
                // An odd quote count means a value may run past the line end. This only counts
                // when the first quote opens a field, with nothing or a delimiter before it. For
                // example, a,"x followed by y",b join into a,"x\r\ny",b, reading up to the next
                // line that has an odd count.
                var addStr = line[..line.IndexOf('"')].TrimEnd();
                if (addStr.Length == 0 || addStr.EndsWith(delimiter))
                {
                    string? tmp;
                    while ((tmp = srCsv.ReadLine()) != null)
                    {
                        line += "\r\n" + tmp;
                        // "を奇数個含んでいたらループを抜ける
                        if (tmp.Count(Equals('"')) % 2 == 1)
                        { break; }
                    }

                    // ループを抜けた後、"の数が奇数の場合はCSV末尾が改行の可能性あり
                    if (line.Count(Equals('"')) % 2 == 1 && srCsv.EndOfStream)
                    {
                        // If the stream ended with the value still open, the last byte of the
                        // underlying stream is checked so that a trailing newline stays inside the
                        // value.
                        srCsv.BaseStream.Seek(-1, SeekOrigin.End);
                        if (srCsv.Read() == '\n')
                        { line += "\r\n"; }
                    }
                }
            }

            var csvRow = new List<string>();
            // "で囲まれている場合の対処処理（2)
            var tmpArray = new List<string>(); // 一時配列
            var hdrQ = false; // ""で囲まれた区切り文字を含む値の途中フラグ
            // Splitting ignores quotes, so 1,"a,b",2 gives the pieces 1 | "a | b" | 2. The piece
            // "a has an odd count and opens the value, b" closes it, and "a,b" is rejoined. An
            // unclosed value is kept from the pieces gathered so far.
            foreach (var dt_str in line.Split(delimiter)) // 区切り文字で区切り
            { // 一旦区切り文字で区切ってみてチェックしていく
                if (dt_str.Count(Equals('"')) % 2 == 0)
                { // ""が偶数なら
                    if (hdrQ)
                    { // そのまま一時配列に突っ込む
                        tmpArray.Add(dt_str);
                    }
                    else
                    {
                        csvRow.Add(dt_str);
                    }
                }
                else if (hdrQ)
                { // ""が奇数で、途中フラグがtrueなら終わり
                    tmpArray.Add(dt_str);
                    csvRow.Add(string.Join(delimiter, tmpArray));
                    tmpArray.Clear();
                    hdrQ = false;
                }
                else
                { // ""が奇数で、途中フラグがfalseならスタート
                    tmpArray.Add(dt_str);
                    hdrQ = true;
                }
            }

            // 最後のカラムが""で囲まれていた場合の対処処理
            if (tmpArray.Count > 0)
            {
                csvRow.Add(string.Join(delimiter, tmpArray));
                tmpArray.Clear();
            }

            // Columns only grow, so a shorter later row leaves its extra cells DBNull.
            if (csvRow.Count > dt.Columns.Count)
            {
                // 1行にカラム数が多かったので、足りない分を追加
                for (var i = dt.Columns.Count; i < csvRow.Count; i++)
                {
                    dt.Columns.Add($"F{i + 1}");
                }
            }

            var tmpDataRow = dt.NewRow();
            for (var i = 0; i < csvRow.Count; i++)
            {
                // Tabs are removed from every value. A value that opens with a quote loses its
                // outer quotes, and doubled quotes become single: "say ""hi""" becomes say "hi".
                // The NUL placeholder keeps doubled quotes apart from lone ones, which are
                // dropped.
                csvRow[i] = csvRow[i].Replace("\t", "");
                if (csvRow[i].StartsWith("\""))
                {
                    csvRow[i] = csvRow[i].Trim();
                    csvRow[i] = csvRow[i][1..];
                    if (csvRow[i].EndsWith("\""))
                    {
                        csvRow[i] = csvRow[i][..^1];
                    }
                    csvRow[i] = csvRow[i].Replace("\"\"", "\x0000");
                    csvRow[i] = csvRow[i].Replace("\"", "");
                    csvRow[i] = csvRow[i].Replace("\x0000", "\"");
                }

                tmpDataRow[i] = csvRow[i];
            }
            dt.Rows.Add(tmpDataRow);
        }

        // hdr = falseのときカラム数が0になることがある
        if (dt.Columns.Count == 0 || dt.Rows.Count == 0)
        { return (null, DatabaseReadResult.OtherError); }

        if (hdr)
        { // ヘッダー行あり
            ChangeHeadRow(dt);
        }

        return (dt, DatabaseReadResult.NoError);
    }

    /// <summary>
    /// Expects at least one row. Rows from ReadCsvToDataTable are still in the Added state, so
    /// Delete removes the header row outright rather than marking it.
    /// </summary>
    public static void ChangeHeadRow(DataTable dt)
    {
        // ヘッダ行削除
        var headRow = dt.Rows[0];
        // 1行目のＴＥＸＴをカラム名
        var columnNamesDictionary = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        for (var i = 0; i < dt.Columns.Count; i++)
        {
            // いろんなデータが入っているので、カラム名がとんでもないことになることがあるので、
            // ダメっぽいのはカラム名を全部[F*]にしてみる
            var headData = headRow[i].ToString();
            // Empty headers and headers with control characters, such as a line break, fall back
            // to the position name, for example F3 for the third column.
            if (string.IsNullOrEmpty(headData) || headData.Any(c => char.IsControl(c)))
            {
                headData = $"F{i + 1}";
            }
            // カラム名に使えない文字 .[]!` を置換
            headData = headData!.Replace(".", "#")
                .Replace("[", "(")
                .Replace("]", ")")
                .Replace("!", "_")
                .Replace("`", "_");
            // 一意となるカラム名にする
            // 一つのDataTableは2回以上同じカラムを登録できないため
            headData = GenerateUniqueHeadData(columnNamesDictionary, headData);

            dt.Columns[i].ColumnName = headData;
        }
        headRow.Delete();
    }

    /// <summary>
    /// Counts, per name, how often that name was taken, ignoring case. With headers Name, Name1,
    /// Name, the third becomes Name11: Name is taken so Name1 is tried, which is taken too, so
    /// Name11 is used.
    /// </summary>
    private static string GenerateUniqueHeadData(Dictionary<string, int> columnNameCountDictionary, string headData)
    {
        while (columnNameCountDictionary.ContainsKey(headData))
        {
            var addCount = columnNameCountDictionary[headData] + 1;
            columnNameCountDictionary[headData] = addCount;
            headData = $"{headData}{addCount}";
        }
        columnNameCountDictionary.Add(headData, 0);
        return headData;
    }

    public static void AddHeaderLineToCsvFile(string srcCsvFilePath, string dstCsvFilePath)
    {
        // Byte order marks can override the encoding FileKindUtil detects. Reading without a
        // header names the columns F1…Fn, and the save writes those names as the first line in
        // UTF-16 with a BOM. If no table was read, the save gets null and writes nothing.
        using var src = new StreamReader(srcCsvFilePath, FileKindUtil.GetTextFileEncoding(srcCsvFilePath), true);
        var dt = ReadCsvToDataTable(Path.GetFileName(srcCsvFilePath), src, false, ",").Item1;
        SaveDataTableToCsvFile(dstCsvFilePath, dt!, true);
    }

    public static bool ConvertCSVToUTF16LE(string srcFilePath, string dstFilePath)
    {
        bool result = true;
        try
        {
            // Line breaks become the platform newline, and one follows the last line; any failure
            // returns false.
            string[] contents = File.ReadAllLines(srcFilePath, FileKindUtil.GetTextFileEncoding(srcFilePath));
            File.WriteAllLines(dstFilePath, contents, new UnicodeEncoding());
        }
        catch
        {
            result = false;
        }
        return result;
    }
}
