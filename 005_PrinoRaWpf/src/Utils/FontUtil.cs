/*
 * Picks a default font name for a culture code, and tests fonts and text for multi-byte
 * characters. A culture code maps to an English family name. That name is then matched against the
 * caller's font list, either directly or through the WPF family's localized names. Separately, a
 * font name is realized as a GDI font on a 1x1 bitmap's device context so its text metrics can be
 * read. The character set it reports is then checked against a fixed set of byte values.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;
using Drawing = System.Drawing;
using FontFamily = System.Windows.Media.FontFamily;

namespace PrinoRa.Wpf.Utils;

public static class FontUtil
{
    /// <summary>
    /// Returns null when the culture has no mapped font or the list has no match; e.g. "th" gives
    /// "Tahoma", which comes back only if the list holds "Tahoma" or one of its localized names.
    /// </summary>
    public static string? SetDefalutFont(string cultureStr, string[] allFontList)
    {
        var engFontName = GetEnglishFontNameByCulture(cultureStr);
        if (engFontName == null) return null;
        return FindFontNameInList(engFontName, allFontList);
    }

    /// <summary>
    /// 指定した英語フォント名に対応するフォント名(英語）、該当しない場合は日本語フォント名を優先して取得します。
    /// 取得できない場合は、null を返します
    /// </summary>
    /// <param name="englishFontName"></param>
    /// <param name="allFontList"></param>
    /// <returns></returns>
    public static string? FindFontNameInList(string englishFontName, string[] allFontList)
    {
        // 指定した英語フォント名そのままのフォント情報が存在する
        if (allFontList.Contains(englishFontName)) return englishFontName;

        // Families に指定した英語フォント名が含まれていない場合は、取得できなかったものとする
        var fontNameMap = new FontFamily(englishFontName).FamilyNames.Values;
        // FamilyNames holds the family's localized names; if the requested English name is not
        // among them, the family is treated as not resolved.
        if (!fontNameMap.Contains(englishFontName)) return null;

        // Returns the first entry, in list order, that equals any localized name of the family.
        var jpFontNames = allFontList.Where(fontNameMap.Contains);
        return jpFontNames?.FirstOrDefault();
    }

    /// <summary>
    /// カルチャアドレス文字列から、デフォルトとして適切なフォントの英語名を取得する
    /// </summary>
    /// <param name="cultureStr"></param>
    /// <returns></returns>
    public static string? GetEnglishFontNameByCulture(string cultureStr)
    {
        // Matching is exact and case-sensitive, so "zh-hant" or "zh-TW" fall through to null.
        return cultureStr switch
        {
            "cs" or "hu" or "pl" or "vi" or "ru" or "tr" => "Arial",
            "th" => "Tahoma",
            "zh-Hant" => "PMingLiU",
            "zh-Hans" => "SimSun",
            "ko" => "Gulim",
            _ => null,
        };
    }

    [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
    private static extern bool GetTextMetricsW(nint hdc, out TEXTMETRICW lptm);

    [DllImport("gdi32.dll")]
    private static extern nint SelectObject(nint hdc, nint hgdiobj);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(nint hgdiobj);

    private static readonly byte[] MultiByteCharSets = [128, 129, 134, 136];

    /// <summary>
    /// Sequential layout with Unicode chars keeps the four char fields at 2 bytes each, matching
    /// the wide-character structure that GetTextMetricsW fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct TEXTMETRICW
    {
        public int tmHeight;
        public int tmAscent;
        public int tmDescent;
        public int tmInternalLeading;
        public int tmExternalLeading;
        public int tmAveCharWidth;
        public int tmMaxCharWidth;
        public int tmWeight;
        public int tmOverhang;
        public int tmDigitizedAspectX;
        public int tmDigitizedAspectY;
        public char tmFirstChar;
        public char tmLastChar;
        public char tmDefaultChar;
        public char tmBreakChar;
        public byte tmItalic;
        public byte tmUnderlined;
        public byte tmStruckOut;
        public byte tmPitchAndFamily;
        public byte tmCharSet;
    }

    public static bool IsMultiByteCharSet(byte charSet)
    {
        return MultiByteCharSets.Contains(charSet);
    }

    public static bool ContainsMultiByteCode(string text)
    {
        // Null or empty text counts as containing none.
        if (string.IsNullOrEmpty(text)) return false;
        // Iterates UTF-16 code units and returns on the first match; surrogate halves (U+D800 and
        // up) fall in none of the ranges.
        foreach (char c in text)
        {
            // U+2E80..U+A71F : CJK 記号・中国式数記号・漢字の構成要素・ひらがな・カタカナ
            // U+A840..U+D7FF : ベトナム語、かな、ハングル文字
            // U+F900..U+FAFF : CJK 互換漢字
            // U+FE30..U+FE4F : CJK 結合形
            // U+FF00..U+FFEF : 全角・半角形
            if ((0x2E80 <= c && c < 0xA720) || (0xA840 <= c && c < 0xD800) || (0xF900 <= c && c < 0xFB00) || (0xFE30 <= c && c < 0xFE50) || (0xFF00 <= c && c < 0xFFF0))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// フォント名をもとに WPF で使用できるかつマルチバイトフォントであるか
    /// </summary>
    /// <param name="fontName"></param>
    /// <returns></returns>
    public static bool IsMultiByteFont(this string fontName)
    {
        // Any failure to read metrics, including an empty name, yields false instead of an
        // exception.
        if (!TryGetTextMetrics(fontName, out TEXTMETRICW tm)) return false;

        return IsMultiByteCharSet(tm.tmCharSet);
    }

    private static bool TryGetTextMetrics(string fontName, out TEXTMETRICW textMetrics)
    {
        textMetrics = default;

        if (string.IsNullOrEmpty(fontName)) return false;

        try
        {
            // The point size only serves to create the font; it does not change the character set
            // that IsMultiByteFont reads.
            using var gdiFont = new Drawing.Font(fontName, 10f);
            using var bitmap = new Drawing.Bitmap(1, 1);
            using var graphics = Drawing.Graphics.FromImage(bitmap);

            // The device context must be released before the Graphics is disposed, which the inner
            // finally ensures.
            nint hdc = graphics.GetHdc();
            nint hFont = nint.Zero;
            nint hOld = nint.Zero;

            try
            {
                hFont = gdiFont.ToHfont();
                // Selecting the font into the context makes GetTextMetricsW report on it; the
                // previous object is kept so it can be restored.
                hOld = SelectObject(hdc, hFont);
                return GetTextMetricsW(hdc, out textMetrics);
            }
            finally
            {
                // The original object is restored before the font is deleted, so the font is no
                // longer selected into the context when DeleteObject runs.
                if (hOld != nint.Zero) SelectObject(hdc, hOld);
                if (hFont != nint.Zero) DeleteObject(hFont);
                graphics.ReleaseHdc(hdc);
            }
        }
        catch
        {
            // Any exception, such as one from creating the font or bitmap, is reported as failure
            // with default metrics.
            return false;
        }
    }
}
