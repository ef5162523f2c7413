using LibLbx;

namespace LbxViewBase.Wpf.Util;

/// <summary>
/// Fills a barcode property with the default sample data and display settings for its current
/// protocol, so a new barcode renders something at once.
/// </summary>
public static class PtBarcodeObjectUtil
{
    /// <summary>
    /// The caller sets Protocol first; this reads it and writes Data and BarcodeData back onto the
    /// same instance.
    /// </summary>
    public static void SetInitialValue(in BarcodeProperty property)
    {
        // A fresh BarcodeData is built every time, so any earlier linear settings on the property
        // are replaced, not merged.
        var barcodeData = new BarcodeData();

        // Protocols with their own settings object (PDF417, QR code, Data Matrix, DataBar,
        // MaxiCode, GS1 Composite, Aztec) edit that sub-object in place; the linear protocols fill
        // the local barcodeData.
        switch (property.Protocol)
        {
            case BarcodeProtocol.Code128:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.Ratio = BarcodeRatio.W2W_25;
                barcodeData.CharAlign = BarcodeAlign.Center;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.ShowCheckDigit = false;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                break;
            case BarcodeProtocol.Nw7:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.Ratio = BarcodeRatio.W2W_25;
                barcodeData.ShowChar = true;
                barcodeData.ShowBearerBar = false;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                barcodeData.ShowCheckDigit = false;
                break;
            case BarcodeProtocol.Ean8:
                property.Data = "01234567890";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.UpdE:
                property.Data = "012345";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.Upca:
                property.Data = "012345678901";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.Upce:
                property.Data = "0123456";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.Code39:
                property.Data = "A0123456789A";
                barcodeData.Width = 8;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.Ratio = BarcodeRatio.W2W_25;
                barcodeData.ShowCheckDigit = false;
                break;
            case BarcodeProtocol.Itf:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.CharAlign = BarcodeAlign.Center;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                break;
            case BarcodeProtocol.Cdb:
                property.Data = "0123456789";
                barcodeData.Width = 8;
                barcodeData.CharAlign = BarcodeAlign.Center;
                barcodeData.ShowChar = true;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                barcodeData.RemoveParentheses = true;
                break;
            case BarcodeProtocol.Jan13:
                property.Data = "01234567890123";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            case BarcodeProtocol.Jan128:
                property.Data = "01234567890123456";
                barcodeData.Width = 8;
                barcodeData.ZeroFill = false;
                barcodeData.EqualizeBar = false;
                barcodeData.ShowCheckDigit = true;
                barcodeData.AddSpace = true;
                break;
            // Column and Row are stored even though both are automatic, so they are the starting
            // values when auto is switched off.
            case BarcodeProtocol.Pdf417:
                property.Data = "0123456789";
                var pdf417 = property.Pdf417Data;
                pdf417.Width = Pdf417Width.Mm_0_900;
                pdf417.EccLevel = 0;
                pdf417.Model = Pdf417Model.Standard;
                pdf417.ColumnAuto = true;
                pdf417.RowAuto = true;
                pdf417.Column = 4;
                pdf417.Row = 90;
                pdf417.Joint = false;
                pdf417.JointCount = 2;
                pdf417.JointSpace = 8;
                pdf417.JointVertical = false;
                break;
            // SeparateChar stays empty while Separate is false; SeparateKind only matters once
            // separation is enabled.
            case BarcodeProtocol.Qrcode:
                property.Data = "0123456789";
                var qrCode = property.QrcodeData;
                qrCode.Model = QrcodeModel.Model2;
                qrCode.EccLevel = QrcodeEccLevel.M;
                qrCode.Separate = false;
                qrCode.SeparateKind = QrcodeSeperator.Space;
                qrCode.SeparateChar = "";
                qrCode.CellSize = QrcodeCellSize.Mm_0_540;
                qrCode.VerAuto = true;
                qrCode.Version = 1;
                qrCode.Joint = false;
                qrCode.JointAuto = false;
                qrCode.JointCount = 16;
                qrCode.JointSpace = 8;
                qrCode.JointVertical = false;
                break;
            case BarcodeProtocol.Datamatrix:
                property.Data = "0123456789";
                var datamatrix = property.DatamatrixData;
                datamatrix.Model = DatamatrixModel.Standard;
                datamatrix.AddFnc1 = false;
                datamatrix.Separate = false;
                datamatrix.SeparateKind = DatamatrixSeperator.Space;
                datamatrix.SeparateChar = "";
                datamatrix.CellSize = DatamatrixCellSize.Mm_0_540;
                datamatrix.Macro = DatamatrixMacro.None;
                datamatrix.Joint = false;
                datamatrix.JointAuto = false;
                datamatrix.JointCount = 16;
                datamatrix.JointSpace = 8;
                datamatrix.JointVertical = false;
                break;
            case BarcodeProtocol.Databar:
                property.Data = "0123456789";
                var databar = property.DatabarData;
                databar.Model = DatabarModel.Type01;
                databar.Width = 8;
                databar.IsAutoLength = true;
                databar.Add01Prefix = false;
                databar.ShowChar = true;
                databar.CharAlign = BarcodeAlign.Center;
                databar.ExpandingColumNumber = 4;
                databar.AddSpace = true;
                break;
            // MaxiCode has no Data string of its own here beyond the sample; only the mode and
            // joint settings are set.
            case BarcodeProtocol.Maxicode:
                property.Data = "0123456789";
                var maxicode = property.MaxicodeData;
                maxicode.Model = MaxicodeModel.Mode2;
                maxicode.Joint = false;
                maxicode.JointCount = 8;
                maxicode.JointSpace = 8;
                maxicode.JointVertical = false;
                break;
            // The two sample lines are separated by CRLF and appear to fill the two parts of the
            // composite symbol.
            case BarcodeProtocol.Gs1Composite:
                property.Data = "0123456789\r\n0123456789";
                var gs1Composite = property.Gs1CompositeData;
                gs1Composite.Model = Gs1CompositeModel.Standard;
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
            // SymbolSize 4 is kept as a starting value while SymbolSizeAuto picks the real size.
            case BarcodeProtocol.Azteccode:
                property.Data = "0123456789";
                var azteccode = property.AzteccodeData;
                azteccode.Model = AzteccodeModel.Standard;
                azteccode.CellSize = AzteccodeCellSize.Mm_0_540;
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
            // Only a short sample and a fixed Length are set here; the other display flags keep
            // the BarcodeData defaults.
            case BarcodeProtocol.Ean13:
                property.Data = "01234";
                barcodeData.Length = 11;
                barcodeData.AddSpace = true;
                barcodeData.IsAutoLength = true;
                barcodeData.ZeroFill = false;
                break;
            case BarcodeProtocol.Ean8NDigitPlus:
                property.Data = "0123456";
                barcodeData.ShowCheckDigit = true;
                break;
            case BarcodeProtocol.PharmacodeOneTrack:
                barcodeData.Length = 11;
                property.Data = "01234567890123456789";
                barcodeData.IsAutoLength = true;
                break;
            // These protocols get no sample data and keep a default BarcodeData, so Data keeps
            // whatever value it already had.
            case BarcodeProtocol.Industrial2of5:
            case BarcodeProtocol.Nec2of5:
            case BarcodeProtocol.Itf13Digit:
            case BarcodeProtocol.Upca2Digit:
            case BarcodeProtocol.Upce2Digit:
            case BarcodeProtocol.Ean13with2Digitplus:
            case BarcodeProtocol.Ean8with2Digitplus:
            case BarcodeProtocol.Plessey:
            case BarcodeProtocol.Customer2of5:
            case BarcodeProtocol.IataOneTrack:
            case BarcodeProtocol.Utf8QrCode:
            case BarcodeProtocol.GridMaxicode:
            default:
                break;
        }

        // Assigned after the switch so every protocol, including the default branch, ends with a
        // new BarcodeData.
        property.BarcodeData = barcodeData;
    }
}
