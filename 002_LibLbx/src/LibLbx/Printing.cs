using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;

#nullable enable
namespace LibLbx
{
    public partial class Printing
    {
        /// <summary>
        /// Forwards with null as the fourth argument. Null settings pass through unchanged, and the
        /// result itself may be null.
        /// </summary>
        public static PrintResult? Print(ILbx lbx, LbxPrintSettings? settings, DatabasePrintSettings? databaseSettings)
        {
            return Print(lbx, settings, databaseSettings, null);
        }

        /// <summary>
        /// Prints the current sheet (or every sheet), once per database record where a database is
        /// given (its CopiesPerRecord times where the settings give them), on the label's printer;
        /// each piece between the cutlines (those of the cut page range) is a page. A label with
        /// numbered text prints NumberingCount stamps, the number advancing by one each. After each
        /// page the callback gets the number printed so far; false from it cancels the job. A
        /// printer with no media loaded prints nothing.
        /// </summary>
        public static PrintResult? Print(ILbx lbx, LbxPrintSettings? settings, DatabasePrintSettings? databaseSettings, Func<int, bool>? callback)
        {
            settings ??= new LbxPrintSettings();
            var document = ((PtLbx)lbx).lbx;
            var info = printsdk.Catalogue.FindPrinter(document.PrinterName);
            if (info == null || !info.Online)
                return new PrintResult { Code = PrintResult.ErrorCode.UnknownError, Message = info == null ? "unknown printer " + document.PrinterName : info.Name + " is offline" };
            var printer = new printsdk.IPrinter(info);
            if (printer.Media == null)
                return new PrintResult { Code = PrintResult.ErrorCode.NoPaper, Message = info.Name + " has no media" };
            bool numbered = document.AllObjects().Any(o => o.Props.ContainsKey("Numbering"));
            int stamps = numbered ? Math.Max(1, settings.NumberingCount) : 1, increased = 0;
            var sheets = settings.TargetSheet == LbxPrintTargetSheet.Current ? new[] { document.CurrentSheet } : Enumerable.Range(0, document.Sheets.Count).ToArray();
            var pages = new List<byte[]>();
            var lengths = new List<int>();
            int current = document.CurrentSheet;
            try
            {
                foreach (var (record, copies) in Records(databaseSettings))
                {
                    if (settings.CanResetNumberingByRecord && increased > 0)
                    {
                        lbx.IncreaseNumbering(-increased);
                        increased = 0;
                    }
                    for (int stamp = 0; stamp < stamps; stamp++)
                    {
                        foreach (int sheet in sheets)
                        {
                            document.CurrentSheet = sheet;
                            foreach (var rect in CutPages(lbx, settings))
                            {
                                var page = Merge(document, lbx, record, databaseSettings, () => document.Rasterize(rect, -1).ToPng());
                                pages.AddRange(Enumerable.Repeat(page, copies));
                                lengths.AddRange(Enumerable.Repeat(document.Sheet.IsPortrait ? rect.Height : rect.Width, copies));
                            }
                        }
                        if (!numbered) continue;
                        lbx.IncreaseNumbering(1);
                        increased++;
                    }
                }
            }
            finally
            {
                document.CurrentSheet = current;
                if (settings.CanResetNumberingAfterPrinting) lbx.IncreaseNumbering(-increased);
            }
            int jobId = printer.Print(pages, (int)Math.Max(1, settings.Copies), Printer.Record(settings), callback, out bool canceled, lengths);
            document.LastPrint = DateTime.Now.ToString("s");
            return new PrintResult { Code = canceled ? PrintResult.ErrorCode.Canceled : PrintResult.ErrorCode.NoError, JobId = jobId };
        }

        /// <summary>
        /// The records to print with their copies: none means one page without merging. With copies
        /// per record, Select prints the records that have copies (the marked ones), else the
        /// current record; a record with 0 copies is left out.
        /// </summary>
        static IEnumerable<(DataRow? Row, int Copies)> Records(DatabasePrintSettings? databaseSettings)
        {
            var table = databaseSettings?.GetTable();
            if (table == null || table.Rows.Count == 0) return new (DataRow?, int)[] { (null, 1) };
            var copies = databaseSettings!.CopiesPerRecord;
            var rows = table.Rows.Cast<DataRow?>().Select((row, i) => (Row: row, Copies: copies?[i] ?? 1)).ToList();
            return (databaseSettings.Mode switch
            {
                DatabasePrintMode.Select when copies == null => rows.Skip(databaseSettings.CurrentIndex).Take(1),
                DatabasePrintMode.Range => rows.Skip(databaseSettings.StartIndex).Take(databaseSettings.EndIndex - databaseSettings.StartIndex + 1),
                _ => rows,
            }).Where(r => r.Copies > 0);
        }

        /// <summary>
        /// The pieces of the current sheet between its cutlines: all, or those from the start to the
        /// end index of the cut page range.
        /// </summary>
        static IEnumerable<System.Drawing.Rectangle> CutPages(ILbx lbx, LbxPrintSettings settings)
        {
            var rects = lbx.GetCutlineRects(false);
            return settings.CutPageMode == LbxPrintCutPageMode.Range ? rects.Skip(settings.StartCutPageIndex).Take(settings.EndCutPageIndex - settings.StartCutPageIndex + 1) : rects;
        }

        /// <summary>
        /// Draws with each merged object, in groups and table cells too, showing its field of the record.
        /// </summary>
        static byte[] Merge(lbxcore.ILbx document, ILbx lbx, DataRow? record, DatabasePrintSettings? settings, Func<byte[]> draw)
        {
            if (record == null) return draw();
            var styles = lbx.GetDatabaseMergeFieldStyles();
            var merged = new List<(lbxcore.IPtObj Obj, string Text)>();
            foreach (var obj in document.AllObjects())
            {
                var style = PtObj.Wrap(obj, document).GetDbMergeProperty().MergeFieldStyle;
                var field = styles.FirstOrDefault(s => s.Name == style)?.FieldName ?? style;
                if (style == "" || !record.Table.Columns.Contains(field)) continue;
                merged.Add((obj, obj.Text));
                obj.Text = Format(record[field], settings!);
            }
            try
            {
                return draw();
            }
            finally
            {
                foreach (var (obj, text) in merged) obj.Text = text;
            }
        }

        /// <summary>
        /// A field as the canvas shows it: a date and time in the chosen formats (a time alone where
        /// the day is empty, the date alone at midnight; the time from its hour and minute), a number with
        /// thousands separators where chosen.
        /// </summary>
        static string Format(object value, DatabasePrintSettings settings)
        {
            if (value is DateTime dateTime)
            {
                double day = dateTime.ToOADate();
                string time = settings.TimeFormat < 0 ? dateTime.ToString(settings.TimeFormatString) : liblbx.DateTimeFormats.Format(false, settings.TimeFormat, dateTime.Date.AddHours(dateTime.Hour).AddMinutes(dateTime.Minute));
                string date = settings.DateFormat < 0 ? dateTime.ToString(settings.DateFormatString) : liblbx.DateTimeFormats.Format(true, settings.DateFormat, dateTime);
                return (long)day <= 0 || (long)day == 2 ? time : day > (long)day ? date + " " + time : date;
            }
            if (value is double number && settings.UseThousandsSeparatorsInNumbers)
            {
                var digits = number.ToString(CultureInfo.InvariantCulture).Split('.');
                return number.ToString("N" + (digits.Length > 1 ? digits[1].Length : 0));
            }
            return value.ToString() ?? "";
        }
    }
}
