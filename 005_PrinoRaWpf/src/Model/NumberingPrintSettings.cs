namespace PrinoRa.Wpf.Model;

/// <summary>
///     ナンバリング印刷の設定。
/// </summary>
public class NumberingPrintSettings(int count, bool isRestartEachRecord)
{
    /// <summary>
    ///     印刷枚数
    /// </summary>
    public int Count { get; } = count;

    /// <summary>
    ///     レコードごとにナンバリングを最初からやり直す場合はtrue
    /// </summary>
    public bool IsRestartEachRecord { get; } = isRestartEachRecord;
}
