using LibLbx;
using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// 印刷プレビューの生成を共通化するサービスインターフェース
/// NumberingとCutPageControlViewModelで共有される
/// </summary>
public interface IPrintPreviewGenerator
{
    /// <summary>
    /// 1ページプレビューが生成されたときに発火する
    /// </summary>
    event Action<PrintPreviewRow> PrintPreviewGenerated;

    /// <summary>
    /// すべての印刷プレビューが生成されたときに発火する
    /// </summary>
    event Action<int> PrintPreviewGenerationCompleted;

    /// <summary>
    /// すべての印刷プレビュー画像を生成する
    /// </summary>
    /// <param name="lbxObjectHandler">印刷対象オブジェクト（必須）</param>
    /// <param name="ct">キャンセレーショントークン</param>
    /// <param name="isSetDatabaseColumnChecked">データベースチェック</param>
    /// <param name="numberingSettings">採番印刷設定（なければnull）</param>
    /// <param name="databaseSettings">データベース印刷設定（なければnull）</param>
    /// <param name="cutPageSettings">カット済みページ印刷設定（なければnull）</param>
    /// <param name="copies">
    /// 部数（最小1）。
    /// PrintService が描画後に Copies で複製して RenderResults を返すため、
    /// 本メソッド側では PrintSettings.Copies を参照しない。
    /// （CopiesPerPage モードでも同次元リストを返す仕様を PrintService に寄せた結果）
    /// </param>
    Task GeneratePrintPreviewsAsync(
        ILbxObjectHandler lbxObjectHandler,
        CancellationToken ct,
        bool isSetDatabaseColumnChecked,
        NumberingPrintSettings? numberingSettings = null,
        DatabasePrintSettings? databaseSettings = null,
        CutPagePrintSettings? cutPageSettings = null,
        uint copies = 1);
}
