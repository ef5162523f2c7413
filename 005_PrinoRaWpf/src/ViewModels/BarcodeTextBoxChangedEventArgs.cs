/*
 * Carries one edit to a barcode text box as read-only values: the resulting text, where the edit
 * began, and how many characters were removed and added.
 */
using System;

namespace PrinoRa.Wpf.ViewModels;
public class BarcodeTextBoxChangedEventArgs : EventArgs
{
    public BarcodeTextBoxChangedEventArgs(string text, int offset, int removedLength, int addedLength)
    {
        this.Text = text;
        this.Offset = offset;
        this.RemovedLength = removedLength;
        this.AddedLength = addedLength;
    }

    public string Text { get; }

    public int Offset { get; }

    public int RemovedLength { get; }

    public int AddedLength { get; }
}
