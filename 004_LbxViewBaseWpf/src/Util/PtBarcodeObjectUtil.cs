/*
 * Fills a barcode property with per-protocol sample data and default settings so that a new
 * barcode object shows something sensible. A fresh BarcodeData is built, filled for the linear
 * protocols and assigned to the property at the end. Every call therefore replaces earlier
 * BarcodeData settings, even for two-dimensional protocols, which leave it at its defaults. The
 * two-dimensional protocols instead set fields on their own sub-data read from the property. The
 * caller chooses Protocol before the call.
 */
using LibLbx;

namespace LbxViewBase.Wpf.Util;

public static class PtBarcodeObjectUtil
{
    /// <summary>
    /// The protocol must already be set on the property, because it alone picks the branch. Data
    /// and BarcodeData are overwritten for every protocol that has a case.
    /// </summary>
    public static void SetInitialValue(in BarcodeProperty property)
    {
        // Starts from a default-constructed BarcodeData rather than the property's current one, so
        // no setting from a previous protocol carries over.
        var barcodeData = new BarcodeData();

        switch (property.Protocol)
        {
            // Module width 8 is used by most linear protocols here. Thick25 sets the
            // wide-to-narrow bar ratio, and automatic length lets the symbol grow with the data.
            case BarcodeProtocol.CODE39:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.Ratio = BarcodeRatio.Thick25;
                barcodeData.CharAlign = BarcodeAlign.Center;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.ShowCheckDigit = false;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                break;
            case BarcodeProtocol.ITF25:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.Ratio = BarcodeRatio.Thick25;
                barcodeData.ShowChar = true;
                barcodeData.ShowBearerBar = false;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                barcodeData.ShowCheckDigit = false;
                break;
            // The samples for UPC-A, UPC-E, EAN-13 and EAN-8 each hold one digit fewer than the
            // standard symbol length: 11 of 12, 6 data digits, 12 of 13 and 7 of 8. ShowCheckDigit
            // is on for all of them.
            case BarcodeProtocol.UPCA:
                property.Data = "01234567890";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.UPCE:
                property.Data = "012345";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.EAN13:
                property.Data = "012345678901";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            // Seven digits, the EAN-8 payload without its check digit.
            case BarcodeProtocol.EAN8:
                property.Data = "0123456";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            // Codabar data is framed by start and stop characters, hence the leading and trailing
            // A around the ten digits.
            case BarcodeProtocol.CODABAR:
                property.Data = "A0123456789A";
                barcodeData.Width = 8;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.Ratio = BarcodeRatio.Thick25;
                barcodeData.ShowCheckDigit = false;
                break;
            case BarcodeProtocol.CODE128:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.CharAlign = BarcodeAlign.Center;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                break;
            // Same defaults as CODE128, plus RemoveParentheses, which is set only for the
            // GS1-style protocols EAN128 and GS1COMPOSITE.
            case BarcodeProtocol.EAN128:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.CharAlign = BarcodeAlign.Center;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                barcodeData.RemoveParentheses = true;
                break;
            // The 14-digit sample is a 12-digit EAN body plus a 2-digit add-on; the ISBN5 sample
            // is 12 plus 5, which makes 17.
            case BarcodeProtocol.ISBN2:
                property.Data = "01234567890123";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.ISBN5:
                property.Data = "01234567890123456";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            // From here to AZTECCODE, only Data and the protocol's own sub-data are set, and the
            // BarcodeData assigned at the end stays at its defaults.
            case BarcodeProtocol.PDF417:
                property.Data = "0123456789";
                var pdf417 = property.Pdf417Data;
                pdf417.Width = Pdf417Width.Mm_0_900;
                pdf417.EccLevel = 0;
                pdf417.Model = Pdf417Model.Pdf417Standard;
                pdf417.ColumnAuto = true;
                pdf417.RowAuto = true;
                // The explicit column and row counts are stored even though ColumnAuto and RowAuto
                // are on, so they are there as soon as either auto flag is turned off.
                pdf417.Column = 4;
                pdf417.Row = 90;
                pdf417.Joint = false;
                pdf417.JointCount = 2;
                pdf417.JointSpace = 8;
                pdf417.JointVertical = false;
                break;
            // Separation is off, so SeparateKind and the empty SeparateChar are inert defaults.
            // Version 1 applies only once VerAuto is cleared, and the same holds for the Joint
            // values while Joint is false.
            case BarcodeProtocol.QRCODE:
                property.Data = "0123456789";
                var qrCode = property.QrcodeData;
                qrCode.Model = QrcodeModel.QrModel2;
                qrCode.EccLevel = QrcodeEccLevel.QrEccLevelM;
                qrCode.Separate = false;
                qrCode.SeparateKind = QrcodeSeperator.QrcodeSpaceSeperator;
                qrCode.SeparateChar = "";
                qrCode.CellSize = QrcodeCellSize.Qrcodesize5;
                qrCode.VerAuto = true;
                qrCode.Version = 1;
                qrCode.Joint = false;
                qrCode.JointAuto = false;
                qrCode.JointCount = 16;
                qrCode.JointSpace = 8;
                qrCode.JointVertical = false;
                break;
            // Uses the same pattern as QR Code: a square ECC200 model with medium cells, and
            // separation, macro and joint all off.
            case BarcodeProtocol.DATAMATRIX:
                property.Data = "0123456789";
                var datamatrix = property.DatamatrixData;
                datamatrix.Model = DatamatrixModel.ECC200_Square;
                datamatrix.AddFnc1 = false;
                datamatrix.Separate = false;
                datamatrix.SeparateKind = DatamatrixSeperator.Space;
                datamatrix.SeparateChar = "";
                datamatrix.CellSize = DatamatrixCellSize.M;
                datamatrix.Macro = DatamatrixMacro.None;
                datamatrix.Joint = false;
                datamatrix.JointAuto = false;
                datamatrix.JointCount = 16;
                datamatrix.JointSpace = 8;
                datamatrix.JointVertical = false;
                break;
            // DataBar settings live in DatabarData rather than BarcodeData. ExpandingColumNumber 4
            // takes effect only for expanded models, not for the omnidirectional default chosen
            // here.
            case BarcodeProtocol.DATABAR:
                property.Data = "0123456789";
                var databar = property.DatabarData;
                databar.Model = DatabarModel.Omnidirectional_RSS14Standard;
                databar.Width = 8;
                databar.IsAutoLength = true;
                databar.Add01Prefix = false;
                databar.ShowChar = true;
                databar.CharAlign = BarcodeAlign.Center;
                databar.ExpandingColumNumber = 4;
                databar.AddSpace = true;
                break;
            case BarcodeProtocol.MAXICODE:
                property.Data = "0123456789";
                var maxicode = property.MaxicodeData;
                maxicode.Model = MaxicodeModel.MaxiModel2;
                maxicode.Joint = false;
                maxicode.JointCount = 8;
                maxicode.JointSpace = 8;
                maxicode.JointVertical = false;
                break;
            case BarcodeProtocol.GS1COMPOSITE:
                // The sample is two lines joined by CR LF, one per component of the composite
                // symbol. Each line is the same ten digits used elsewhere.
                property.Data = "0123456789\r\n0123456789";
                var gs1Composite = property.Gs1CompositeData;
                gs1Composite.Model = Gs1CompositeModel.GS1DatabarOmniCCA;
                gs1Composite.RemoveParentheses = true;
                gs1Composite.Add01Prefix = false;
                gs1Composite.ZeroFill = false;
                gs1Composite.Width = 8;
                gs1Composite.PDF417Ratio = 3;
                gs1Composite.IsAutoLength = true;
                gs1Composite.ShowChar = true;
                gs1Composite.CharAlign = BarcodeAlign.Center;
                gs1Composite.ExpandingColumNumber = 4;
                gs1Composite.AddSpace = true;
                break;
            // Symbol size 4 is kept for when SymbolSizeAuto is turned off, and MessageID starts
            // empty with joining disabled.
            case BarcodeProtocol.AZTECCODE:
                property.Data = "0123456789";
                var azteccode = property.AzteccodeData;
                azteccode.Model = AzteccodeModel.FullRange;
                azteccode.CellSize = AzteccodeCellSize.M;
                azteccode.EccLevel = 23;
                azteccode.SymbolSize = 4;
                azteccode.SymbolSizeAuto = true;
                azteccode.SymbolSizeByMouse = true;
                azteccode.Separate = false;
                azteccode.SeparateKind = AzteccodeSeperator.Space;
                azteccode.SeparateChar = "";
                azteccode.Joint = false;
                azteccode.JointAuto = false;
                azteccode.JointCount = 2;
                azteccode.JointSpace = 8;
                azteccode.JointVertical = false;
                azteccode.MessageID = "";
                break;
            // A five-digit sample with Length 11 and IsAutoLength on. Unlike the other linear
            // protocols, no module width is set, so Width keeps its BarcodeData default.
            case BarcodeProtocol.POSTNET:
                property.Data = "01234";
                barcodeData.Length = 11;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                break;
            // Only the check digit flag is set here; everything else stays at the BarcodeData
            // defaults.
            case BarcodeProtocol.NEWPOST:
                property.Data = "0123456";
                barcodeData.ShowCheckDigit = true;
                break;
            // The 20-digit sample matches the length of an Intelligent Mail tracking code.
            case BarcodeProtocol.IMB:
                barcodeData.Length = 11;
                property.Data = "01234567890123456789";
                barcodeData.IsAutoLength = true;
                break;
            // Other protocols (LASERBARCODE) get no sample data and keep a default BarcodeData, so
            // Data keeps whatever value it already had.
            default:
                break;
        }

        // Assigned last so that every protocol branch, and the default branch too, leaves the
        // property with a BarcodeData built by this call.
        property.BarcodeData = barcodeData;
    }
}
