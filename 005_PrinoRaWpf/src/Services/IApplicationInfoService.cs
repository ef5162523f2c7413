using LbxViewBase.Wpf.Models;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// アプリケーション情報を管理する為のインターフェイス
/// </summary>
public interface IApplicationInfoService
{
    /// <summary>
    /// Stored position and size of the home window.
    /// </summary>
    WindowBoundsInfo GetHomeWindowBoundsInfo();

    /// <summary>
    /// Stored position and size of the edit window.
    /// </summary>
    WindowBoundsInfo GetEditWindowBoundsInfo();

    string GetClientId();

    /// <summary>
    /// Raised when the recent-file or recent-print history changes, so lists bound to it can
    /// refresh.
    /// </summary>
    event EventHandler LbxFileAccessInfoChanged;

    /// <summary>
    /// 最近開いたLBXファイル情報を取得する。
    /// </summary>
    List<LbxFileAccessInfo> GetLatestFileAccessInfo();

    /// <summary>
    /// 最近印刷したLBXファイル情報を取得する。
    /// </summary>
    List<LbxFileAccessInfo> GetLatestPrintInfo();

    /// <summary>
    /// 保存したラベルのパスと印刷者情報、設定しい単位を取得する。
    /// </summary>
    /// <returns>保存したラベルのパスと印刷者情報、設定しい単位、and whether unsupported entries were dropped and
    /// written back (LbxFileAccessInfoChanged has then been raised)</returns>
    (List<LbxFileAccessInfo>? latestAccess, List<LbxFileAccessInfo>? printed, DisplayUnit? unit, bool isChanged) GetCreatedLabel();

    /// <summary>
    /// Saves home window bounds; the return value reports whether saving succeeded.
    /// </summary>
    bool AddOrChangeHomeWindowBoundsInfo(WindowBoundsInfo windowBoundsInfo);

    /// <summary>
    /// Saves edit window bounds; the return value reports whether saving succeeded.
    /// </summary>
    bool AddOrChangeEditWindowBoundsInfo(WindowBoundsInfo windowBoundsInfo);

    /// <summary>
    /// 保存したラベルのパスを変更、または追加する
    /// </summary>
    /// <param name="latestInfo">情報</param>
    bool AddOrChangeLatestFileAccessInfo(LbxFileAccessInfo latestInfo);

    /// <summary>
    /// 最近印刷したLBXファイルを変更、または追加する。
    /// </summary>
    /// <param name="latestInfo">情報</param>
    bool AddLatestPrintInfo(LbxFileAccessInfo latestInfo);

    /// <summary>
    /// 最終接続プリンター名を取得する。
    /// </summary>
    string GetLatestPrinterName();

    /// <summary>
    /// 最終接続プリンターのモデル名を取得する
    /// </summary>
    string GetLatestPrinterModelName();

    /// <summary>
    /// 最終接続プリンター情報を保存する
    /// </summary>
    /// <param name="latestPrinterInfo">プリンター情報</param>
    bool UpdateLatestPrinterInfo(LatestPrinterInfo latestPrinterInfo);

    /// <summary>
    /// 最終使用テンプレートを取得する
    /// </summary>
    LastEditLabelInfo GetLastEditLabel();

    /// <summary>
    /// 最終使用テンプレートを更新する
    /// </summary>
    /// <param name="lastEditLabel">最終使用テンプレート</param>
    bool UpdateLastEditLabel(LastEditLabelInfo lastEditLabel);

    /// <summary>
    /// ログを送信すべきか判定する
    /// </summary>
    bool NeedSendLog();

    /// <summary>
    /// プリンターログが前回の送信日から本日までが対象。<br />
    /// 前回送信が本日より前ならtrue 前回送信が本日ならfalseを返却する<br />
    /// 空文字ならtrue 送信成功ならtrue 送信失敗ならfalse
    /// </summary>
    bool IsSentPrinterLogBeforeToday();

    /// <summary>
    /// Records today as the last successful printer log send, which makes
    /// IsSentPrinterLogBeforeToday return false for the rest of the day.
    /// </summary>
    bool UpdatePrinterSendLogSuccessDate();

    /// <summary>
    /// 最終ファームウェア情報を取得する
    /// </summary>
    LatestFirmwareInfo GetLatestFirmwareInfo(string printerName);

    /// <summary>
    /// 最終ファームウェア情報を更新する
    /// </summary>
    bool AddOrChangeLatestFirmwareInfo(string printerName, Dictionary<string, string> contents);

    /// <summary>
    /// UIの言語を取得する
    /// </summary>
    string GetUILanguage();

    /// <summary>
    /// 環境設定を取得する
    /// </summary>
    Preference GetPreference();

    /// <summary>
    /// 環境設定を保存する
    /// </summary>
    bool UpdatePreference(Preference preference);

    /// <summary>
    /// 保存したラベルのパスを削除する。
    /// </summary>
    /// <param name="filePath">パス</param>
    bool RemoveLatestFileAccessInfo(string filePath);

