/*
 * Checks and trims barcode input text for each symbology. Numbering spans are marked with "[>" and
 * "<]" tags. NumberOfNumberingFormat checks that those tags pair up, and ValidDataFormat uses it,
 * strips the tags, matches the caller's regex and compares the remaining length with a digit count
 * or the GetMaxLength limit. TruncateData cuts text to a digit count without counting tags or,
 * optionally, parentheses. The other helpers filter characters or split strings and share no
 * state.
 */
using System.Linq;

namespace PrinoRa.Wpf.Model;

public static class BarcodeDataFormatter
{
    ///<summary>
    ///採番データの個数を返却
    ///</summary>
    public static int? NumberOfNumberingFormat(string data)
    {
        const string startTag = @"[>";
        const string endTag = @"<]";

        if (string.IsNullOrEmpty(data))
        {
            return 0;
        }

        // Start tags pair with end tags by position, so the i-th "[>" must come before the i-th
        // "<]" and the text between must hold no other tag. E.g. "A[>12<]B" gives 1; "[>[>1<]<]"
        // gives null because its first span holds "[>1"; "<]x[>" gives null because its end
        // precedes its start.
        System.Text.RegularExpressions.MatchCollection matchStart = (new System.Text.RegularExpressions.Regex(@"\[>")).Matches(data);
        System.Text.RegularExpressions.MatchCollection matchEnd = (new System.Text.RegularExpressions.Regex(@"<\]")).Matches(data);
        if (matchStart.Count != matchEnd.Count)
        {
            return null;
        }
        int totalCnt = matchStart.Count;
        bool validData = true;
        for (int i = 0; i < totalCnt; i++)
        {
            int start = matchStart[i]!.Index;
            int end = matchEnd[i]!.Index;
            string val = (end > start) ? data.Substring(start + 2, (matchEnd[i]!.Index - matchStart[i]!.Index) - 2) : "";
            if (((start > end) || (val.Contains(startTag))) || (val.Contains(endTag)))
            {
                validData = false;
                break;
            }
        }
        if (!validData)
        {
            return null;
        }
        else
        {
            return totalCnt;
        }
    }

    public static bool ValidDataFormat(string? data, LibLbx.BarcodeProtocol protocol, string regexPattern, int numOfDigits, bool removeParenthese = false, AllBarcodesModelId modelId = AllBarcodesModelId.Unknown, int maxNumOfNumbering = 1, CodaBarStartStopCodeId startStopCode = CodaBarStartStopCodeId.Manual)
    {
        if (data == null)
        {
            return false;
        }
        // Empty input passes before any tag, regex or length check.
        if (data.Length == 0)
        {
            return true;
        }
        var numberingCount = NumberOfNumberingFormat(data);
        if (numberingCount == null)
        {
            return false;
        }
        if (numberingCount > maxNumOfNumbering)
        {
            return false;
        }
        // Tags are removed before the regex and length checks so they never count as data.
        data = data.Replace("[>", "").Replace("<]", "");

        int delta = 0;
        // With automatic start/stop codes, the caller's pattern is replaced by one without
        // start/stop letters, and delta adds the two automatic characters to the length.
        if (protocol == LibLbx.BarcodeProtocol.CODABAR && startStopCode != CodaBarStartStopCodeId.Manual)
        {
            regexPattern = @"^[-0-9\$/:\+\.]*";
            delta = 2;
        }
        if (removeParenthese && protocol == LibLbx.BarcodeProtocol.EAN128)
        {
            data = data.Replace("(", "").Replace(")", "");
        }
        // Only "$" is appended, so the caller's pattern supplies its own start anchor; the CODABAR
        // pattern above becomes a full match of its allowed characters.
        var regex = new System.Text.RegularExpressions.Regex($"{regexPattern}$");
        if (!regex.IsMatch(data))
        {
            return false;
        }
        // 入力文字列数が上限文字列数を超えているかチェック
        var maxLen = GetMaxLength(data, protocol, modelId);
        // IMB allows 20 characters beyond its GetMaxLength value of 11, i.e. 31.
        if (protocol == LibLbx.BarcodeProtocol.IMB) maxLen += 20;
        // -1 means use the protocol limit; with it, an unlisted protocol's -1 limit fails every
        // input that reaches this check.
        if (numOfDigits == -1)
        {
            if (data.Length + delta > maxLen)
                return false;
        }
        else
        {
            if (data.Length + delta > numOfDigits)
                return false;
        }
        return true;
    }

