/*
 * Builds, edits, reads back and checks FeatherScript text in which each generated command sits
 * between a "// Start-{name}" line and a matching "// End-{name}" line, keyed by an object name.
 * The two Generate...CustomCommand methods write such a block in a fixed order: the markers, a
 * prefixed comment line holding the dialog settings as JSON, and the script body, all with LF line
 * breaks. UpdateScript swaps a block in or appends it, and IsCustomCommandSet tests whether a
 * block has content. The Restore... methods parse the JSON line back and check it against the
 * objects in the current layout. ValidateScripts splits a whole script into blocks through
 * SplitByStartEnd and ExtractKey and restores each one, while the separator helpers add, read,
 * change or drop "name = name.SETSEPARATOR(...)" lines that live outside the blocks.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Newtonsoft.Json;
using PrinoRa.Wpf.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PrinoRa.Wpf.Utils
{
    public static class FeatherScriptUtil
    {
        /// <summary>
        /// マーカー付きの開始・終了文字列書式 (削除時使用)
        /// </summary>
        private static readonly string StartMarkerPrefixFormat = "// Start-{{{0}}}"; // {{様式名}}
        /// <summary>
        /// The doubled braces are string.Format escapes, so objName "Price" yields the line "//
        /// End-{Price}". Every method that reads blocks builds its markers from these two fields,
        /// so they must stay in step with the literal "// Start-{" and "// End-{" text in
        /// SplitByStartEnd and with the "{{{0}}}" token that ExtractKey replaces.
        /// </summary>
        private static readonly string EndMarkerPrefixFormat = "// End-{{{0}}}"; // {{様式名}}

        /// <summary>
        /// 税込み変換処理ダイアログの情報プレフィックス
        /// </summary>
        private static readonly string TaxDialogInfoPrefix = "// taxdialoginfo:";

        /// <summary>
        /// インストアコード作成ダイアログの情報プレフィックス
        /// </summary>
        private static readonly string InstoreCodeDialogInfoPrefix = "// instorecodedialoginfo:";

        /// <summary>
        /// [publicメソッド]税込み変換処理を行うFeatherScriptを作成する
        /// </summary>
        /// <param name="objName">フォーマット名</param>
        /// <param name="info">TaxPriceScriptInfo</param>
        /// <returns>[FeatherScript]</returns>
        public static string GenerateTaxPriceCustomCommand(string objName, TaxPriceScriptInfo info)
        {
            // Writes the block in the order its readers depend on: start marker, then the settings
            // line that RestoreSettingsFromString finds by its prefix, then the script body, then
            // the end marker.
            var sb = new StringBuilder();

            // Start marker
            var startMarker = string.Format(StartMarkerPrefixFormat, objName);
            sb.AppendLine(startMarker);

            // TaxPriceScriptInfoをJSON文字列化
            var jsonInfo = JsonConvert.SerializeObject(info);

            // TaxDialogInfoPrefix + JSON文字列
            sb.AppendLine(TaxDialogInfoPrefix + jsonInfo);

            // Tax price script content
            var taxScript = GenerateTaxPriceScript(objName, info);
            // Append rather than AppendLine, because the body already ends with a newline; this
            // keeps the end marker on its own line.
            sb.Append(taxScript);

            // End marker
            var endMarker = string.Format(EndMarkerPrefixFormat, objName);
            // The final Replace turns every CRLF produced by AppendLine into LF, including the one
            // after the end marker, so the block ends with a single LF.
            sb.AppendLine(endMarker);

            // 改行コードをLFに変換して返す
            return sb.Replace("\r\n", "\n").ToString();
        }

        /// <summary>
        /// [privateメソッド][publicメソッド]税込み変換処理を行うFeatherScriptの生成
        /// </summary>
        /// <param name="taxPrice">動的生成する値</param>
        /// <param name="info">TaxPriceScriptInfo</param>
        /// <returns>[FeatherScript]</returns>
        private static string GenerateTaxPriceScript(string taxPrice, TaxPriceScriptInfo info)
        {
            // Emits one assignment to the object named by taxPrice, which the caller fills with
            // the block's object name. The tax rate becomes a percentage multiplier (TaxRate 10
            // gives 110) followed by the rounding precision, and the function name is RATE_ or
            // REVRATE_ joined to the string form of RoundingType.
            StringBuilder sb = new();
            // IsTaxIncluded true selects the RATE_ call on the referenced object and false selects
            // REVRATE_. With ReferenceObject "Price", TaxRate 8 and precision 0, the argument list
            // is (108,0) in both cases.
            if (info.IsTaxIncluded)
            {
                sb.AppendLine($"{taxPrice} = {info.ReferenceObject}.RATE_{info.RoundingType}({100 + info.TaxRate},{info.RoundingPrecision})");
            }
            else
            {
                sb.AppendLine($"{taxPrice} = {info.ReferenceObject}.REVRATE_{info.RoundingType}({100 + info.TaxRate},{info.RoundingPrecision})");
            }
            // 改行コードをLFに変換して返す
            return sb.Replace("\r\n", "\n").ToString();
        }

        /// <summary>
        /// [publicメソッド]インストアコード作成処理を行うFeatherScriptを作成する
        /// </summary>
        /// <param name="objName">動的生成する値</param>
        /// <param name="info">FormatDetail</param>
        /// <param name="lbxObjectHandler">ILbxObjectHandler</param>
        /// <returns>[FeatherScript]</returns>
        public static string GenerateInstoreCodeCustomCommand(string objName, FormatDetail info, ILbxObjectHandler lbxObjectHandler)
        {
            // Same layout as the tax block, but the JSON line carries the whole FormatDetail under
            // the instore prefix. The body is built from its Projects list, with database column
            // positions taken from lbxObjectHandler.
            var sb = new StringBuilder();

            // Start marker
            var startMarker = string.Format(StartMarkerPrefixFormat, objName);
            sb.AppendLine(startMarker);

            // InstorecodeDialogInfoをJSON文字列化
            var jsonInfo = JsonConvert.SerializeObject(info);

            // InstorecodeDialogInfoPrefix + JSON文字列
            sb.AppendLine(InstoreCodeDialogInfoPrefix + jsonInfo);

            // Instorecode script content
            var instoreCodeScript = GenerateInstoreCodeScript(objName, info, lbxObjectHandler);
            sb.Append(instoreCodeScript);

            // End marker
            var endMarker = string.Format(EndMarkerPrefixFormat, objName);
            sb.AppendLine(endMarker);

            // 改行コードをLFに変換して返す
            return sb.Replace("\r\n", "\n").ToString();
        }


        /// <summary>
        /// [privateメソッド][publicメソッド]インストアコード生成処理を行うFeatherScriptの生成
        /// </summary>
        /// <param name="customBarcode">動的生成する値</param>
        /// <param name="info">FormatDetail</param>
        /// <param name="lbxObjectHandler">ILbxObjectHandler</param>
        /// <returns>[FeatherScript]</returns>
        private static string GenerateInstoreCodeScript(string customBarcode, FormatDetail info, ILbxObjectHandler lbxObjectHandler)
        {
            // Concatenates one piece per project into the script variable @data and assigns the
            // finished value to customBarcode at the end.
            var result = new StringBuilder();
            bool isCheckCodeChecked = info.IsCheckCodeChecked;
            bool isPriceCheckCodeChecked = info.IsPriceCheckCodeChecked;
            string dataVar = "@data";
            result.AppendLine($"{dataVar} = \"\""); // 出力用変数を初期化
            // Declared outside the for statement so that the local function CheckPriceCheckCode
            // can read the current project position.
            int i;
            // Only a project whose InputMethod string parses as a CustomBarcodeInputMethodId adds
            // anything. If the last project's string does not parse, the check digit step below is
            // skipped as well.
            for (i = 0; i < info.Projects.Count; i++)
            {
                var dataInfo = info.Projects[i];
                if (Enum.TryParse(dataInfo.InputMethod, out CustomBarcodeInputMethodId inputMethod))
                {
                    switch (inputMethod)
                    {
                        case CustomBarcodeInputMethodId.InputNumber:
                            {
                                string customNum = "@num";
                                result.AppendLine($"{customNum} = \"{dataInfo.Data}\"");
                                // The price check digit is computed from this value and appended
                                // to @data before the value itself. It therefore precedes the
                                // second-to-last project; with three projects that is index 1.
                                CheckPriceCheckCode(customNum);
                                result.AppendLine($"{dataVar} = {dataVar} & {customNum}");
                                break;
                            }
                        case CustomBarcodeInputMethodId.DatabaseField:
                            {
                                // The column named in Data is located in the database's column
                                // list, and its zero-based position plus one is written into
                                // _GETCURRENTDBVAL. For example, the third column yields
                                // _GETCURRENTDBVAL(3).
                                var index = lbxObjectHandler.DatabaseData.Value.Columns.IndexOf(dataInfo.Data); // データベースの項目index
                                string customDB = "@db";
                                result.AppendLine($"{customDB} =_GETCURRENTDBVAL({index + 1})");
                                result.AppendLine($"{customDB} = {customDB}.RIGHT_PAD({dataInfo.DigitCount},\"0\")"); // ゼロ埋めして桁数を合わせる
                                CheckPriceCheckCode(customDB);
                                result.AppendLine($"{dataVar} = {dataVar} & {customDB}");
                                break;
                            }
                        case CustomBarcodeInputMethodId.ReferredObject:
                            {
                                // Here Data holds the name of another object whose value is read
                                // and padded. This differs from InputNumber, where Data is written
                                // as a quoted literal and is not padded.
                                var customObj = "@obj";
                                result.AppendLine($"{customObj} = {dataInfo.Data}.RIGHT_PAD({dataInfo.DigitCount},\"0\")"); // ゼロ埋めして桁数を合わせる
                                CheckPriceCheckCode(customObj);
                                result.AppendLine($"{dataVar} = {dataVar} & {customObj}");
                                break;
                            }
                        // Printer-entered items contribute nothing to @data in this script.
                        case CustomBarcodeInputMethodId.PrinterInput:
                            break;
                    }
                    // After the last project's piece, a BARCODE_CD check digit is computed over
                    // the whole @data built so far and appended, so it ends the string.
                    if (isCheckCodeChecked && i == info.Projects.Count - 1)
                    {
                        var customCd = "@cd";
                        result.AppendLine($"{customCd} = {dataVar}.BARCODE_CD()");
                        result.AppendLine($"{dataVar} = {dataVar} & {customCd}");
                    }
                }
            }
            // Runs once after the loop. With no projects, the object receives the empty string
            // from the initial @data line.
            result.AppendLine($"{customBarcode} = {dataVar}");
            return result.ToString().Replace("\r\n", "\n"); // 改行コードをLFに変換して返す

            // Uses the captured i, so it fires only for the project at index Count - 2 and only
            // when the price check option is set. With a single project that index is -1 and
            // nothing is added.
            void CheckPriceCheckCode(string price)
            {
                if (i == info.Projects.Count - 2 && isPriceCheckCodeChecked)
                {
                    string customPcd = "@pcd";
                    result.AppendLine($"{customPcd} = {price}.PRICE_CD()");
                    result.AppendLine($"{dataVar} = {dataVar} & {customPcd}");
                }
            }
        }

        /// <summary>
        /// [publicメソッド]FeatherScriptのオブジェクトプロパティを新しいスクリプトで置換する
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="originalText">編集前のFeatherScript</param>
        /// <param name="newText">新たにセットするFeatherScript</param>
        /// <returns>[FeatherScript]</returns>
        public static string UpdateScript(string objName, string originalText, string newText)
        {
            // Without an object name no marker can be built, so the script is returned unchanged.
            if (string.IsNullOrEmpty(objName)) return originalText;
            var startMarker = string.Format(StartMarkerPrefixFormat, objName);
            var endMarker = string.Format(EndMarkerPrefixFormat, objName);

            // The lazy Singleline pattern spans line breaks and matches from a start marker to the
            // nearest following end marker for the same name. The whole old block, markers
            // included, is therefore replaced by newText, which has to carry its own markers.
            string pattern = Regex.Escape(startMarker) + "(.*?)" + Regex.Escape(endMarker);
            if (Regex.Match(originalText, pattern, RegexOptions.Singleline).Success)
            {
                // Every matching block for this name is replaced, not only the first one.
                originalText = Regex.Replace(originalText, pattern, newText, RegexOptions.Singleline);
            }
            else
            {
                // マーカーが見つからない場合、新しいスクリプトを末尾に追加
                originalText += "\n" + newText;
            }

            // 改行文字列 + インデント() + 改行文字列 を削除
            string pattern2 = @"^\s*$\n|\r";
            // In Multiline mode, the first alternative removes each whitespace-only line together
            // with its LF, and the second removes every CR. For example, "a\n\n  \nb" becomes
            // "a\nb".
            originalText = Regex.Replace(originalText, pattern2, "", RegexOptions.Multiline);

            return originalText;
        }


        /// <summary>
        /// [publicメソッド]オブジェクト名に紐付けされたFeatherScriptがあるかどうかを返す
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="featherScript">現在保持しているスクリプト</param>
        /// <returns>[bool]スクリプトの有無</returns>
        public static bool IsCustomCommandSet(string objName, string featherScript)
        {
            if (string.IsNullOrEmpty(objName)) return false;
            var startMarker = string.Format(StartMarkerPrefixFormat, objName);
            var endMarker = string.Format(EndMarkerPrefixFormat, objName);

            // start is the position just past the start marker and end is the position of the end
            // marker, so the slice below is the text between them. A block whose interior holds
            // only line breaks yields no entries and counts as not set.
            int start = featherScript.IndexOf(startMarker) + startMarker.Length;
            int end = featherScript.IndexOf(endMarker);

            if (start != -1 && end != -1 && start < end)
            {
                var scriptCode = featherScript[start..end]
                                  .Split("\n", StringSplitOptions.RemoveEmptyEntries);
                if (scriptCode.Length > 0) return true;
            }
            return false;
        }

        /// <summary>
        /// [publicメソッド]税込み変換処理の情報(ダイアログ情報)を復元
        /// </summary>
        /// <param name="lbxObjectHandler">ILbxObjectHandler</param>
        /// <param name="textObj">ITextObj</param>
        /// <param name="featherScript">編集前のFeatherScript</param>
        /// <returns>[TaxPriceScriptInfo]復元したダイアログ情報</returns>
        public static TaxPriceScriptInfo RestoreTaxSettingsFromFeatherScript(ILbxObjectHandler lbxObjectHandler, ITextObj textObj, string featherScript)
        {
            // Returns null when the block, the settings line or the JSON is missing or unreadable.
            var info = RestoreSettingsFromString<TaxPriceScriptInfo>(featherScript, textObj.ObjectName, TaxDialogInfoPrefix);
            if (info == null) return null;

            // 参照しているオブジェクトが存在しない場合は、異常施策
            var textObjs = lbxObjectHandler.Lbx.GetPtObjects().
                EnumerateAllPtObjects().OfType<ITextObj>();
            // The settings are accepted only if some text object in the layout still has the
            // ReferenceObject name, because the generated script reads from that object.
            bool isExists = textObjs.Any(x => x.ObjectName == info.ReferenceObject);
            if (!isExists) return null;

            return info;
        }

        /// <summary>
        /// [publicメソッド]インストアコード作成処理の情報(ダイアログ情報)を復元
        /// </summary>
        /// <param name="lbxObjectHandler">ILbxObjectHandler</param>
        /// <param name="barcodeObj">IBarcodeObj</param>
        /// <param name="featherScript">編集前のFeatherScript</param>
        /// <param name="isJAN13">JAN13の場合はtrue、その他の場合はfalse</param>
        /// <returns>[FormatDetail]復元したダイアログ情報</returns>
        public static FormatDetail RestoreInstorecodeSettingsFromFeatherScript(ILbxObjectHandler lbxObjectHandler, IBarcodeObj barcodeObj, string featherScript, bool isJAN13)
        {
            var info = RestoreSettingsFromString<FormatDetail>(featherScript, barcodeObj.ObjectName, InstoreCodeDialogInfoPrefix);
            if (info == null) return null;

            // ダイアログの入力値が正常かどうか確認
            bool isSuccess = true;
            // A missing format name or an empty project list rejects the settings before any
            // per-project check.
            if (string.IsNullOrEmpty(info.FormatName) || info.Projects == null || info.Projects.Count == 0)
            {
                return null;
            }
            // Sum of all DigitCount values, compared after the loop with the barcode length: 13
            // for JAN13, otherwise 8. For example, projects of 2, 5, 5 and 1 digits pass only when
            // isJAN13 is true.
            uint count = 0;
            foreach (var dataInfo in info.Projects)
            {
                if (string.IsNullOrEmpty(dataInfo.Name)) { isSuccess = false; break; }
                count += dataInfo.DigitCount;
                // The parse result is ignored. An unparsable string leaves inputMethod at
                // default(CustomBarcodeInputMethodId), and the switch then acts on that value; a
                // value without a case keeps isSuccess as it was.
                Enum.TryParse(dataInfo.InputMethod, out CustomBarcodeInputMethodId inputMethod);
                switch (inputMethod)
                {
                    case CustomBarcodeInputMethodId.InputNumber:
                        isSuccess = !string.IsNullOrEmpty(dataInfo.Data);
                        break;
                    case CustomBarcodeInputMethodId.ReferredObject:
                        var textObjs = lbxObjectHandler.Lbx.GetPtObjects().
                            EnumerateAllPtObjects().OfType<ITextObj>();
                        isSuccess = textObjs.Any(x => x.ObjectName == dataInfo.Data);
                        break;
                    case CustomBarcodeInputMethodId.DatabaseField:
                        // A database field is accepted whenever the layout has a database file
                        // name. The column named in Data is not checked here.
                        isSuccess = !string.IsNullOrEmpty(lbxObjectHandler.Lbx.DatabaseFileName);
                        break;
                }
                // The first failing project ends the whole check.
                if (!isSuccess) return null;
            }
            isSuccess = isSuccess && count == (isJAN13 ? 13 : 8);
            if (!isSuccess) return null;

            return info;
        }

        /// <summary>
        /// [privateメソッド]文字列(featherScript)から、クラス型(T)の情報を復元
        /// </summary>
        /// <param name="totalString">総合文字列(featherScript)</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="regex">クラス情報のプレフィックスに指定する文字列</param>
        /// <returns>[クラス型]復元した情報</returns>
        private static T RestoreSettingsFromString<T>(string totalString, string objName, string regex) where T : class
        {
            if (string.IsNullOrEmpty(objName)) return null;
            var startMarker = string.Format(StartMarkerPrefixFormat, objName);
            var endMarker = string.Format(EndMarkerPrefixFormat, objName);
            // \s* on both sides and Singleline let the match span lines. Its Value is the entire
            // match including both markers, so the prefix search below runs only inside this
            // object's block.
            var pattern = new Regex(Regex.Escape(startMarker) + @"\s*(.*?)\s*" + Regex.Escape(endMarker), RegexOptions.Singleline | RegexOptions.Compiled);

            var matchTotalSchema = pattern.Match(totalString);
            if (matchTotalSchema.Success)
            {
                var totalSchema = matchTotalSchema.Value;

                // クラス情報のプレフィックスで切り出した文字列の取得
                Regex patternInfoLine = new(regex + @"(.*?)\r?\n", RegexOptions.Singleline);
                // The prefix text goes into the pattern as given, and the lazy group stops at the
                // first line break. The settings line therefore has to end with LF or CRLF, which
                // the generators' AppendLine provides.
                var infoLine = patternInfoLine.Match(totalSchema);
                if (infoLine.Success)
                {
                    try
                    {
                        // Deserialization errors yield null rather than an exception, and a JSON
                        // literal null also yields null.
                        var json = infoLine.Groups[1].Value.Trim();
                        var info = JsonConvert.DeserializeObject<T>(json);
                        return info; // 復元したダイアログ情報を返す
                    }
                    catch { return null; }
                }
            }
            return null;
        }

        /// <summary>
        /// [publicメソッド]FeatherScriptの正常性を確認
        /// </summary>
        /// <param name="featherScript"></param>
        /// <param name="lbxObjectHandler"></param>
        /// <returns></returns>
        public static bool ValidateScripts(string featherScript, ILbxObjectHandler lbxObjectHandler)
        {
            if (string.IsNullOrEmpty(featherScript)) return false;
            // Both object lists are taken once here and reused for every block.
            var barcodeObj = lbxObjectHandler.Lbx.GetPtObjects().EnumerateAllPtObjects().OfType<IBarcodeObj>().ToList();
            var textObjs = lbxObjectHandler.Lbx.GetPtObjects().EnumerateAllPtObjects().OfType<ITextObj>().ToList();

            // Null means the script has no blocks, or contains text other than blocks and
            // SETSEPARATOR lines.
            List<string> formatScripts = SplitByStartEnd(featherScript);
            if (formatScripts == null)
            {
                return false;
            }

            // Start-/End-マーカー付きスクリプトを分割
            foreach (var schema in formatScripts)
            {
                string startKey = ExtractKey(schema, StartMarkerPrefixFormat);
                string endKey = ExtractKey(schema, EndMarkerPrefixFormat);

                // Each block must carry both markers with the same key, for example "// Start-{A}"
                // paired with "// End-{A}".
                if (startKey == null || endKey == null) return false;
                // start/end keyが両方ない場合はfalse
                if (startKey != endKey) return false;

                // A barcode with the key name is checked first. A text object is considered only
                // when no such barcode exists.
                var barcode = barcodeObj.Where(x => x.ObjectName == startKey).FirstOrDefault();
                var text = textObjs.Where(x => x.ObjectName == startKey).FirstOrDefault();

                // オブジェクトが置いてありそうなら保持データから情報を取得
                if (barcode != null)
                {
                    // EAN13 and EAN8 barcodes must restore with a digit total of 13 or 8. Barcodes
                    // with other protocols pass the block without their settings being restored.
                    switch (barcode.GetBarcodeProperty().Protocol)
                    {
                        case BarcodeProtocol.EAN13:
                            {
                                // The restore searches the whole featherScript by object name, not
                                // just the split schema.
                                var info = RestoreInstorecodeSettingsFromFeatherScript(lbxObjectHandler, barcode, featherScript, true);
                                if (info != null) break;
                                else return false;
                            }
                        case BarcodeProtocol.EAN8:
                            {
                                var info = RestoreInstorecodeSettingsFromFeatherScript(lbxObjectHandler, barcode, featherScript, false);
                                if (info != null) break;
                                else return false;
                            }
                    }
                }
                else if (text != null)
                {
                    var info = RestoreTaxSettingsFromFeatherScript(lbxObjectHandler, text, featherScript);
                    if (info != null) continue;
                    else return false;
                }
                else return false;
            }
            // Reached only when every block has passed.
            return true;
        }

        /// <summary>
        /// 各クラスのコードプレフィックスでFeatherScriptを分解する
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static List<string> SplitByStartEnd(string input)
        {
            // パターン: 
            // パターン外のスクリプト
            // Start-{.*}.*?End-{\2}.*$ 
            // パターン外のスクリプト
            var pattern = new Regex(@"(?sm)(// Start-{(.*?)}.*?[\r\n]*// End-{(\2)}.*?(?:\r?\n|$))", RegexOptions.Compiled);
            // パターン取得スクリプト
            var matchList = new List<string>();

            // Group 2 captures the start key, and the backreference \2 forces the end marker to
            // name the same key. The lazy .*? under (?s) stops at the first such end marker, and
            // the tail takes the rest of that line and its line break; each match is trimmed and
            // kept as one block.
            foreach (Match match in pattern.Matches(input))
            {
                if (match.Success)
                {
                    try
                    {
                        var targetScript = match.Groups[1].Value.Trim(); //\r\n\t\f\vパターンの削除
                        matchList.Add(targetScript);
                    }
                    catch { return null; }
                }
            }

            // パターン外のスクリプト:
            // 区切り文字設定式は任意の位置から検索して除外
            string patternString2 = @"(\w+)\s*=\s*\1\.SETSEPARATOR\("".*?""\)";
            // First removes every SETSEPARATOR assignment, then every block, reusing the block
            // pattern text with its inline options. Whatever remains is script outside any block
            // and makes the whole input invalid; for example, "a = 1" before a block returns null.
            var extractedScript = Regex.Replace(Regex.Replace(input, patternString2, string.Empty).Trim(), pattern.ToString(), string.Empty).Trim(); // パターンをブランクに置換
            if (!string.IsNullOrEmpty(extractedScript)) return null;

            // A script made only of separator lines, with no block, is also rejected.
            if (matchList.Count <= 0) return null;
            return matchList;
        }

        /// <summary>
        /// Start-{...}/End-{...} から出力項目名を取得
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="prefixFormat"></param>
        /// <returns></returns>
        private static string ExtractKey(string segment, string prefixFormat)
        {
            // Turns "// Start-{{{0}}}" into the regex "// Start-{(.*?)}". Its braces match
            // literally because they do not form a quantifier, so group 1 is the name in the first
            // matching marker of segment.
            var pattern = new Regex(prefixFormat.Replace("{{{0}}}", @"{(.*?)}"));
            var match = pattern.Match(segment);
            if (match.Success)
            {
                try { return match.Groups[1].Value; }
                catch { return null; }
            }
            return null;
        }

        /// <summary>
        /// [publicメソッド]オブジェクト区切り文字を更新
        /// 既にFeatherScript内にデータがあるならその値を更新。なければ末尾に追加する。
        /// </summary>
        /// <param name="script">現在保持しているスクリプト</param>
        /// <param name="objectName">オブジェクト名</param>
        /// <param name="separatorId">指定する区切り文字</param>
        /// <returns>[FeatherScript]</returns>
        public static string UpdateObjectSeparator(string script, string objectName, SeparatorCharactersId separatorId)
        {
            string separator = ConvertToSeparatorString(separatorId);
            // オブジェクト設定式の場合
            // （オブジェクト名）= （オブジェクト名）.SETSEPARATOR について考える
            // (\b#{Regex.Escape(objectName)}\s*=#{Regex.Escape(objectName)}\.SETSEPARATOR\() // \b …オブジェクト名のスペースor最初の「@」
            // ([^\)]+) // 半角スペース「」または最初の「"」を取得
            // (\)) // 最初の「\)」を取得
            var pattern = $@"(\b{Regex.Escape(objectName)}\s*=\s*{Regex.Escape(objectName)}\.SETSEPARATOR\()([^\)]+)(\))";
            // Group 1 keeps "name = name.SETSEPARATOR(", group 2 is the old argument up to the
            // first closing parenthesis, and group 3 keeps ")". Only group 2 is swapped for the
            // new quoted separator, so Period turns SETSEPARATOR(",") into SETSEPARATOR(".");
            // every matching assignment is rewritten.
            if (Regex.Match(script, pattern).Success)
            {
                return Regex.Replace(script, pattern, m =>
                {
                    return $"{m.Groups[1].Value}\"{separator}\"{m.Groups[3].Value}";
                });
            }

            // 存在しない場合は末尾にオブジェクト名に対するSETSEPARATOR式を追加して区切り文字を指定する
            return $"{script}{objectName} = {objectName}.SETSEPARATOR(\"{separator}\")\n";
        }

        /// <summary>
        /// [publicメソッド]オブジェクト区切り文字取得
        /// FeatherScript内から、その区切り文字を取得する
        /// </summary>
        /// <param name="script">現在保持しているスクリプト</param>
        /// <param name="objectName">オブジェクト名</param>
        /// <returns>[string]指定したオブジェクトの区切り文字</returns>
        public static string FindObjectSeparator(string script, string objectName)
        {
            // Requires a double-quoted argument, and group 2 is the text between the quotes, so
            // SETSEPARATOR(" ") returns a single space. Returns null when no such assignment
            // exists.
            var pattern = $@"(\b{Regex.Escape(objectName)}\s*=\s*{Regex.Escape(objectName)}\.SETSEPARATOR\(""([^""]*)""\))";
            var match = Regex.Match(script, pattern);
            if (match.Success) { return match.Groups[2].Value; }
            return null;
        }

        /// <summary>
        /// [publicメソッド]スクリプト文字列から、オブジェクト区切り文字の設定式を削除
        /// </summary>
        /// <param name="text">編集前のスクリプト</param>
        /// <param name="objectName">オブジェクト名</param>
        /// <returns>[string]区切り文字の設定式を削除したスクリプト</returns>
        public static string RemoveObjectSeparator(string text, string objectName)
        {
            var pattern = $@"^\s*{Regex.Escape(objectName)}\s*=\s*{Regex.Escape(objectName)}\.SETSEPARATOR\("".*?""\)\s*$";
            // Splits on LF only and drops each line that is nothing but this name's separator
            // assignment, with surrounding whitespace allowed. A trailing CR is matched by \s, so
            // CRLF lines are dropped too.
            string[] lines = text.Split("\n");

            var resultList = new List<string>();
            foreach (var ln in lines)
            {
                if (!Regex.IsMatch(ln, pattern))
                {
                    resultList.Add(ln);
                }
            }
            return string.Join("\n", resultList);
        }


        /// <summary>
        /// [publicメソッド]区切り文字変換: 区切り文字Enum → string
        /// </summary>
        /// <param name="separatorId">指定するEnum区切り文字</param>
        /// <returns>[string]変換した文字列型区切り文字</returns>
        public static string ConvertToSeparatorString(SeparatorCharactersId separatorId)
        {
            // Any value without its own arm falls back to a comma, the same default
            // ConvertToSeparatorCharactersId uses for unknown strings. The two methods therefore
            // round-trip the four listed separators.
            return separatorId switch
            {
                SeparatorCharactersId.Comma => ",",
                SeparatorCharactersId.Period => ".",
                SeparatorCharactersId.Space => " ",
                SeparatorCharactersId.Apostrophe => "'",
                _ => ",",
            };
        }

        /// <summary>
        /// [publicメソッド]区切り文字変換: 区切り文字string → Enum
        /// </summary>
        /// <param name="separator">指定する文字列型区切り文字</param>
        /// <returns>[SeparatorCharactersId]変換したEnum型区切り文字</returns>
        public static SeparatorCharactersId ConvertToSeparatorCharactersId(string separator)
        {
            return separator switch
            {
                "," => SeparatorCharactersId.Comma,
                "." => SeparatorCharactersId.Period,
                " " => SeparatorCharactersId.Space,
                "'" => SeparatorCharactersId.Apostrophe,
                _ => SeparatorCharactersId.Comma,
            };
        }
    }
}
