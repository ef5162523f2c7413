/*
 * Builds preview text from a template in which bracketed column names such as [Name] are replaced
 * with row values from a DataTable, and "[[" stands for a literal bracket. GetJoinedFieldPreview
 * checks the template against the table's columns, keeps only the names the table has, and then
 * formats each row lazily through GetJoinedFieldData.
 */
using System.Data;
using System.Text.RegularExpressions;
using LbxViewBase.Wpf.Extension;
using LbxViewBase.Wpf.Models;

namespace LbxViewBase.Wpf.Util;

public static class JoinedFieldUtil
{
    /// <summary>
    /// 結合フィールドのプレビュー文字列を取得する
    /// </summary>
    /// <param name="pattern">テンプレート文字列</param>
    /// <param name="dataTable">データテーブル</param>
    /// <returns>行ごとのプレビュー文字列</returns>
    public static IEnumerable<string> GetJoinedFieldPreview(string pattern, DataTable dataTable, Func<object, string> formatter)
    {
        // An empty template, or one that names any column the table lacks, yields no rows at all.
        if (string.IsNullOrEmpty(pattern) || !IsValidJoinedFieldPattern(pattern, dataTable.Columns))
        {
            return [];
        }

        var usedColumns = GetJoinedFieldColumns(pattern, dataTable.Columns);

        // The Select is deferred, so each row is formatted only when the result is enumerated.
        return dataTable.Rows.OfType<DataRow>()
            .Select(row => GetJoinedFieldData(pattern, usedColumns, row, formatter));
    }

    /// <summary>
    /// DataRow から結合フィールドテンプレートで生成する文字列
    /// </summary>
    /// <param name="pattern">結合フィールドテンプレート</param>
    /// <param name="columns">結合フィールドテンプレート中に使われているカラム名</param>
    /// <param name="row">DataRow</param>
    /// <param name="formatter">カラムの値から文字列に変換するフォーマッター</param>
    /// <returns>結合フィールドテンプレートから生成された文字列</returns>
    public static string GetJoinedFieldData(string pattern, IEnumerable<string> columns, DataRow row, Func<object, string> formatter)
    {
        // Splitting on "[[" and rejoining with a single "[" turns "[[" into a literal bracket.
        // Example with Name = Ann: "a[[b [Name]" splits into "a" and "b [Name]", the second
        // becomes "b Ann", and the join gives "a[b Ann".
        var pieces = pattern.Split("[[");

        for (int i = 0; i < pieces.Length; i++)
        {
            foreach (var column in columns)
            {
                pieces[i] = pieces[i].Replace($"[{column}]", formatter(row[column]));
            }
        }

        // The two-character sequence backslash-n, not a real newline, becomes Environment.NewLine
        // after the join.
        return string.Join("[", pieces).Replace("\\n", Environment.NewLine);
    }

    /// <summary>
    /// 指定された結合テンプレート文字列から利用カラムを取得する
    /// </summary>
    /// <param name="pattern">結合テンプレート</param>
    /// <returns>パターン中に使われたカラム名</returns>
    public static IEnumerable<string> ExtractJoinedFieldColumns(string pattern)
    {

        // The lazy .*? makes "[A]-[B]" yield A and then B instead of one span. The iterator runs
        // only when enumerated and may yield a name more than once.
        var strings = pattern.Replace("[[", "");

        //正規表現で[]で囲まれた部分を抽出する
        var resultMatches = Regex.Matches(strings, @"\[.*?\]");

        foreach (Match match in resultMatches)
        {
            yield return match.Value.Replace("[", "").Replace("]", "");
        }
    }

    /// <summary>
    /// 指定された結合テンプレートからDataTableに含まれるカラムのみを取得する
    /// </summary>
    /// <param name="pattern">結合テンプレート</param>
    /// <param name="columns">DataTableに含まれるカラム</param>
    /// <returns>パターンに含まれ、指定されているカラムのみの配列</returns>
    public static IEnumerable<string> GetJoinedFieldColumns(string pattern, DataColumnCollection columns)
    {
        //パターンで使用されているカラムのうち、dataTable に存在するカラムを取得する
        return columns.ToColumnNames().Intersect(ExtractJoinedFieldColumns(pattern));
    }

    /// <summary>指定されたJoin用文字列のバリデーションを行う
    /// 対象の列名が存在するかどうかを文字列内の[]で囲われた文字列を対象の名前の列名と
    /// マッチするかで判定する
    /// \\nに続くように[]を含む文字列は確実にエラー判定となるので注意
    /// </summary>
    /// <param name="pattern">結合テンプレート</param>
    /// <param name="columns">対象のデータテーブルが持つカラム情報</param>
    /// <returns>結合テンプレートが有効であればtrue</returns>
    public static bool IsValidJoinedFieldPattern(string pattern, DataColumnCollection columns)
    {
        // A template is valid when every extracted name is a column name, so a template with no
        // bracketed names counts as valid.
        return !ExtractJoinedFieldColumns(pattern).Except(columns.ToColumnNames()).Any();
    }
}
