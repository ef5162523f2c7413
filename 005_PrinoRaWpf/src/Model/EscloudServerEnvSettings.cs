using System;
using LibEscloud;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// Adds the cloud service's server and access-mode lookups on top of the shared settings file
    /// handling.
    /// </summary>
    public class EscloudServerEnvSettings : ServerEnvSettings
    {
        /// <summary>
        /// サーバーへのアクセス環境や申請モードの設定
        /// </summary>
        public EscloudServerEnvSettings(string? folderPath = null, string filename = "EscloudServerEnv.xml")
          : base(filename, folderPath)
        {

        }

        /// <summary>
        /// エスクラウドのサーバー種別を取得する
        /// </summary>
        /// <returns>エスクラウドのサーバー種別</returns>
        public ServerType GetServerType()
        {
            // Development and any unlisted environment both resolve to the public (release) server,
            // so only Inspection reaches the private (inspection) server.
            switch (Environment)
            {
                case ServerEnvXml.EnvironmentEnum.Release:
                    return ServerType.Public;
                case ServerEnvXml.EnvironmentEnum.Inspection:
                    return ServerType.Private;
                case ServerEnvXml.EnvironmentEnum.Development:
                    return ServerType.Public;
                default:
                    return ServerType.Public;
            }
        }

        /// <summary>
        /// エスクラウドのアクセスモードを取得する
        /// </summary>
        /// <returns>エスクラウドのアクセスモード</returns>
        public AccessMode GetAccessMode()
        {
            // LimitedRelease maps to limited access; any value outside the three listed modes
            // falls back to normal.
            switch (Mode)
            {
                case ServerEnvXml.ModeEnum.Release:
                    return AccessMode.Normal;
                case ServerEnvXml.ModeEnum.LimitedRelease:
                    return AccessMode.Limited;
                case ServerEnvXml.ModeEnum.Inspection:
                    return AccessMode.Test;
                default:
                    return AccessMode.Normal;
            }
        }
    }
}
