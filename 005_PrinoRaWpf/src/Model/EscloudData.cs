/*
 * Plain data holder for the application's record of downloaded templates, pairing the app version
 * that created it and the last update check time with the list of templates.
 */
using System;
using System.Collections.Generic;
using PrinoRa.Wpf.Model.DisplayModel;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// ダウンロードしたテンプレートの情報を Json 化して保存するためにアプリケーションが独自に使う情報
/// </summary>
public class EscloudData
{
    /// <summary>
    /// 情報を作成した時のアプリケーションのバージョン
    /// </summary>
    public string AppVersionWhenCreated { get; set; }

    /// <summary>
    /// 更新を確認した日時
    /// </summary>
    public DateTime UpdateCheckedDate { get; set; }

    /// <summary>
    /// ダウンロードしたテンプレートのリスト
    /// </summary>
    public List<TemplateDisplayModel> DownloadedTemplateDataList { get; set; }

    /// <summary>
    /// The parameterless constructor lets a serializer create the object and fill the settable
    /// properties.
    /// </summary>
    public EscloudData() { }
    
    /// <summary>
    /// The list is stored as passed, with no copy and no null check.
    /// </summary>
    public EscloudData(string appVersion, DateTime updateCheckedDate, List<TemplateDisplayModel> downloadedTemplateDataList)
    {
        AppVersionWhenCreated = appVersion;
        UpdateCheckedDate = updateCheckedDate;
        DownloadedTemplateDataList = downloadedTemplateDataList;
    }
}
