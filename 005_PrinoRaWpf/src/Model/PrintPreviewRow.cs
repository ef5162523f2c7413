/*
 * Groups a set of print previews into one row.
 */
namespace PrinoRa.Wpf.Model
{
    public class PrintPreviewRow
    {
        public List<PrintPreviewData> Previews { get; }
        public int CopiesCount { get; }

        public PrintPreviewRow(List<PrintPreviewData> previews)
        {
            Previews = previews ?? [];
            // Copies come from the first preview only; a null or empty list gives an empty row
            // with 0.
            CopiesCount = Previews.Count > 0 ? Previews[0].CopiesCount : 0;
        }
    }
}
