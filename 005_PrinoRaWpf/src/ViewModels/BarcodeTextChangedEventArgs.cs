/*
 * Carries barcode data with a selection start and length, all set once in the constructor, for
 * handlers of a barcode text change.
 */
using System;

namespace PrinoRa.Wpf.ViewModels;
public class BarcodeTextChangedEventArgs : EventArgs
{
    public BarcodeTextChangedEventArgs(string barcodeData, int selectedStart, int selectedLength)
    {
        this.BarcodeData = barcodeData;
        this.SelectedStart = selectedStart;
        this.SelectedLength = selectedLength;
    }

    public string BarcodeData { get; }

    public int SelectedStart { get; }

    public int SelectedLength { get; }
}
