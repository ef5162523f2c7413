using LibLbx;
using PrinoRa.Wpf.Properties.Resx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Read-only description of one barcode protocol for the barcode type picker. All six texts are
/// fixed once in the constructor, so a change of UI language is not reflected in an existing
/// instance.
/// </summary>
public class BarcodeProtocolOverview
{
    public string ProtocolName { get; }
    public string SampleImagePath { get; }
    public string Usage { get; }
    public string Format { get; }
    public string CharKind { get; }
    public string DigitsRange { get; }

    /// <summary>
    /// Every lookup falls back to an empty string for a protocol it does not list, so a new enum
    /// value yields a blank row rather than an exception. Add it to each switch below.
    /// </summary>
    public BarcodeProtocolOverview(BarcodeProtocol protocol)
    {
        ProtocolName = BarcodeProtocolNameUtil.DisplayName(protocol);
        SampleImagePath = ImagePathFor(protocol);
        Usage = UsageOf(protocol);
        Format = FormatOf(protocol);
        CharKind = CharKindOf(protocol);
        DigitsRange = DigitsRangeOf(protocol);
    }

    /// <summary>
    /// Builds a WPF pack URI into the application's own resources. An unlisted protocol still gets
    /// a URI, ending in the folder path with no file name.
    /// </summary>
    private string ImagePathFor(BarcodeProtocol protocol)
    {
        // Some file names follow the international name rather than the enum name, for example
        // JAN13 maps to EAN13.png and GS1_128 to EAN128.png. The names must match the resource
        // files exactly.
        var filename = protocol switch
        {
            // 1D Barcode
            BarcodeProtocol.Code39 => "CODE39.png",
            BarcodeProtocol.ITF => "ITF.png",
            BarcodeProtocol.UPCA => "UPCA.png",
            BarcodeProtocol.UPCE => "UPCE.png",
            BarcodeProtocol.JAN13 => "EAN13.png",
            BarcodeProtocol.JAN8 => "EAN8.png",
            BarcodeProtocol.CODABLAR => "CODABAR.png",
            BarcodeProtocol.CODE128 => "CODE128.png",
            BarcodeProtocol.GS1_128 => "EAN128.png",
            BarcodeProtocol.POSTNET => "POSTNET.png",
            BarcodeProtocol.LaserBarcode => "LaserBarCode.png",
            BarcodeProtocol.ISBN2 => "ISBN2.png",
            BarcodeProtocol.ISBN5 => "ISBN5.png",
            BarcodeProtocol.CustomerBarcode => "CustomerBarCode.png",
            BarcodeProtocol.PDF417 => "PDF417.png",
            BarcodeProtocol.QRCode => "QRCode.png",
            BarcodeProtocol.DataMatrix => "DataMatrix.png",
            BarcodeProtocol.RSS14 => "DataBar.png",
            BarcodeProtocol.MaxiCode => "MaxiCode.png",
            BarcodeProtocol.GS1Composite => "GS1Composite.png",
            BarcodeProtocol.AztecCode => "AztecCode.png",
            BarcodeProtocol.IntelligentMail => "IntelligentMailBarcode.png",
            _ => "",
        };
        const string root = "pack://application:,,,/";
        return root + "Resources/Images/BarcodeSample/" + filename;
    }

