namespace PrinoRa.Wpf.Services;

/// <summary>
/// Packs and unpacks an lbxs archive, which bundles a label, its CSV data and a config.xml.
/// </summary>
public interface ILbxsHelperService
{
    /// <summary>
    /// Lbx + Csv + config.xmlを圧縮する
    /// </summary>
    /// <param name="saveFilePath">lbxsの保存先パス</param>
    /// <param name="lbxFilePath">lbxのパス</param>
    /// <param name="csvFilePath">csvのパス</param>
    /// <param name="configFilePath">config.xmlのパス</param>
    bool SaveLbxs(string saveFilePath, string lbxFilePath, string csvFilePath, string configFilePath);

    /// <summary>
    /// lbxsから情報を読み込む
    /// </summary>
    /// <param name="loadFilePath">lbxsのパス</param>
    /// <param name="lbxFilePath">lbxの保存先パス（テンポラリパス）</param>
    /// <param name="csvFilePath">csvの保存先パス（テンポラリパス）</param>
    /// <param name="configFilePath">config.xmlの保存先パス（テンポラリパス）</param>
    bool LoadLbxs(string loadFilePath,out  string lbxFilePath, out string csvFilePath, out string configFilePath);


}
