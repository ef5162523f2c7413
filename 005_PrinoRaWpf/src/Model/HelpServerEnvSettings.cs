/*
 * Holds the help page and version download server settings read from HelpServerEnv.xml by default.
 */
namespace PrinoRa.Wpf.Model
{
  public class HelpServerEnvSettings : ServerEnvSettings
  {
    /// <summary>
    /// ヘルプのページとバージョンのダウンロードサーバー設定
    /// </summary>
    public HelpServerEnvSettings(string? folderPath = null, string filename = "HelpServerEnv.xml")
      : base(filename, folderPath)
    {

    }
    /// <summary>
    /// Inspection or Development, any environment but Release, counts as staging.
    /// </summary>
    public bool IsStaging()
    {
      return Environment != ServerEnvXml.EnvironmentEnum.Release;
    }
  }
}
