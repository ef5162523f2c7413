namespace PrinoRa.Wpf.Utils;

/// <summary>
/// Reads INI-style text ("key=value" lines, "[section]" headers) into key/value pairs.
/// </summary>
public static class IniUtil
{
    /// <summary>
    /// INI形式の文字列をキーと値の組に変換する
    /// Section headers, blank lines and lines without '=' are skipped; a key seen again replaces
    /// the earlier value.
    /// </summary>
    /// <param name="text">INI形式の文字列</param>
    /// <param name="separator">行の区切り文字列</param>
    /// <param name="trim">キーと値の前後の空白を除くか</param>
    /// <returns>キーと値の組(該当なしなら空)</returns>
    public static Dictionary<string, string> ParseIniString(string text, string separator, bool trim)
    {
        var entries = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(text))
        {
            return entries;
        }

        foreach (var line in text.Split(separator))
        {
            var index = line.IndexOf('=');
            if (index <= 0 || line.TrimStart().StartsWith("["))
            {
                continue;
            }

            var key = line.Substring(0, index);
            var value = line.Substring(index + 1);
            if (trim)
            {
                key = key.Trim();
                value = value.Trim();
            }
            entries[key] = value;
        }
        return entries;
    }
}
