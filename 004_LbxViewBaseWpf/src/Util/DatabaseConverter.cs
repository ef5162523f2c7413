/*
 * Prepares spreadsheet-style data tables and formats their cell values for display. Column names
 * are replaced by F1, F2 and so on, and the original names move to the captions. DateTime cells
 * are sorted into time-only, date-only or date-and-time by their OLE Automation date value. They
 * are then formatted either with the OS defaults or with numbered date and time formats from a
 * shared formatter.
 */
using LibLbx;
using System;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LbxViewBase.Wpf.Util;

public class DatabaseConverter
{
    private static readonly DateTimeFormat PrivateDateTimeFormat = new();

    // MS OfficeのDateType
    private enum DateType
    {
        NotDate     = 0,
        Date        = 1,
        Time        = 2,
        DateTime    = 3,
    }

    public static DataTable CreateColumnNameConvertedDataTable(DataTable? dataTable)
    {
        if (dataTable == null)
        {
            return null;
        }

        // Works on a copy, so the caller's table keeps its column names.
        var newDataTable = dataTable.Copy();

        // Nameをキャプションにセットし、Captionは一意なGUIDを設定する
        foreach (DataColumn dc in newDataTable.Columns)
        {
            dc.Caption = dc.ColumnName;
            // Renaming every column to a fresh GUID first prevents a duplicate-name clash during
            // the F-renaming, for example when column 1 becomes F2 while column 2 is still called
            // F2.
            var guid = Guid.NewGuid();
            dc.ColumnName = guid.ToString();
        }

        // カラム名にF1等の連番を付与する
        foreach (DataColumn dc in newDataTable.Columns)
        {
            dc.ColumnName = $"F{dc.Ordinal + 1}";
        }

        return newDataTable;
    }

    public static string FormatDataByOS(object value)
    {
        if (value == null)
        {
            return "";
        }

        if (value is DateTime)
        {
            var dateTime = (DateTime)value;
            var val = dateTime.ToOADate();
            var wholeDays = (long)val;

            // In OA dates a value with no whole days carries only a time, and day 2 is handled the
            // same way. For example, a midnight value of 45000.0 prints as a short date, while
            // 45000.25 prints as a full date and time.
            if (wholeDays <= 0 || wholeDays == 2)
            {
                return dateTime.ToShortTimeString();
            }
            else if (val - wholeDays > 0)
            {
                return dateTime.ToString(); //yyyy/MM/dd hh:mm:ss
            }
            else
            {
                return dateTime.ToShortDateString(); //yyyy/MM/dd
            }
        }

        return value.ToString();
    }

    public static int GetValidDatetimeAdditionPeriodValue(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return 0;
        }

        value = value.TrimStart(' ', '\t');
        // Reads a leading signed ASCII integer and clamps it to ±9999; a match longer than five
        // characters saturates without parsing. So "123456 days" gives 9999 and "-00012" gives
        // -9999, "+42x" gives 42, and text without a leading number gives 0.
        var match = Regex.Match(value, @"^([-+]?[\x30-\x39]+)");
        if (match.Success)
        {
            var strCount = match.Groups[1].Value;
            if (strCount.Length > 5)
            {
                return strCount[0] != '-' ? 9999 : -9999;
            }

            if (int.TryParse(strCount, out var count))
            {
                return Math.Clamp(count, -9999, 9999);
            }
        }
        return 0;
    }

    public static string FormatData(object value, int dateFormatId, int timeFormatId, bool isNumberSeparator)
    {
        if (value is DateTime)
        {
            var dateTime = (DateTime)value;
            var val = dateTime.ToOADate();
            var wholeDays = (long)val;

            if (wholeDays <= 0 || wholeDays == 2)
            {
                return ConvertTime(dateTime, timeFormatId);
            }
            else if (val - wholeDays > 0)
            {
                return ConvertDate(dateTime, dateFormatId) + " " + ConvertTime(dateTime, timeFormatId);
            }
            else
            {
                return ConvertDate(dateTime, dateFormatId);
            }
        }

        // Doubles get group separators only when asked; every other value falls back to ToString.
        if (value is double && isNumberSeparator)
        {
            return ConvertNumberTypeWithSeparator((double)value);
        }

        return value.ToString();
    }

    private static string ConvertNumberTypeWithSeparator(double num)
    {
        // Keeps as many decimals as the invariant string shows. For example, 1234.5 yields "N1"
        // and prints as 1,234.5 in the current culture, while 1000 yields "N0"; a value printed in
        // exponent form, such as 1E-07, has no point and also gets N0.
        var numString = num.ToString(CultureInfo.InvariantCulture);
        var pointIndex = numString.IndexOf(".");
        var fracDigit = pointIndex == -1 ? 0 : numString.Length - pointIndex - 1;        
        return num.ToString($"N{fracDigit}");
    }

    private static string ConvertDate(DateTime dateTime, int dateFormatId)
    {
        return PrivateDateTimeFormat.GetDateString(dateFormatId, dateTime.Year, dateTime.Month, dateTime.Day);
    }

    private static string ConvertTime(DateTime dateTime, int timeFormatId)
    {
        return PrivateDateTimeFormat.GetTimeString(timeFormatId, dateTime.Hour, dateTime.Minute);
    }

    public static string GetDisplaySheetName(string tableName)
    {
        // Strips one pair of surrounding single quotes and then one trailing $, so 'Sheet 1$'
        // becomes Sheet 1 and Sheet1$ becomes Sheet1.
        if (tableName.EndsWith("'") && tableName.StartsWith("'"))
        {
            tableName = tableName[1..^1];
        }

        if (tableName.EndsWith("$"))
        {
            tableName = tableName[0..^1];
        }

        return tableName;
    }
}
