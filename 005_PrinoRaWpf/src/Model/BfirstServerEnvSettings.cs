/*
 * Reads the Bfirst server environment, from BfirstServerEnv.xml by default, through the
 * ServerEnvSettings base and reports whether a test environment is selected.
 */
namespace PrinoRa.Wpf.Model
{
  public class BfirstServerEnvSettings : ServerEnvSettings
  {
    /// <summary>
    /// Bファーストのアクセス先を設定する(Release/TestEnv)
    /// </summary>
    public BfirstServerEnvSettings(string? folderPath = null, string filename = "BfirstServerEnv.xml")
      : base(filename, folderPath)
    {

    }

    /// <summary>
    /// テスト環境かどうか判定
    /// TestEnvは"Inspection"と"Development"にしか対応しない
    /// </summary>
    /// <returns>テスト環境だとtrue、それ以外はfalseを返す</returns>
    public bool IsTestEnv()
    {
      // Inspection and Development both count as test; only Release returns false.
      return Environment != ServerEnvXml.EnvironmentEnum.Release;
    }
  }
}
