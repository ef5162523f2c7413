/*
 * Builds a read-only description of one barcode protocol for display: its name, the location of a
 * sample image, and localized text for usage, format, character set and length range. The
 * constructor fills every property once, calling one lookup per property, and each lookup is a
 * switch over the protocol. The object does not change after that. Protocols without a case get an
 * empty string for each text property. The name comes from BarcodeProtocolNameUtil, which falls
 * back to the enum name instead.
 */
using LibLbx;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.Model;

public class BarcodeProtocolOverview
{
    /// <summary>
    /// These get-only auto-properties are assigned in the constructor and stay fixed afterwards, so
    /// showing a different protocol needs a new instance.
    /// </summary>
    public string ProtocolName { get; }
    public string SampleImagePath { get; }
    public string Usage { get; }
    public string Format { get; }
    public string CharKind { get; }
    public string DigitsRange { get; }

    public BarcodeProtocolOverview(BarcodeProtocol protocol)
    {
        // The name lookup is shared with BarcodeProtocolNameUtil, so this label matches the
        // protocol's display name elsewhere.
        ProtocolName = BarcodeProtocolNameUtil.DisplayName(protocol);
        SampleImagePath = ImagePathFor(protocol);
        Usage = UsageOf(protocol);
        Format = FormatOf(protocol);
        CharKind = CharKindOf(protocol);
        DigitsRange = DigitsRangeOf(protocol);
    }

    private string ImagePathFor(BarcodeProtocol protocol)
    {
        // File names do not all follow the enum names: ITF25 maps to ITF.png and NEWPOST to
        // CustomerBarCode.png. Adding a protocol means adding both a case here and a matching
        // image resource.
        var filename = protocol switch
        {
            // 1D Barcode
            BarcodeProtocol.CODE39 => "CODE39.png",
            BarcodeProtocol.ITF25 => "ITF.png",
            BarcodeProtocol.UPCA => "UPCA.png",
            BarcodeProtocol.UPCE => "UPCE.png",
            BarcodeProtocol.EAN13 => "EAN13.png",
            BarcodeProtocol.EAN8 => "EAN8.png",
            BarcodeProtocol.CODABAR => "CODABAR.png",
            BarcodeProtocol.CODE128 => "CODE128.png",
            BarcodeProtocol.EAN128 => "EAN128.png",
            BarcodeProtocol.POSTNET => "POSTNET.png",
            BarcodeProtocol.LASERBARCODE => "LaserBarCode.png",
            BarcodeProtocol.ISBN2 => "ISBN2.png",
            BarcodeProtocol.ISBN5 => "ISBN5.png",
            BarcodeProtocol.NEWPOST => "CustomerBarCode.png",
            BarcodeProtocol.PDF417 => "PDF417.png",
            BarcodeProtocol.QRCODE => "QRCode.png",
            BarcodeProtocol.DATAMATRIX => "DataMatrix.png",
            BarcodeProtocol.DATABAR => "DataBar.png",
            BarcodeProtocol.MAXICODE => "MaxiCode.png",
            BarcodeProtocol.GS1COMPOSITE => "GS1Composite.png",
            BarcodeProtocol.AZTECCODE => "AztecCode.png",
            BarcodeProtocol.IMB => "IntelligentMailBarcode.png",
            _ => "",
        };
        // The pack prefix with three commas addresses the application's own assembly, and the
        // folder and file name are appended after it as a relative path.
        const string root = "pack://application:,,,/";
        return root + "Resources/Images/BarcodeSample/" + filename;
    }

