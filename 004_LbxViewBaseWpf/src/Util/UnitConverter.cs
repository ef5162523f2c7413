namespace LbxViewBase.Wpf.Util;

using System;

/// <summary>
/// 単位変換クラス
/// </summary>
public static class UnitConverter
{
    /// <summary>
    /// 1インチあたりのミリメートル
    /// </summary>
    public const double MmPerInch = 25.4;

    /// <summary>
    /// 単位の変換などに使われるディスプレイドライバにより定義される
    /// 論理単位系の規格値
    /// </summary>
    public const double StandardDipScale = 96.0;

    /// <summary>
    /// IA用解像度
    /// </summary>
    public const double LbxResolution = 720.0;

    #region mm <-> inch

    /// <summary>
    /// ミリメートルをインチに変換する
    /// </summary>
    /// <param name="mm">mm</param>
    /// <returns>インチ</returns>
    public static double ToInch(double mm)
    {
        return mm / MmPerInch;
    }

    /// <summary>
    /// インチをミリメートルにする
    /// </summary>
    /// <param name="inch">インチ</param>
    /// <returns>mm</returns>
    public static double ToMm(double inch)
    {
        return inch * MmPerInch;
    }

    #endregion

    #region mm, inch -> WinDIP

    /// <summary>
    /// mm を WinDIPに変換する
    /// </summary>
    /// <param name="mm">mm</param>
    /// <returns>WinDIP (ppi)</returns>
    public static double ToWinDIPFromMm(double mm)
    {
        return ToInch(mm) * StandardDipScale;
    }

    /// <summary>
    /// インチをWinDIPに変換する
    /// </summary>
    /// <param name="inch">インチ</param>
    /// <returns>WinDIP (ppi)</returns>
    public static double ToWinDIPFromInch(double inch)
    {
        return inch * StandardDipScale;
    }

    /// <summary>
    /// ミリメートルをWinDIPにする(スクリーンDPIによって変換するように変更)
    /// </summary>
    /// <param name="mm">mm</param>
    /// <param name="screenDpi">スクリーンDPI</param>
    /// <returns>WinDIP (ppi)</returns>
    public static double ToWinDIPFromMm(double mm, int screenDpi)
    {
        // Scales the 96-DPI value to the screen; for example 25.4 mm at 144 DPI is 144.
        return ToWinDIPFromMm(mm) * screenDpi / StandardDipScale;
    }

    /// <summary>
    /// インチをWinDIPにする(スクリーンDPIによって変換するように変更)
    /// </summary>
    /// <param name="inch">インチ</param>
    /// <param name="screenDpi">スクリーンDPI</param>
    /// <returns>WinDIP (ppi)</returns>
    public static double ToWinDIPFromInch(double inch, int screenDpi)
    {
        return ToWinDIPFromInch(inch) * screenDpi / StandardDipScale;
    }

    #endregion

    #region LbxUnit -> Others

    /// <summary>
    /// LBX単位をインチに変換する
    /// </summary>
    /// <param name="val">LBX単位</param>
    /// <returns>インチ</returns>
    public static double ToInchFromLbxUnit(this double val)
    {
        // LBX units are 720 per inch; for example 720 is 1 inch and 25.4 mm.
        return val / LbxResolution;
    }

    /// <summary>
    /// LBX単位をミリメートルに変換する
    /// </summary>
    /// <param name="val">LBX単位</param>
    /// <returns>ミリメートル</returns>
    public static double ToMmFromLbxUnit(this double val)
    {
        return ToInchFromLbxUnit(val) * MmPerInch;
    }

    public static double ToLbxUnitFromMm(double mm)
    {
        return ToInch(mm) * LbxResolution;
    }

    public static double ToLbxUnitFromInch(double inch)
    {
        return inch * LbxResolution;
    }
    #endregion
    #region 四捨五入

    /// <summary>
    /// Converts LBX units to inches rounded to 2 places; for example 1080 gives 1.5.
    /// </summary>
    public static double GetRoundInchValueForDisplay(double value)
    {
        return Math.Round(value / LbxResolution, 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Converts LBX units to mm rounded to 1 place; for example 720 gives 25.4.
    /// </summary>
    public static double GetRoundMmValueForDisplay(double value)
    {
        return Math.Round(value * MmPerInch / LbxResolution, 1, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Snaps the display value to 2 places with banker's rounding and then converts to LBX units.
    /// Example: 1.005 gives 1.00 and then 720. Convert.ToInt32 also rounds to even at .5.
    /// </summary>
    public static int InchValueForLbxLibFromDisplayValue(double value)
    {
        return Convert.ToInt32(
            Math.Round(
            Math.Round(value, 2, MidpointRounding.ToEven) * LbxResolution,
            2,
            MidpointRounding.AwayFromZero));
    }

    /// <summary>
    /// Snaps to 1 mm decimal and converts to LBX units; for example 10.0 mm gives 283.46, then 283.
    /// </summary>
    public static int MmValueForLbxLibFromDisplayValue(double value)
    {
        return Convert.ToInt32(Math.Round(
            Math.Round(value, 1, MidpointRounding.ToEven) / MmPerInch * LbxResolution,
            2,
            MidpointRounding.AwayFromZero));
    }
    #endregion
}
