/*
 * Immutable print simulation result: the number of copies, the rendered preview bitmap and the
 * printed tape length, all fixed by the constructor.
 */
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// 印刷シミュレーターに渡す印刷シミュレーションデータ
    /// </summary>
    public class PrintPreviewData
    {
        public int CopiesCount { get; }
        public BitmapSource PreviewImage { get; }
        public int PrintTapeLength { get; }

        public PrintPreviewData(int copiesCount, BitmapSource previewImage, int printTapeLength)
        {
            CopiesCount = copiesCount;
            PreviewImage = previewImage;
            PrintTapeLength = printTapeLength;
        }
    }
}
