/*
 * Builds per-record copy-count arrays for database printing. GetCopiesPerRecord fills counts from
 * a chosen DataTable column, clamped to a maximum. SetColumnValues and UnSetColumnValues then
 * narrow an array to the records picked by the print mode. In Select and Range modes,
 * SetColumnValues keeps each picked record's count, UnSetColumnValues puts 1 there instead, and
 * every other slot is zero.
 */
using LibLbx;
using System;
using System.Data;
using System.Linq;

namespace PrinoRa.Wpf.Utils;

public static class PrintSettingUtil
{
    /// <summary>
    /// 各レコードのコピー数をデータベースから一次設定します。
    /// </summary>
    public static int[] GetCopiesPerRecord(int[] copiesPerRecord, DataTable dataTable, String selectedFieldName, int maxCopies)
    {
        // If the column is missing, the array comes back untouched. Otherwise it is changed in
        // place, and row i writes slot i, so the array must be at least as long as the row count.
        if (dataTable.Columns.Contains(selectedFieldName))
        {
            var fieldValues = dataTable.AsEnumerable().Select(row => row[selectedFieldName].ToString()).ToList();
            for (int i = 0; i < fieldValues.Count; i++)
            {
                if (Int32.TryParse(fieldValues[i], out int result))
                {
                    // Values are clamped into 0..maxCopies; with maxCopies 99, a value of 150
                    // becomes 99 and -3 becomes 0.
                    copiesPerRecord[i] = Math.Max(0, Math.Min(maxCopies, result));
                }
                else if (String.IsNullOrEmpty(fieldValues[i]))
                {
                    // Covers empty text and DBNull values, whose ToString is empty.
                    copiesPerRecord[i] = 0;
                }
                else
                {
                    // 数値と認識できないレコードにはコピー数１を設定する
                    copiesPerRecord[i] = 1;
                }
            }
        }
        return copiesPerRecord;
    }

    /// <summary>
    /// 印刷対象レコードのColumn値を設定します。
    /// </summary>
    public static int[] SetColumnValues(int[] copiesPerRecord, DatabasePrintMode databasePrintMode, int[] selectedRecordNumbers, int startRecordIndex, int endRecordIndex)
    {
        switch (databasePrintMode)
        {
            case DatabasePrintMode.Select:
                // An empty selection yields a single zero slot.
                if (selectedRecordNumbers.Length == 0)
                {
                    return new int[1];
                }
                // Record numbers are zero-based slots; a selection of {1,4} gives length 5 with
                // slots 0, 2 and 3 left at zero.
                var arraySize = selectedRecordNumbers.Max() + 1;
                var result = new int[arraySize];
                foreach (var recordNumber in selectedRecordNumbers)
                {
                    result[recordNumber] = copiesPerRecord[recordNumber];
                }
                return result;
            case DatabasePrintMode.Range:
                var copies = new int[copiesPerRecord.Length];
                // The start is one-based and the end inclusive, so start 2 and end 4 fill slots 1
                // to 3.
                for (int i = startRecordIndex - 1; i < endRecordIndex; i++)
                {
                    copies[i] = copiesPerRecord[i];
                }
                return copies;
            // The same array instance is returned, not a copy.
            default:
                // 全レコード
                return copiesPerRecord;
        }
    }
    /// <summary>
    /// 印刷対象外レコードのColumn値を設定します。
    /// </summary>
    public static int[] UnSetColumnValues(int[] copiesPerRecord, DatabasePrintMode databasePrintMode, int[] selectedRecordNumbers, int startRecordIndex, int endRecordIndex)
    {
        switch (databasePrintMode)
        {
            case DatabasePrintMode.Select:
                if (selectedRecordNumbers.Length == 0)
                {
                    return new int[1];
                }
                var arraySize = selectedRecordNumbers.Max() + 1;
                var result = new int[arraySize];
                foreach (var recordNumber in selectedRecordNumbers)
                {
                    result[recordNumber] = 1;
                }
                return result;
            case DatabasePrintMode.Range:
                var copies = new int[copiesPerRecord.Length];
                for (int i = startRecordIndex - 1; i < endRecordIndex; i++)
                {
                    copies[i] = 1;
                }
                return copies;
            default:
                // 全レコード
                return copiesPerRecord;
        }
    }
}
