/*
 * Copies only a printer's port, name and model into a new LatestPrinterInfo, and no other
 * PrinterInfo data.
 */
using LibLbx;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Extension
{
    static public class PrinterInfoExtension
    {
        /// <summary>
        /// 復元用に情報を保存する
        /// </summary>
        static public LatestPrinterInfo ExportToSerializable(this PrinterInfo printerInfo)
        {
            return new LatestPrinterInfo()
            {
                Port = printerInfo.Port,
                Name = printerInfo.Name,
                Model = printerInfo.Model,
            };
        }
    }
}
