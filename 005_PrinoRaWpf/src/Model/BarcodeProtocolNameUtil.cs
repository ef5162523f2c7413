/*
 * Maps each barcode protocol to a localized display name taken from the resource strings.
 * BarcodeProtocolOverview uses it to build its ProtocolName, so a protocol's name reads the same
 * in both places.
 */
using LibLbx;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.Model;

public static class BarcodeProtocolNameUtil
{
    /// <summary>
    /// QRCODE joins the QR Code and Micro QR Code resource strings with " / " so one entry names
    /// both. Any protocol without a case falls back to the enum member's own name instead of an
    /// empty string.
    /// </summary>
    public static string DisplayName(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.CODE39 => Resource.DlgBrcdCODE39,
        BarcodeProtocol.ITF25 => Resource.DlgBrcdITFI25,
        BarcodeProtocol.UPCA => Resource.DlgBrcdUPCA,
        BarcodeProtocol.UPCE => Resource.DlgBrcdUPCE,
        BarcodeProtocol.EAN13 => Resource.DlgBrcdJAN13EAN13,
        BarcodeProtocol.EAN8 => Resource.DlgBrcdJAN8EAN8,
        BarcodeProtocol.CODABAR => Resource.DlgBrcdCODABARNW7,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdCODE128,
        BarcodeProtocol.EAN128 => Resource.DlgBrcdUCCEAN128GS1128,
        BarcodeProtocol.POSTNET => Resource.DlgBrcdPOSTNET,
        BarcodeProtocol.LASERBARCODE => Resource.DlgBrcdLaserBrcd,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcdISBN2EAN13AddOn2,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcdISBN5EAN13AddOn5,
        BarcodeProtocol.NEWPOST => Resource.DlgBrcdCustomerBrcd,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdPDF417,
        BarcodeProtocol.QRCODE => Resource.DlgBrcdQRCode + " / " + Resource.DlgBrcdMicroQRCode,
        BarcodeProtocol.DATAMATRIX => Resource.DlgBrcdDataMatrix,
        BarcodeProtocol.DATABAR => Resource.DlgBrcdGS1DataBarRSS,
        BarcodeProtocol.MAXICODE => Resource.DlgBrcdMaxiCode,
        BarcodeProtocol.GS1COMPOSITE => Resource.DlgBrcdGS1Composite,
        BarcodeProtocol.AZTECCODE => Resource.DlgBrcdAztecCode,
        BarcodeProtocol.IMB => Resource.DlgBrcdIntelligentMailBrcd,
        _ => protocol.ToString(),
    };
}