    /// <summary>
    /// 入力データを指定桁数に切りそろえる
    /// </summary>
    public static string TruncateData(string data, int numOfDigits, LibLbx.BarcodeProtocol _protocol, bool removeParenthese = false, CodaBarStartStopCodeId startStopCode = CodaBarStartStopCodeId.Manual)
    {
        // -1 means no digit limit, so the data is returned as is.
        if (string.IsNullOrEmpty(data) || numOfDigits == -1)
        {
            return data;
        }
        if (_protocol == LibLbx.BarcodeProtocol.CODABAR && startStopCode != CodaBarStartStopCodeId.Manual)
        {
            //開始文字、終了文字がある場合は、２文字分減らして入力文字数としてみなす
            numOfDigits -= 2;
        }
        if (data.Length <= numOfDigits) { return data; }
        else
        {
            // The loop pushes the cut point past characters that are not digits: each tag adds 2
            // and is stepped over, and each parenthesis adds 1 when removeParenthese is set. It
            // stops once i reaches numOfDigits + remove. E.g. "[>123<]45" with 4 digits ends with
            // remove 4 and the cut "[>123<]4", which holds four digits plus the tags.
            int remove = 0;
            string truncateData;
            // "[>", "<]" は除いた状態で判定
            for (int i = 0; i < data.Length; i++)
            {
                // ( と ) を除くかどうか
                if (removeParenthese)
                {
                    // ( と ) を除いた時に、途中に ( or ) が入ってまった場合は、規定値以上にする
                    if ((data[i] == '(') || (data[i] == ')'))
                    {
                        remove++;
                    }
                }

                if (i + 2 <= data.Length)
                {
                    // [>, <] を除いた時に、途中に [> or <] が入ってまった場合は、規定値以上にする
                    if ((data.Substring(i, 2) == "[>") || (data.Substring(i,2) == "<]"))
                    {
                        remove += 2;
                        i++;
                    }
                }

                if (i >= numOfDigits + remove) { break;}
            }

            // All the counted characters fit, so nothing is cut.
            if (numOfDigits + remove > data.Length)
            {
                return data;
            }

            if (_protocol == LibLbx.BarcodeProtocol.CODABAR && startStopCode == CodaBarStartStopCodeId.Manual)
            {
                System.Text.RegularExpressions.MatchCollection matchCollection = (new System.Text.RegularExpressions.Regex(@"[A-Da-d]")).Matches(data);
                // Exactly two A–D letters (either case) are taken as start and stop codes, and the
                // cut keeps the last character as the stop code: "A12345B" with 5 digits becomes
                // "A123B".
                if (matchCollection.Count == 2)
                {
                    truncateData = data.Substring(0, numOfDigits + remove - 1) + data[data.Length - 1];
                }
                else
                {
                    truncateData = data.Substring(0, numOfDigits + remove);
                }
            }
            else
            {
                truncateData = data.Substring(0, numOfDigits + remove);
            }

            //切りそろえた結果採番フォーマットが壊れた場合は、変換前に戻して再度切りそろえる
            if (!NumberOfNumberingFormat(truncateData).HasValue)
            {
                // If the cut split a tag pair, the tags are dropped and the text is cut again:
                // "12[>345<]" with 3 digits first cuts "12[>3", which does not pair, and the retry
                // on "12345" returns "123".
                return TruncateData(data.Replace("[>", "").Replace("<]", ""), numOfDigits, _protocol, removeParenthese, startStopCode);
            }
            return truncateData;
        }
    }

    public static int GetMaxLength(string data, LibLbx.BarcodeProtocol protocol, AllBarcodesModelId modelId)
    {
        switch (protocol)
        {
            case LibLbx.BarcodeProtocol.CODE39:
            case LibLbx.BarcodeProtocol.CODE128:
            case LibLbx.BarcodeProtocol.CODABAR:
            case LibLbx.BarcodeProtocol.EAN128:
                return 250;
            case LibLbx.BarcodeProtocol.UPCA:
                return 11;
            case LibLbx.BarcodeProtocol.UPCE:
                return 6;
            case LibLbx.BarcodeProtocol.EAN13:
                return 12;
            case LibLbx.BarcodeProtocol.EAN8:
                return 7;
            case LibLbx.BarcodeProtocol.ITF25:
                return 250;
            case LibLbx.BarcodeProtocol.ISBN2:
                return 14;
            case LibLbx.BarcodeProtocol.ISBN5:
                return 17;
            case LibLbx.BarcodeProtocol.QRCODE:
                // The 2D codes get a higher limit when the data is all digits; an empty string
                // also counts as all digits.
                return (new System.Text.RegularExpressions.Regex(@"^[0-9]*$")).IsMatch(data) ? 7089 : 1817;
            case LibLbx.BarcodeProtocol.DATAMATRIX:
                return (new System.Text.RegularExpressions.Regex(@"^[0-9]*$")).IsMatch(data) ? 3116 : 777;
            case LibLbx.BarcodeProtocol.PDF417:
                return (new System.Text.RegularExpressions.Regex(@"^[0-9]*$")).IsMatch(data) ? 2710 : 1850;
            case LibLbx.BarcodeProtocol.MAXICODE:
                return (new System.Text.RegularExpressions.Regex(@"^[0-9]*$")).IsMatch(data) ? 138 : 93;
            case LibLbx.BarcodeProtocol.AZTECCODE:
                return (new System.Text.RegularExpressions.Regex(@"^[0-9]*$")).IsMatch(data) ? 3832 : 3067;
            case LibLbx.BarcodeProtocol.DATABAR:
            case LibLbx.BarcodeProtocol.GS1COMPOSITE:
                return GetGS1MaxLength(data, modelId);
            case LibLbx.BarcodeProtocol.POSTNET:
                return 11;
            case LibLbx.BarcodeProtocol.NEWPOST:
                return 99;
            case LibLbx.BarcodeProtocol.IMB:
                return 11;
            default:
                return -1;
        }
    }