    /// <summary>
    /// Several protocols share one usage string; for example ITF25, UPCA and CODE128 all map to
    /// Resource.DlgBrcdShippingandDist. Unmatched protocols get an empty string rather than a
    /// fallback name.
    /// </summary>
    private string UsageOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.CODE39 => Resource.DlgBrcdIndustrialField,
        BarcodeProtocol.ITF25 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.UPCA => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.UPCE => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.EAN13 => Resource.DlgBrcdShippingDistAndPublication,
        BarcodeProtocol.EAN8 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.CODABAR => Resource.DlgBrcdMailandPubMngment,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.EAN128 => Resource.DlgBrcdShippingDistAndMedical,
        BarcodeProtocol.POSTNET => Resource.DlgBrcdMail,
        BarcodeProtocol.LASERBARCODE => Resource.DlgBrcdLaserDiscPlayer,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.NEWPOST => Resource.DlgBrcdMail,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.QRCODE => Resource.DlgBrcdGeneral,
        BarcodeProtocol.DATAMATRIX => Resource.DlgBrcdElectronics,
        BarcodeProtocol.DATABAR => Resource.DlgBrcdShippingDistAndMedical,
        BarcodeProtocol.MAXICODE => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.GS1COMPOSITE => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.AZTECCODE => Resource.DlgBrcdGeneral,
        BarcodeProtocol.IMB => Resource.DlgBrcdMail,
        _ => "",
    };

    /// <summary>
    /// Classifies each protocol into one of four groups. PDF417 alone is two-dimensional stacked.
    /// QR Code, Data Matrix, MaxiCode and Aztec are two-dimensional matrix. GS1COMPOSITE alone gets
    /// the combined linear and stacked text, and every other protocol is one-dimensional. The case
    /// order here differs from the other switches but has no effect, because each case matches one
    /// distinct value.
    /// </summary>
    private string FormatOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.CODE39 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.EAN128 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.ITF25 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.CODABAR => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.UPCA => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.UPCE => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.EAN13 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.EAN8 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.POSTNET => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.NEWPOST => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.LASERBARCODE => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.DATABAR => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.IMB => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdTwoDimnStacked,
        BarcodeProtocol.QRCODE => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.DATAMATRIX => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.MAXICODE => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.AZTECCODE => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.GS1COMPOSITE => Resource.DlgBrcdLinearBrcd2DBrcdStacked,
        _ => "",
    };

    /// <summary>
    /// ITF25, the UPC and EAN codes, ISBN2, ISBN5, POSTNET, LASERBARCODE and IMB all share
    /// Resource.DlgBrcd09. PDF417 and every two-dimensional matrix code share
    /// Resource.DlgBrcdAllChar.
    /// </summary>
    private string CharKindOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.CODE39 => Resource.DlgBrcd09AZ,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdAllASCIIChar,
        BarcodeProtocol.EAN128 => Resource.DlgBrcdAllASCIIChar,
        BarcodeProtocol.ITF25 => Resource.DlgBrcd09,
        BarcodeProtocol.CODABAR => Resource.DlgBrcd09AD,
        BarcodeProtocol.UPCA => Resource.DlgBrcd09,
        BarcodeProtocol.UPCE => Resource.DlgBrcd09,
        BarcodeProtocol.EAN13 => Resource.DlgBrcd09,
        BarcodeProtocol.EAN8 => Resource.DlgBrcd09,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcd09,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcd09,
        BarcodeProtocol.POSTNET => Resource.DlgBrcd09,
        BarcodeProtocol.NEWPOST => Resource.DlgBrcdCustomerBrcdChars,
        BarcodeProtocol.LASERBARCODE => Resource.DlgBrcd09,
        BarcodeProtocol.DATABAR => Resource.DlgBrcd09AZaz,
        BarcodeProtocol.IMB => Resource.DlgBrcd09,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdAllChar,
        BarcodeProtocol.QRCODE => Resource.DlgBrcdAllChar,
        BarcodeProtocol.DATAMATRIX => Resource.DlgBrcdAllChar,
        BarcodeProtocol.MAXICODE => Resource.DlgBrcdAllChar,
        BarcodeProtocol.AZTECCODE => Resource.DlgBrcdAllChar,
        BarcodeProtocol.GS1COMPOSITE => Resource.DlgBrcd09AZaz,
        _ => "",
    };
    /// <summary>
    /// Returns finished resource strings; nothing here parses the numbers in the key names or
    /// checks them against input. Changing a range therefore means editing the resource text, not
    /// this method.
    /// </summary>
    private string DigitsRangeOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.CODE39 => Resource.DlgBrcd1250,
        BarcodeProtocol.CODE128 => Resource.DlgBrcd1250,
        BarcodeProtocol.EAN128 => Resource.DlgBrcd1250,
        BarcodeProtocol.ITF25 => Resource.DlgBrcd1250,
        BarcodeProtocol.CODABAR => Resource.DlgBrcd3250,
        BarcodeProtocol.UPCA => Resource.DlgBrcd111CheckDigit,
        BarcodeProtocol.UPCE => Resource.DlgBrcd61CheckDigit,
        BarcodeProtocol.EAN13 => Resource.DlgBrcd121CheckDigit,
        BarcodeProtocol.EAN8 => Resource.DlgBrcd71CheckDigit,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcd141CheckDigit,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcd171CheckDigit,
        BarcodeProtocol.POSTNET => Resource.DlgBrcd5911,
        BarcodeProtocol.NEWPOST => Resource.DlgBrcd799,
        BarcodeProtocol.LASERBARCODE => Resource.DlgBrcd3579111315,
        BarcodeProtocol.DATABAR => Resource.DlgBrcd174,
        BarcodeProtocol.IMB => Resource.DlgBrcd2031,
        BarcodeProtocol.PDF417 => Resource.DlgBrcd12710,
        BarcodeProtocol.QRCODE => Resource.DlgBrcd17089,
        BarcodeProtocol.DATAMATRIX => Resource.DlgBrcd13116,
        BarcodeProtocol.MAXICODE => Resource.DlgBrcd1138,
        BarcodeProtocol.AZTECCODE => Resource.DlgBrcd13832,
        BarcodeProtocol.GS1COMPOSITE => Resource.DlgBrcd22960,
        _ => "",
    };
}