    /// <summary>
    /// Localized typical field of use shown in the picker. Several protocols share one resource
    /// string.
    /// </summary>
    private string UsageOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.Code39 => Resource.DlgBrcdIndustrialField,
        BarcodeProtocol.ITF => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.UPCA => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.UPCE => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.JAN13 => Resource.DlgBrcdShippingDistAndPublication,
        BarcodeProtocol.JAN8 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.CODABLAR => Resource.DlgBrcdMailandPubMngment,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.GS1_128 => Resource.DlgBrcdShippingDistAndMedical,
        BarcodeProtocol.POSTNET => Resource.DlgBrcdMail,
        BarcodeProtocol.LaserBarcode => Resource.DlgBrcdLaserDiscPlayer,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.CustomerBarcode => Resource.DlgBrcdMail,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.QRCode => Resource.DlgBrcdGeneral,
        BarcodeProtocol.DataMatrix => Resource.DlgBrcdElectronics,
        BarcodeProtocol.RSS14 => Resource.DlgBrcdShippingDistAndMedical,
        BarcodeProtocol.MaxiCode => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.GS1Composite => Resource.DlgBrcdShippingandDist,
        BarcodeProtocol.AztecCode => Resource.DlgBrcdGeneral,
        BarcodeProtocol.IntelligentMail => Resource.DlgBrcdMail,
        _ => "",
    };

    /// <summary>
    /// Localized symbology class: one-dimensional, stacked 2D, matrix 2D, or linear plus stacked
    /// for GS1 Composite.
    /// </summary>
    private string FormatOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.Code39 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.GS1_128 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.ITF => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.CODABLAR => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.UPCA => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.UPCE => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.JAN13 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.JAN8 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.POSTNET => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.CustomerBarcode => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.LaserBarcode => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.RSS14 => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.IntelligentMail => Resource.DlgBrcdOneDimn,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdTwoDimnStacked,
        BarcodeProtocol.QRCode => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.DataMatrix => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.MaxiCode => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.AztecCode => Resource.DlgBrcdTwoDimnMatrix,
        BarcodeProtocol.GS1Composite => Resource.DlgBrcdLinearBrcd2DBrcdStacked,
        _ => "",
    };

    /// <summary>
    /// Localized description of the characters each protocol accepts. It is display text only and
    /// is not used for validation here.
    /// </summary>
    private string CharKindOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.Code39 => Resource.DlgBrcd09AZ,
        BarcodeProtocol.CODE128 => Resource.DlgBrcdAllASCIIChar,
        BarcodeProtocol.GS1_128 => Resource.DlgBrcdAllASCIIChar,
        BarcodeProtocol.ITF => Resource.DlgBrcd09,
        BarcodeProtocol.CODABLAR => Resource.DlgBrcd09AD,
        BarcodeProtocol.UPCA => Resource.DlgBrcd09,
        BarcodeProtocol.UPCE => Resource.DlgBrcd09,
        BarcodeProtocol.JAN13 => Resource.DlgBrcd09,
        BarcodeProtocol.JAN8 => Resource.DlgBrcd09,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcd09,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcd09,
        BarcodeProtocol.POSTNET => Resource.DlgBrcd09,
        BarcodeProtocol.CustomerBarcode => Resource.DlgBrcdCustomerBrcdChars,
        BarcodeProtocol.LaserBarcode => Resource.DlgBrcd09,
        BarcodeProtocol.RSS14 => Resource.DlgBrcd09AZaz,
        BarcodeProtocol.IntelligentMail => Resource.DlgBrcd09,
        BarcodeProtocol.PDF417 => Resource.DlgBrcdAllChar,
        BarcodeProtocol.QRCode => Resource.DlgBrcdAllChar,
        BarcodeProtocol.DataMatrix => Resource.DlgBrcdAllChar,
        BarcodeProtocol.MaxiCode => Resource.DlgBrcdAllChar,
        BarcodeProtocol.AztecCode => Resource.DlgBrcdAllChar,
        BarcodeProtocol.GS1Composite => Resource.DlgBrcd09AZaz,
        _ => "",
    };
    /// <summary>
    /// Localized length limits. The resource name encodes the range; for example
    /// DlgBrcd111CheckDigit is the UPC-A text and DlgBrcd121CheckDigit the JAN13 text, which by
    /// their names read as 11 or 12 digits plus a check digit.
    /// </summary>
    private string DigitsRangeOf(BarcodeProtocol protocol) => protocol switch
    {
        BarcodeProtocol.Code39 => Resource.DlgBrcd1250,
        BarcodeProtocol.CODE128 => Resource.DlgBrcd1250,
        BarcodeProtocol.GS1_128 => Resource.DlgBrcd1250,
        BarcodeProtocol.ITF => Resource.DlgBrcd1250,
        BarcodeProtocol.CODABLAR => Resource.DlgBrcd3250,
        BarcodeProtocol.UPCA => Resource.DlgBrcd111CheckDigit,
        BarcodeProtocol.UPCE => Resource.DlgBrcd61CheckDigit,
        BarcodeProtocol.JAN13 => Resource.DlgBrcd121CheckDigit,
        BarcodeProtocol.JAN8 => Resource.DlgBrcd71CheckDigit,
        BarcodeProtocol.ISBN2 => Resource.DlgBrcd141CheckDigit,
        BarcodeProtocol.ISBN5 => Resource.DlgBrcd171CheckDigit,
        BarcodeProtocol.POSTNET => Resource.DlgBrcd5911,
        BarcodeProtocol.CustomerBarcode => Resource.DlgBrcd799,
        BarcodeProtocol.LaserBarcode => Resource.DlgBrcd3579111315,
        BarcodeProtocol.RSS14 => Resource.DlgBrcd174,
        BarcodeProtocol.IntelligentMail => Resource.DlgBrcd2031,
        BarcodeProtocol.PDF417 => Resource.DlgBrcd12710,
        BarcodeProtocol.QRCode => Resource.DlgBrcd17089,
        BarcodeProtocol.DataMatrix => Resource.DlgBrcd13116,
        BarcodeProtocol.MaxiCode => Resource.DlgBrcd1138,
        BarcodeProtocol.AztecCode => Resource.DlgBrcd13832,
        BarcodeProtocol.GS1Composite => Resource.DlgBrcd22960,
        _ => "",
    };
}
