/*
 * Supplies the built-in barcode layouts for 13-digit and 8-digit codes, each split into named
 * segments whose lengths add up to the code length. Every call builds new instances.
 */
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Utils;

public static class CustomBarcodeUtil
{
    public static List<FormatDetail> GetJan13DefaultFormat()
    {
        // Segment lengths here total 13 (2+5+1+4+1, 2+5+5+1, 2+6+4+1), and only the first layout
        // passes true as its first bool argument.
        var format1 = new FormatDetail("フラグ(2)アイテムコード(5)PCD(1)価格(4)CD(1)", [
            new("フラグ", 2, "", ""), new("アイテムコード", 5, "", ""), new("PCD", 1, "", ""), new("価格", 4, "", ""), new("CD", 1, "", ""),
        ], true, true);

        var format2 = new FormatDetail("フラグ(2)アイテムコード(5)価格(5)CD(1)", [
            new("フラグ", 2, "", ""), new("アイテムコード", 5, "", ""), new("価格", 5, "", ""), new("CD", 1, "", ""),
        ], false, true);

        var format3 = new FormatDetail("フラグ(2)アイテムコード(6)価格(4)CD(1)", [
            new("フラグ", 2, "", ""), new("アイテムコード", 6, "", ""), new("価格", 4, "", ""), new("CD", 1, "", ""),
        ], false, true);

        return [format1, format2, format3];
    }

    public static List<FormatDetail> GetJan8DefaultFormat()
    {
        // These layouts total 8: 1+2+1+3+1 and 1+2+4+1.
        var format1 = new FormatDetail("フラグ(1)アイテムコード(2)PCD(1)価格(3)CD(1)", [
            new("フラグ", 1, "", ""), new("アイテムコード", 2, "", ""), new("PCD", 1, "", ""), new("価格", 3, "", ""), new("CD", 1, "", ""),
        ], true, true);

        var format2 = new FormatDetail("フラグ(1)アイテムコード(2)価格(4)CD(1)", [
            new("フラグ", 1, "", ""), new("アイテムコード", 2, "", ""), new("価格", 4, "", ""), new("CD", 1, "", ""),
        ], false, true);

        return [format1, format2];
    }
}
