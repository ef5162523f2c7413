/*
 * Picks the current printer's X resolution for printing.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// 印刷パラメータ算出の際に問い合わせるプリンタ解像度情報末端のユーティリティ。
/// </summary>
public static class PrinterResolutionUtil
{
    /// <summary>
    /// 印刷時のX解像度を取得する<br/>
    /// </summary>
    public static int GetStandardXResolution(this ILbx lbx)
    {
        var resolutions = lbx.GetCurrentPrinterResolutionList();
        // Prefers the first square entry: [600x300, 300x300] gives 300, and with no square entry
        // the first entry's Width, here 600, is used.
        var standardResolution = resolutions.FirstOrDefault(x => x.Width == x.Height);
        if(standardResolution == default)
            standardResolution = resolutions.FirstOrDefault();

        return standardResolution.Width;
    }
}
