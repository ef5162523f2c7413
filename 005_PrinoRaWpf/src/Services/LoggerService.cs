/*
 * Wraps a logging library so print logs and printer firmware upgrade logs share one set of common
 * information. The constructor reads the assembly's informational version, picks a server base
 * address and extracts a log-file version. It then initializes the library with the client id and
 * the print-log app ID as the default, and grants send permission. Print logs are written with no
 * options, so that default applies. Firmware logs pass an option that overrides only the app ID
 * for that call, and StageLog forwards entries under a category the caller gives.
 */
using LbxViewBase.Wpf;


using Microsoft.Extensions.DependencyInjection;

using PrinoRa.Wpf.Utils;

using System;

using System.Collections.Generic;


using System.Reflection;

using System.Threading.Tasks;


using IBfPlatformLib = BfLogger.IBfPlatformLib;



namespace PrinoRa.Wpf.Services;



/// <summary>

/// 印刷ログの取り扱いを行うクラス

/// </summary>

public class LoggerService : ILoggerService

{

    private readonly IBfPlatformLib _lib;

    

    /// <summary>

    /// ログAppID(印刷ログ専用)

    /// </summary>

    private const string AppIdForPrintLog = "LMWinApp_PTE6";

    /// <summary>
    /// ログAppID(プリンタファームウェアアップグレードログ専用)
    /// </summary>
    private const string AppIdForPrinterFirmwareLog = "ES_Firm";

    /// <summary>
    /// Initialize runs in the constructor, so an instance is ready to write logs as soon as it is
    /// built.
    /// </summary>
    public LoggerService(IApplicationInfoService applicationInfoService, IBfPlatformLib bfPlatformLib)

    {

        _lib = bfPlatformLib;



        // アプリケーションバージョンの取得

        var applicationVersion = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion;



        // サーバーURLの切り替え

        var environment = new Model.BfirstServerEnvSettings(null, "BfirstServerEnv.xml");

        // An address set in the settings file wins; only when it is null does the test-environment
        // check choose between the development and release base URL constants.
        var baseUrl = environment.BaseAddress ?? (environment.IsTestEnv() ? BfLogger.BfConstParam.BFIRST_SERVER_BASE_URL_FOR_DEVELOPMENT : BfLogger.BfConstParam.BFIRST_SERVER_BASE_URL_FOR_RELEASE);



        // Kotatsuビルド時の置換処理を考慮して "PrinoRa.Wpf" 文字列をロギングライブラリに渡さないよう別処理で対応

        var logFileVersion = (PrinoRa.Wpf.Utils.LogDataUtil.ExtractLogVersion(BfLogger.BfConstParam.BFIRST_LOG_VERSION_100));



        // 印刷ログ、プリンタファームウェアアップグレードログは「共通情報」を共通とする

        _lib.Initialize(applicationInfoService.GetClientId(), 1, 72,

                        AppIdForPrintLog, // 印刷ログ用のデフォルトAppId

                        applicationVersion, logFileVersion, baseUrl, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));



        _lib.SetPermission(true); // 送信許可(汎用送信するログもあるため印刷ログだけを許可する制御はできない)

    }



    /// <summary>

    /// 印刷ログ出力

    /// </summary>

    /// <param name="log">印刷ログに出力したいKey-Valueのペア</param>

    /// <returns>Task</returns>

    public Task WriteLog(Dictionary<string, string> log)

    {

        // Null options keep the print-log app ID given to Initialize as the default.
        return _lib.WriteLog(log, null);

    }



    // ログをステージング保存

    public Task StageLog(Dictionary<string, string> log, string logCategory)

    {

        return _lib.StageLog(log, logCategory);

    }


    /// <summary>
    /// プリンタファームウェアアップグレードログ出力
    /// </summary>
    /// <param name="log">プリンタファームウェアアップグレードログに出力したいKey-Valueのペア</param>
    /// <returns>Task</returns>
    public Task WritePrinterFirmwareLog(Dictionary<string, string> log)
    {
        var logOption = new Dictionary<string, string>
        {
            { "common.appId", AppIdForPrinterFirmwareLog }
        };
        // Only common.appId is overridden; the rest of the common information set in Initialize
        // stays the same for both log kinds.
        return _lib.WriteLog(log, logOption);
    }

}
