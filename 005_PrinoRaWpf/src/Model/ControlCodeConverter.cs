/*
 * Turns a barcode control code into one printable character so it can be shown on screen. The five
 * remapped codes get fixed offsets, and every other code uses its enum's numeric value. That value
 * is OR'd into 0x2400, the start of the Unicode Control Pictures block. For example, a value of
 * 0x0D becomes U+240D.
 */
using System;
using System.Collections.Generic;

namespace PrinoRa.Wpf.Model;

public static class ControlCodeConverter
{
    /// <summary>
    /// The order of this list is the order callers see. The field is readonly, but the List itself
    /// can still be changed.
    /// </summary>
    public static readonly List<BarcodeControlCode> AllControlCodes =
    [
        BarcodeControlCode.NUL,
        BarcodeControlCode.SOH,
        BarcodeControlCode.STX,
        BarcodeControlCode.ETX,
        BarcodeControlCode.EOT,
        BarcodeControlCode.ENQ,
        BarcodeControlCode.ACK,
        BarcodeControlCode.BEL,
        BarcodeControlCode.BS,
        BarcodeControlCode.HT,
        BarcodeControlCode.LF,
        BarcodeControlCode.VT,
        BarcodeControlCode.FF,
        BarcodeControlCode.CR,
        BarcodeControlCode.SO,
        BarcodeControlCode.SI,
        BarcodeControlCode.DLE,
        BarcodeControlCode.DC1,
        BarcodeControlCode.DC2,
        BarcodeControlCode.DC3,
        BarcodeControlCode.DC4,
        BarcodeControlCode.NAK,
        BarcodeControlCode.SYN,
        BarcodeControlCode.ETB,
        BarcodeControlCode.CAN,
        BarcodeControlCode.EM,
        BarcodeControlCode.SUB,
        BarcodeControlCode.ESC,
        BarcodeControlCode.FS,
        BarcodeControlCode.GS,
        BarcodeControlCode.RS,
        BarcodeControlCode.US,
        BarcodeControlCode.DEL,
        BarcodeControlCode.FNC1,
        BarcodeControlCode.FNC2,
        BarcodeControlCode.FNC3,
        BarcodeControlCode.FNC4,
    ];

    public static string ConvertToVisibleString(BarcodeControlCode controlCode)
    {
        var code = controlCode switch
        {
            BarcodeControlCode.DEL => 0x21,
            BarcodeControlCode.FNC1 => 0x60,
            BarcodeControlCode.FNC2 => 0x61,
            BarcodeControlCode.FNC3 => 0x62,
            BarcodeControlCode.FNC4 => 0x63,
            _ => (int)controlCode,
        };
        // DEL maps to U+2421, the Control Pictures symbol for delete. FNC1 to FNC4 land on U+2460
        // to U+2463, the circled digits one to four.
        var visibleChar = Convert.ToChar(0x2400 | code);
        return visibleChar.ToString();
    }
}
