using System.Collections.Generic;

namespace PrinoRa.Wpf.Behaviors;

/// <summary>
/// リスト並び替え完了時に発行されるメッセージ
/// </summary>
/// <remarks>
/// ドラッグ&ドロップ操作で項目の順序が変更されたときにIEventAggregatorに発行される
///
/// 使用例:
/// _eventAggregator.GetEvent&lt;PubSubEvent&lt;ListReorderRequest&gt;&gt;().Publish(
///     new ListReorderRequest {
///         DraggedItems = selectedItems,
///         DropIndex = dropIndex
///     });
/// </remarks>
public sealed class ListReorderRequest
{
    /// <summary>
    /// ドロップされた位置のインデックス
    /// </summary>
    public int DropIndex { get; init; }

    /// <summary>
    /// ドラッグされたアイテムのリスト（複数選択対応）
    /// </summary>
    public IReadOnlyList<object>? DraggedItems { get; init; }
}