    /// <summary>
    /// 最近印刷したLBXファイルを削除する。
    /// </summary>
    /// <param name="filePath">パス</param>
    bool RemoveLatestPrintInfo(string filePath, bool deleteLbxFile = true);

    /// <summary>
    /// 作成したラベル履歴情報を全て削除する
    /// </summary>
    bool DeleteAllCreatedLabelInfo();

    /// <summary>
    /// 単位を取得する
    /// </summary>
    DisplayUnit GetUnit();

    /// <summary>
    /// モードを変更する
    /// </summary>
    bool SetMode(AppMode mode);

    /// <summary>
    /// モードを取得する
    /// </summary>
    AppMode GetMode();

    /// <summary>
    /// 使用情報送信を許可するか
    /// </summary>
    bool GetAllowSendUsageInfomation();

    /// <summary>
    /// 使用情報送信の許可設定を変更する
    /// </summary>
    bool UpdateAllowSendUsageInfomation(bool allowSendUsageInfomation);

    /// <summary>
    /// 消費税率を取得する
    /// </summary>
    uint GetTaxRate();

    /// <summary>
    /// 消費税率を設定する
    /// </summary>
    bool SetTaxRate(uint taxRate);

    /// <summary>
    /// テキストクリック動作を取得する
    /// </summary>
    TextClickBehavior GetTextClickBehavior();

    /// <summary>
    /// ユーザーが指定したフォントを取得する
    /// </summary>
    string GetFontName(PtObjectType ptObjectType = PtObjectType.Text);

    /// <summary>
    /// カットラインのUIDを取得する
    /// </summary>
    LatestCutlineSettings GetLatestCutlineSettings();

    /// <summary>
    /// ズーム率を取得する
    /// </summary>
    LatestZoomSettings GetLatestZoomSettings();

    /// <summary>
    /// ズーム率を更新する
    /// </summary>
    bool UpdateLatestZoomSettings(LatestZoomSettings settings);

    /// <summary>
    /// カットラインのUIDを更新する
    /// </summary>
    bool UpdateLatestCutlineSettings(LatestCutlineSettings latestCutlineSettings);

    /// <summary>
    /// プリンター共通の最終印刷設定を取得する
    /// </summary>
    LatestPrintSettings GetLatestPrintSettings();

    /// <summary>
    /// プリンター共通の最終印刷設定を更新する
    /// </summary>
    bool UpdateLatestPrintSettings(LatestPrintSettings settings);

    /// <summary>
    /// 指定プリンターの最終印刷設定を取得する
    /// </summary>
    PrinterPrintSettings GetPrinterPrintSettings(string printerName);

    /// <summary>
    /// 指定プリンターの最終印刷設定を更新する
    /// </summary>
    bool UpdatePrinterPrintSettings(string printerName, PrinterPrintSettings settings);

    /// <summary>
    /// 印刷プレビューのズーム率を取得する
    /// </summary>
    int GetLatestPrintPreviewZoomPercent();

    /// <summary>
    /// 印刷プレビューのズーム率を設定する
    /// </summary>
    bool UpdateLatestPrintPreviewZoomPercent(int zoomPercent);

    /// <summary>
    /// 転送プレビューのズーム率を取得する
    /// </summary>
    int GetLatestTransferPreviewZoomPercent();

    /// <summary>
    /// 転送プレビューのズーム率を設定する
    /// </summary>
    bool UpdateLatestTransferPreviewZoomPercent(int zoomPercent);

    /// <summary>
    /// MergeFieldのズーム率を取得する
    /// </summary>
    int GetLatestMergeFieldZoomPercent();

    /// <summary>
    /// MergeFieldのズーム率を設定する
    /// </summary>
    bool UpdateLatestMergeFieldZoomPercent(int zoomPercent);

    /// <summary>
    /// テキスト挿入メソッドを設定する
    /// </summary>
    void SetTextInsertMethod(PopupObjectInfo.ObjectId id);

    /// <summary>
    /// 図形挿入メソッドを設定する
    /// </summary>
    void SetShapeInsertMethod(PopupObjectInfo.ObjectId id);

    /// <summary>
    /// テキスト挿入メソッドを取得する
    /// </summary>
    PopupObjectInfo.ObjectId GetTextInsertMethod();

    /// <summary>
    /// 図形挿入メソッドを取得する
    /// </summary>
    PopupObjectInfo.ObjectId GetShapeInsertMethod();

    /// <summary>
    /// ホーム画面のお気に入りを取得する
    /// </summary>
    List<FavoriteItem> GetFavoriteItems();

    /// <summary>
    /// Stores the whole favorites list, replacing what was saved before.
    /// </summary>
    bool SaveFavoriteItems(List<FavoriteItem> items);

    /// <summary>
    /// ホーム画面の「ラベル編集でよく使う機能」の開閉状態を取得する
    /// </summary>
    bool? GetIsObjectListPanelExpanded();

    /// <summary>
    /// ホーム画面の「ラベル編集でよく使う機能」の開閉状態を保存する
    /// </summary>
    bool UpdateIsObjectListPanelExpanded(bool isExpanded);

}
