/*
 * Wraps an Escloud service with the server type, access mode and content language fixed at
 * construction, so each request method only adds its own parameters before delegating. The
 * constructor reads the server type and access mode from an XML settings file and maps the user's
 * content language preference to a language id, falling back to Japanese. The list requests, the
 * content download and the three image downloads each build an argument object and await the
 * matching service call, returning its result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LibEscloud;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Escloud のサーバーからのダウンロード機能を実装するクラス
/// </summary>
public class EscloudDataDownloader : IEscloudDataDownloader
{
    /// <summary>
    /// Escloudインスタンス　通信を司る
    /// </summary>
    private readonly IEscloudService _escloudService;
        
    /// <summary>
    /// リクエストするコンテンツ言語名
    /// </summary>
    public LangId RequestLangId { get; }

    /// <summary>
    /// テンプレートのリクエストにデフォルトで使用する言語名
    /// </summary>
    public LangId DefaultLangId { get; } = LangId.JPN;

    private readonly IApplicationInfoService _appInfoService;
    /// <summary>
    /// Read once in the constructor; a later change to the settings file does not affect an
    /// existing instance.
    /// </summary>
    private readonly ServerType _serverType;
    private readonly AccessMode _accessMode;

    public EscloudDataDownloader(IEscloudService escloudService, IApplicationInfoService appInfoService)
    {
        _escloudService = escloudService;
        _appInfoService = appInfoService;

        // アクセスするサーバー環境の設定を XML から取得する
        var settings = new EscloudServerEnvSettings(null, "EscloudServerEnv.xml");
        _serverType = settings.GetServerType();
        _accessMode = settings.GetAccessMode();

        // A content language missing from OptionOperator.ContentLanguages falls back to
        // DefaultLangId, which is LangId.JPN.
        var contentsLanguage = _appInfoService.GetPreference().General.ContentsLanguage;
        RequestLangId = OptionOperator.ContentLanguages.ContainsKey(contentsLanguage) ?
            OptionOperator.ContentLanguages[contentsLanguage].LangId : DefaultLangId;
    }

    /// <summary>
    /// カテゴリーのリストを取得する
    /// </summary>
    /// <param name="market">市場</param>
    /// <param name="paperType">ヘッドのカット幅</param>
    /// <returns>EscloudCategoryDataのリスト</returns>
    public async Task<List<ICategoryData>> GetCategoryListAsync(Market market, PaperType paperType)
    {
        // Category requests send both RequestLangId and DefaultLangId. Unlike the other methods
        // this await has no ConfigureAwait(false), so its continuation resumes on the calling
        // context when one exists.
        var args = new GetCategoryListArgs(ContentType.Template, RequestLangId, DefaultLangId, paperType, market, _serverType, _accessMode);
        return await _escloudService.GetCategoryListAsync(args);
    }
        
    /// <summary>
    /// 選択したカテゴリーに属するテンプレートの一覧を取得する
    /// </summary>
    /// <param name="categoryId">カテゴリーのID</param>
    /// <param name="langId">要求する言語のID</param>
    /// <param name="market">市場</param>
    /// <param name="paperType">ヘッドのカット幅</param>
    /// <returns></returns>
    public async Task<List<IContentData>> GetContentListAsync(string categoryId, LangId langId, Market market, PaperType paperType)
    {
        // The caller's langId is sent as given, with no fallback to DefaultLangId.
        var args = new GetContentListArgs(categoryId, ContentType.Template, langId, paperType, market, _serverType, _accessMode);
        return await _escloudService.GetContentListAsync(args).ConfigureAwait(false);
    }

    /// <summary>
    /// サーバーから選択したコンテンツのファイルをダウンロードしてzipでダウンロードしてディレクトリに展開する
    /// </summary>
    /// <param name="contentId">コンテンツのID</param>
    /// <param name="dstDirPath">ダウンロード先の指定ディレクトリ</param>
    /// <returns>展開したディレクトリ</returns>
    public async Task<string> DownloadContentAsync(string contentId, string dstDirPath)
    {
        // Only the content id, destination and server settings are sent; the returned path comes
        // straight from the service.
        var args = new DownloadContentArgs(contentId, dstDirPath, _serverType, _accessMode);
        return await _escloudService.DownloadContentAsync(args).ConfigureAwait(false);
    }

    /// <summary>
    /// テンプレートのカテゴリーのサムネ画像をサーバーからダウンロードしてディレクトリに展開する
    /// </summary>
    /// <param name="requestUri">URI</param>
    /// <param name="dstDirPath">ダウンロード先のデスティネーションパス</param>
    /// <returns>ダウンロード先のパス</returns>
    public async Task<string> DownloadCategoryThumbnailAsync(Uri requestUri, string dstDirPath) 
        => await DownloadImageAsync(requestUri, dstDirPath);

    /// <summary>
    /// テンプレートのサムネ画像をサーバーからダウンロードしてディレクトリに展開する
    /// </summary>
    /// <param name="requestUri">URI</param>
    /// <param name="dstDirPath">ダウンロード先のデスティネーションパス</param>
    /// <returns>ダウンロード先のパス</returns>
    public async Task<string> DownloadContentThumbnailAsync(Uri requestUri, string dstDirPath)
        => await DownloadImageAsync(requestUri, dstDirPath);

    /// <summary>
    /// テンプレートの使用例画像をサーバーからダウンロードしてディレクトリに展開する
    /// </summary>
    /// <param name="requestUri">URI</param>
    /// <param name="dstDirPath">ダウンロード先のデスティネーションパス</param>
    /// <returns>ダウンロード先のパス</returns>
    public async Task<string> DownloadContentUsageImageAsync(Uri requestUri, string dstDirPath)
        => await DownloadImageAsync(requestUri, dstDirPath);

    /// <summary>
    /// 画像のダウンロードの処理
    /// </summary>
    /// <param name="requestUri"></param>
    /// <param name="dstDirPath"></param>
    /// <returns></returns>
    private async Task<string> DownloadImageAsync(Uri requestUri, string dstDirPath)
    {
        // Image downloads send the access mode but not the server type; all three public image
        // methods end here with the same arguments.
        var args = new DownloadImageArgs(requestUri, dstDirPath, _accessMode);
        return await _escloudService.DownloadImageAsync(args).ConfigureAwait(false);
    }
}
