/*
 * Describes one file stored on the printer for a list, turning its raw size, time, type and key
 * into display text.
 */
using LibLbx;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Mvvm;
using System;

namespace PrinoRa.Wpf.Model
{
    public class PrinterFileListContent : BindableBase
    {
        public string TransferName { get; }
        public string Size { get; }
        public string Date { get; }
        public string Type { get; }
        public string Key { get; }
        public string Database { get; }
        public Pd3Information Pd3Info { get; }

        public PrinterFileListContent(string transferName, int size, ValueType date, Pd3Type type, int key, string database = null, Pd3Information pd3Info = null)
        {
            Pd3Info = pd3Info;
            TransferName = transferName;
            // Rounds up to whole kilobytes: 1500 bytes gives 2KB, and 0 gives 0KB.
            Size = Math.Ceiling(size / 1024.0) + "KB";
            // date must box a DateTime; it is converted to local time before formatting.
            DateTime _time = (DateTime)date;
            DateTime time = _time.ToLocalTime();
            // In custom formats, "/" becomes the current culture's date separator.
            Date = time.ToString("yyyy/MM/dd HH:mm:ss");
            Type = type switch
            {
                Pd3Type.Layout => Resource.DlgTransferTypeLayout,
                Pd3Type.VariableData => Resource.DlgTransferTypeDatabase,
                Pd3Type.Bitmap => Resource.DlgTransferTypeImage,
                _ => "",
            };
            // Variable data shows "-" as its key, and unknown types get empty type text.
            Key = type == Pd3Type.VariableData ? "-" : key.ToString();
            Database = database;
        }
    }
}