    public static int GetGS1MaxLength(string data, AllBarcodesModelId modelId)
    {
        // Among DataBar models, the expanded and expanded-stacked ones, including their composite
        // variants, allow 74 digits or 40 other characters, and the rest allow 15. Other models
        // use the limit of their 1D protocol, with EAN128 capped at 48 instead of 250.
        if (BarcodeEnumUtil.IsGS1DataBar(modelId))
        {
            int maxValue;
            if (modelId == AllBarcodesModelId.DataBar_Expanded ||
                modelId == AllBarcodesModelId.DataBar_ExpandedStacked ||
                modelId == AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCA ||
                modelId == AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedCCB ||
                modelId == AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCA ||
                modelId == AllBarcodesModelId.Gs1Composite_GS1DatabarExpandedStackedCCB)
            {
                maxValue = (new System.Text.RegularExpressions.Regex(@"^[0-9]*$")).IsMatch(data) ? 74 : 40;
            }
            else
            {
                maxValue = 15;
            }
            return maxValue;
        }
        else
        {
            LibLbx.BarcodeProtocol protocol = BarcodeEnumUtil.Get1DBarcodeProtocol(modelId);
            return protocol == LibLbx.BarcodeProtocol.EAN128 ? 48 : GetMaxLength(data, protocol, AllBarcodesModelId.Unknown);
        }
    }

    public static int GetMinLength(LibLbx.BarcodeProtocol protocol)
    {
        switch (protocol)
        {
            case LibLbx.BarcodeProtocol.CODABAR:
                return 3;
            case LibLbx.BarcodeProtocol.GS1COMPOSITE:
                return 2;
            case LibLbx.BarcodeProtocol.POSTNET:
                return 5;
            case LibLbx.BarcodeProtocol.NEWPOST:
                return 7;
            case LibLbx.BarcodeProtocol.IMB:
                return 0;
            default:
                // Protocols not listed need at least one character.
                return 1;
        }
    }

    ///<summary>
    ///英字を削除
    ///</summary>
    public static string RemoveAlphabet(string data)
    {
        const string regex = @"[a-zA-Z]";
        return System.Text.RegularExpressions.Regex.Replace(data, regex, string.Empty);
    }

    /// <summary>
    /// 日付時刻の文字列をセパレータで分解し指定したインデックスに一致する文字列を取得する
    /// </summary>
    /// <param name="data">全文字列</param>
    /// <param name="separator">区切り文字</param>
    /// <param name="index">取得するインデックス</param>
    /// <returns>分解した文字列</returns>
    public static string GetPartData(string data, string separator, int index)
    {
        if (string.IsNullOrEmpty(data))
        {
            return "";
        }

        var splited = data.Split(separator);
        // From index 3 on, the remaining parts are joined back, so the last piece keeps its
        // separators: "a-b-c-d-e" with "-" and index 3 gives "d-e". An index past the end gives
        // "".
        if (3 <= index)
        {
            return string.Join(separator, splited.Skip(index));
        }
        return splited.ElementAtOrDefault(index) ?? "";
    }

    /// <summary>
    /// ASCIIコードに収まるかどうか
    /// </summary>
    public static bool IsAsciiOnly(string data)
    {
        // Only printable ASCII from space through tilde passes; control characters fail and an
        // empty string passes.
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[\x20-\x7E]*$");
        return regex.IsMatch(data);
    }

    /// <summary>
    /// 数値のみ
    /// </summary>
    public static string KeepOnlyNumber(string data)
    {
        // The class [0-9] matches only ASCII digits, so full-width digits are removed as well.
        const string regex = @"[^0-9]"; // 数字以外
        return System.Text.RegularExpressions.Regex.Replace(data, regex, string.Empty);
    }
}
