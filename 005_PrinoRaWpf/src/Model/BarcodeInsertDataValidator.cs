/*
 * Judges whether barcode data can be inserted by running checks in a fixed order, where the first
 * rule that applies decides. Empty data fails. DataMatrix and split Maxicode check each of their
 * parts, and zero fill passes. Fixed-length protocols must reach the maximum length, auto digits
 * must reach the minimum, and otherwise the configured length must match.
 */
using System;
using System.Linq;
using LibLbx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// バーコード挿入データの妥当性を判定する静的ユーティリティクラス。
/// </summary>
public static class BarcodeInsertDataValidator
{
    /// <summary>
    /// バーコード挿入可能かを判定する。
    /// 部品データの空文字判定とバーコードプロトコル固有の桁数チェックを行う。
    /// </summary>
    public static bool IsInsertable(BarcodeProperty? property)
    {
        if (property is null) return false;

        var data = property.Data ?? string.Empty;
        if (data.Length == 0) return false;

        var protocol = property.Protocol;

        // DataMatrix は 2 行とも入力されている必要がある
        if (protocol == BarcodeProtocol.DATAMATRIX)
        {
            // Splitting on CRLF, "A\r\nB" passes while "A\r\n" fails on an empty second line;
            // lines past the second are not checked.
            var parts = data.Split(new[] { "\r\n" }, StringSplitOptions.None);
            return parts.Length >= 2 && parts[0].Length > 0 && parts[1].Length > 0;
        }

        // Maxicode の分割モードはカンマ区切りの 4 値すべてが必要
        if (protocol == BarcodeProtocol.MAXICODE && IsMaxiCodeSeparated(property))
        {
            var parts = data.Split(new[] { "," }, StringSplitOptions.None);
            // "1,2,3,4" passes, while "1,2,,4" and "1,2,3" fail.
            return parts.Length == 4 && parts.All(part => part.Length > 0);
        }

        // 0 詰めが有効な場合は常に挿入可能
        if (BarcodePropertyOperator.GetIsFillZero(property)) return true;

        // 固定長プロトコルは最大長と一致しているか
        if (FixedLengthProtocols.Contains(protocol))
        {
            return data.Length == BarcodeDataFormatter.GetMaxLength(data, protocol, AllBarcodesModelId.Unknown);
        }

        // 自動調整有効の可変長プロトコルは最小長以上か
        if (BarcodePropertyOperator.GetIsAutoDigits(property))
        {
            return data.Length >= BarcodeDataFormatter.GetMinLength(protocol);
        }

        // 上記以外は設定された桁数と一致しているか
        return data.Length == BarcodePropertyOperator.GetLength(property);
    }

    private static bool IsMaxiCodeSeparated(BarcodeProperty property)
    {
        // A null MaxicodeData fails this test, so such a Maxicode falls through to the length
        // rules below.
        return property.MaxicodeData?.Model is MaxicodeModel.MaxiModel3 or MaxicodeModel.MaxiModel2;
    }

    /// <summary>
    /// These protocols are judged by the maximum length, unless zero fill has already accepted
    /// them.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<BarcodeProtocol> FixedLengthProtocols = new()
    {
        BarcodeProtocol.EAN8,
        BarcodeProtocol.EAN13,
        BarcodeProtocol.UPCA,
        BarcodeProtocol.UPCE,
        BarcodeProtocol.ISBN2,
        BarcodeProtocol.ISBN5,
    };
}
