using System;
using System.IO;

namespace PrinoRa.Wpf.Model
{
  /// <summary>
  /// Reads a server environment settings file (ServerEnvXml) once, at construction. The file is
  /// looked up beside the application unless a folder is given; without the file both values stay
  /// Release.
  /// </summary>
  public class ServerEnvSettings
  {
    /// <summary>
    /// 接続先の環境(Release/Inspection/Development)
    /// </summary>
    public ServerEnvXml.EnvironmentEnum Environment { get; }

    /// <summary>
    /// 申請モード(Release/Inspection/LimitedRelease)
    /// </summary>
    public ServerEnvXml.ModeEnum Mode { get; }

    /// <summary>
    /// 接続先サーバーの置き換え(null なら組み込みのサーバー)
    /// </summary>
    public string? BaseAddress { get; }

    /// <summary>
    /// 設定ファイルを読込む
    /// </summary>
    /// <param name="filename">設定ファイル名</param>
    /// <param name="folderPath">設定ファイルのフォルダ(nullならアプリケーションのフォルダ)</param>
    public ServerEnvSettings(string filename, string? folderPath = null)
    {
      var filePath = Path.Combine(folderPath ?? AppDomain.CurrentDomain.BaseDirectory, filename);
      if (!File.Exists(filePath))
      {
        return;
      }

      // A file whose root is not ServerEnv also leaves both values at Release.
      var xml = ServerEnvXml.Deserialize(filePath);
      if (xml != null)
      {
        Environment = xml.Environment;
        Mode = xml.Mode;
        BaseAddress = xml.BaseAddress;
      }
    }
  }
}
