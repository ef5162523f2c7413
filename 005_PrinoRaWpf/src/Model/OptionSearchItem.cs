namespace PrinoRa.Wpf.Model;

/// <summary>
/// オプション検索アイテムを表すモデルです。
/// </summary>
public sealed class OptionSearchItem
{
    /// <summary>
    /// 新しいインスタンスを初期化します。
    /// </summary>
    /// <param name="targetName">検索対象名。</param>
    /// <param name="tabDisplay">タブの表示名。</param>
    /// <param name="itemDisplay">項目の表示名。</param>
    /// <param name="tabItemName">タブの項目名。</param>
    public OptionSearchItem(string targetName, string tabDisplay, string itemDisplay, string tabItemName = "")
    {
        TargetName = targetName;
        TabDisplay = tabDisplay;
        ItemDisplay = itemDisplay;
        // Defaults to an empty string when no tab item name is given.
        TabItemName = tabItemName;
    }

    /// <summary>
    /// 検索対象名を取得します。
    /// </summary>
    public string TargetName
    {
        get;
    }

    /// <summary>
    /// タブの表示名を取得します。
    /// </summary>
    public string TabDisplay
    {
        get;
    }

    /// <summary>
    /// 項目の表示名を取得します。
    /// </summary>
    public string ItemDisplay
    {
        get;
    }

    /// <summary>
    /// タブの項目名を取得します。
    /// </summary>
    public string TabItemName
    {
        get;
    }
}
