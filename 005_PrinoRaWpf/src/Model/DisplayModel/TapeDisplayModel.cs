/*
 * Tape description with a model number, an optional store URL, widths in several forms and a
 * color, all held as text.
 */
using Prism.Mvvm;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class TapeDisplayModel : BindableBase
    {
        public string? ModelNum { get; set; }
        public string? StoreUrl { get; set; }
        public string Width { get; set; } = default!;
        public string InchWidth { get; set; } = default!;
        public string MmWidth { get; set; } = default!;
        public string Color { get; set; } = default!;

        public TapeDisplayModel() { }

        public TapeDisplayModel(
            string? modelNum,
            string? storeUrl,
            string width,
            string inchWidth,
            string mmWidth,
            string color)
        {
            ModelNum = modelNum;
            StoreUrl = storeUrl;
            Width = width;
            InchWidth = inchWidth;
            MmWidth = mmWidth;
            Color = color;
        }

        /// <summary>
        /// Auto-properties raise no change notifications, so this method is the way to update Width
        /// while it is bound. The other setters notify no one.
        /// </summary>
        public void SetWidth(string value)
        {
            Width = value;
            RaisePropertyChanged(nameof(Width));
        }
    }
}
