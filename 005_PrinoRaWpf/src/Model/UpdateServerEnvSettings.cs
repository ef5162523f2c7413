namespace PrinoRa.Wpf.Model
{
  /// <summary>
  /// Settings for the update server, read from UpdateServerEnv.xml by default.
  /// </summary>
  public class UpdateServerEnvSettings : ServerEnvSettings
  {
    /// <summary>
    /// アップデートサーバーへの問い合わせモードの設定
    /// </summary>
    public UpdateServerEnvSettings(string? folderPath = null, string filename = "UpdateServerEnv.xml")
      : base(filename, folderPath)
    {

    }

    /// <summary>
    /// 検査モードで問い合わせるかどうか判定
    /// </summary>
    /// <returns>Modeが"Inspection"だとtrue、それ以外はfalseを返す</returns>
    public bool IsTestMode()
    {
      return Mode == ServerEnvXml.ModeEnum.Inspection;
    }
  }
}
