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
            // Development and any unlisted environment both resolve to the release server, so only
            // Inspection reaches the inspection server.
            switch (Environment)
            {
                case ServerEnvXml.EnvironmentEnum.Release:
                    return ServerType.Release;
                case ServerEnvXml.EnvironmentEnum.Inspection:
                    return ServerType.Inspection;
                case ServerEnvXml.EnvironmentEnum.Development:
                    return ServerType.Release;
                default:
                    return ServerType.Release;
            }
        }

        /// <summary>
        /// エスクラウドのアクセスモードを取得する
        /// </summary>
        /// <returns>エスクラウドのアクセスモード</returns>
        public AccessMode GetAccessMode()
        {
            // LimitedRelease maps to offline access; any value outside the three listed modes
            // falls back to online.
            switch (Mode)
            {
                case ServerEnvXml.ModeEnum.Release:
                    return AccessMode.OnLine;
                case ServerEnvXml.ModeEnum.LimitedRelease:
                    return AccessMode.OffLine;
                case ServerEnvXml.ModeEnum.Inspection:
                    return AccessMode.Inspection;
                default:
                    return AccessMode.OnLine;
            }
        }
    }
}
