using LibLbx;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Display names for barcode protocols, shared by the overview and other pickers.
/// </summary>
public static class BarcodeProtocolNameUtil
{
    /// <summary>
    /// Unlike the overview lookups, an unlisted protocol falls back to its enum name, so the picker
    /// never shows an empty name.
    /// </summary>
    public static string DisplayName(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.Code39 => Resource.DlgBrcdCODE39,
        BarcodeProtocol.ITF => Resource.DlgBrcdITFI25,
        BarcodeProtocol.UPCA => Resource.DlgBrcdUPCA,
        BarcodeProtocol.UPCE => Resource.DlgBrcdUPCE,
        BarcodeProtocol.JAN13 => Resource.DlgBrcdJAN13EAN13,
        BarcodeProtocol.JAN8 => Resource.DlgBrcdJAN8EAN8,
        BarcodeProtocol.CODABLAR => Resource.DlgBrcdCODABARNW7,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdCODE128,
        BarcodeProtocol.GS1_128 => Resource.DlgBrcdUCCEAN128GS1128,
        BarcodeProtocol.POSTNET => Resource.DlgBrcdPOSTNET,
        BarcodeProtocol.LaserBarcode => Resource.DlgBrcdLaserBrcd,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcdISBN2EAN13AddOn2,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcdISBN5EAN13AddOn5,
        BarcodeProtocol.CustomerBarcode => Resource.DlgBrcdCustomerBrcd,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdPDF417,
        BarcodeProtocol.QRCode => Resource.DlgBrcdQRCode + " / " + Resource.DlgBrcdMicroQRCode,
        BarcodeProtocol.DataMatrix => Resource.DlgBrcdDataMatrix,
        BarcodeProtocol.RSS14 => Resource.DlgBrcdGS1DataBarRSS,
        BarcodeProtocol.MaxiCode => Resource.DlgBrcdMaxiCode,
        BarcodeProtocol.GS1Composite => Resource.DlgBrcdGS1Composite,
        BarcodeProtocol.AztecCode => Resource.DlgBrcdAztecCode,
        BarcodeProtocol.IntelligentMail => Resource.DlgBrcdIntelligentMailBrcd,
        _ => protocol.ToString(),
    };
}
