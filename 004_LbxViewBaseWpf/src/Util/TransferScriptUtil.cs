/*
 * Removes a barcode or text object's block of custom commands from the document's transfer script.
 * The block lies between "// Start-{name}" and "// End-{name}" markers. The object's SETSEPARATOR
 * assignment lines are also dropped, and the cleaned script is written back to the summary
 * information. Nothing is written unless the object's block holds at least one line.
 */
using System;
using LibLbx;

namespace LbxViewBase.Wpf.Util;

public static class TransferScriptUtil
{
    public static void RemoveObjectScript(this ILbx? lbx, IPtObj ptObj)
    {
        if (lbx == null)
        {
            return;
        }
        // Only barcode and text objects can carry such script blocks, and an unnamed object has no
        // markers to match.
        if (ptObj is not (IBarcodeObj or ITextObj))
        {
            return;
        }

        var objName = ptObj.ObjectName;
        if (string.IsNullOrEmpty(objName))
        {
            return;
        }

        var summaryInformation = lbx.GetSummaryInformation();
        string scriptText = summaryInformation.TransferScript;
        if (string.IsNullOrEmpty(scriptText))
        {
            return;
        }

        // Stops unless a non-empty block exists between this object's markers.
        if (!IsCustomCommandSet(objName, scriptText))
        {
            return;
        }
        //セパレーター削除
        scriptText = RemoveObjectSeparator(scriptText, objName);

        // 削除位置を特定
        string startMarker = string.Format(StartMarkerPrefixFormat, objName);
        string endMarker = string.Format(EndMarkerPrefixFormat, objName);
        // The removed range runs from the start of the Start marker through the end of the End
        // marker, so both marker lines go with the block.
        int startIndex = scriptText.IndexOf(startMarker);
        int endIndex = scriptText.IndexOf(endMarker) + endMarker.Length;
        if (startIndex != -1 && endIndex != -1)
        {
            scriptText = scriptText.Substring(0, startIndex) + scriptText.Substring(endIndex);
        }

        // Then drops every whitespace-only line together with its newline, and strips every
        // carriage return, which leaves the script with LF line endings.
        scriptText = System.Text.RegularExpressions.Regex.Replace(scriptText, @"^\s*$\n|\r", "", System.Text.RegularExpressions.RegexOptions.Multiline);

        summaryInformation.TransferScript = scriptText;
        lbx.SetSummaryInformation(summaryInformation);
    }

    /// <summary>
    /// The doubled braces are format escapes, so the object name "Bc1" gives the marker "//
    /// Start-{Bc1}".
    /// </summary>
    private static readonly string StartMarkerPrefixFormat = "// Start-{{{0}}}";
    private static readonly string EndMarkerPrefixFormat = "// End-{{{0}}}";

    /// <summary>
    /// 指定したオブジェクトのSETSEPARATOR行を削除する
    /// </summary>
    public static string RemoveObjectSeparator(string text, string objectName)
    {
        string escapedObjectName = System.Text.RegularExpressions.Regex.Escape(objectName);
        // Matches a whole line such as "Bc1 = Bc1.SETSEPARATOR(",")", with any whitespace around
        // the parts. The object name is escaped so that regex characters in it are matched
        // literally.
        string pattern = $@"^\s*{escapedObjectName}\s*=\s*{escapedObjectName}\.SETSEPARATOR\("".*?""\)\s*$";
        var lines = text.Split('\n');
        var result = new System.Collections.Generic.List<string>();
        foreach (var line in lines)
        {
            if (!System.Text.RegularExpressions.Regex.IsMatch(line, pattern))
            {
                result.Add(line);
            }
        }
        return string.Join("\n", result);
    }

    /// <summary>
    /// 対象のオブジェクトにカスタムコマンドが設定されているかを取得する
    /// </summary>
    /// <param name="objName">タグ名</param>
    /// <param name="featherScript">ファイルから取り出したカスタムコマンド</param>
    public static bool IsCustomCommandSet(string objName, string featherScript)
    {
        if (string.IsNullOrEmpty(objName) || string.IsNullOrEmpty(featherScript))
        {
            return false;
        }

        string startMarker = string.Format(StartMarkerPrefixFormat, objName);
        string endMarker = string.Format(EndMarkerPrefixFormat, objName);

        // Marker matching is ordinal, and the block must begin after the Start marker's end and
        // before the End marker. Splitting on LF discards empty pieces, so a block holding only
        // line breaks counts as not set.
        int startIndex = featherScript.IndexOf(startMarker) + startMarker.Length; // Startマーカーの直後
        int endIndex = featherScript.IndexOf(endMarker);           // Endマーカー

        if ((startIndex != -1) && (endIndex != -1) && (startIndex < endIndex))
        {
            // カスタムコマンド部分の抽出
            var customCommand = featherScript[startIndex..endIndex];

            string[] lines = customCommand.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries); // 改行で分割
            return lines.Length != 0;
        }

        return false;
    }
}
