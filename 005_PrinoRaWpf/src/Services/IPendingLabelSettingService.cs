using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// 新規ラベル作成時に、前回ラベルテンプレート情報を各プロパティに設定するまでの間
/// 情報を一時保持するサービス。 インスタンスは1つだけ
/// </summary>
public interface IPendingLabelSettingService
{
    /// <summary>
    /// Stores info until the next Take; calling again replaces the held value.
    /// </summary>
    void Set(LastEditLabelInfo info);
    /// <summary>
    /// 保持してる情報を取得し
    /// 以後nullを返す
    /// </summary>
    LastEditLabelInfo? Take();
}
