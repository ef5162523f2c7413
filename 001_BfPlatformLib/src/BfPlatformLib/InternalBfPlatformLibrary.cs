/*
 * Holds the logger's process-wide settings in static fields and runs each public operation on the
 * thread pool. Initialize overwrites a setting only when the given value is non-empty or positive;
 * otherwise the default stays. WriteLog and StageLog stamp common and terminal values onto the
 * caller's dictionary. WriteLog, StageLog and ForceUpload each do nothing until permission is
 * granted, and each runs under one shared AsyncLock so their file work does not overlap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BFirstDotNet.BfPlatformLib;
using BfLogger;

namespace BfPlatformLib
{
    public class InternalBfPlatformLibrary
    {
        // クライアントのユニークID GUIDで持つ
        public static string ClientId = Guid.NewGuid().ToString();

        // ローテート行数
        public static int RotateLines = 10;

        // ログ保存期間
        public static int RemainingHours = 72;

        // App ID
        public static string AppId = $"iPrintScan_{BfConstParam.CODE_REPLACEMENT_FOR_DEFAULT}";

        // App version
        public static string AppVersion = $"{BfConstParam.CODE_REPLACEMENT_FOR_VERSION}_{BfConstParam.CODE_REPLACEMENT_FOR_DEFAULT}";

        // ログバージョン
        public static string LogVersion = BfConstParam.BFIRST_LOG_VERSION_100;

        // サーバ邦南URL
        public static string ServerBaseUrl = "https://dev-app.analytics.example/Analytics/1.0/";

        /// <summary>
        /// Shared by WriteLog, ForceUpload and StageLog; it is not reentrant, so code that holds it
        /// must not call any of these.
        /// </summary>
        private static readonly AsyncLock AsyncLock = new AsyncLock();
        
        /// <summary>
        /// False until SetPermission(true); while false, entries are dropped rather than queued.
        /// </summary>
        public static bool IsPermitted = false;

        public static IWebProxy Proxy = null;

        // ログ保存先
        public static string LogBaseDir =
            Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        public static void Initialize(string clientId,
            int rotateLines,
            int remainingHours,
            string appId,
            string appVersion,
            string logVersion,
            string serverBaseUrl,
            string logBaseDir
        )
        {
            // Example: Initialize("", 0, 24, ...) keeps the generated ClientId and RotateLines 10
            // but sets RemainingHours to 24.
            if (!string.IsNullOrEmpty(clientId))
                ClientId = clientId;
            if (rotateLines > 0)
                RotateLines = rotateLines;
            if (remainingHours > 0)
                RemainingHours = remainingHours;
            if (!string.IsNullOrEmpty(appId))
                AppId = appId;
            if (!string.IsNullOrEmpty(appVersion))
                AppVersion = appVersion;
            if (!string.IsNullOrEmpty(logVersion))
                LogVersion = logVersion;
            if (!string.IsNullOrEmpty(serverBaseUrl))
                ServerBaseUrl = serverBaseUrl;
            if (!string.IsNullOrEmpty(logBaseDir))
                LogBaseDir = logBaseDir;
        }

        public static void SetPermission(bool isPermitted)
        {
            IsPermitted = isPermitted;
        }

        public static void SetProxy(IWebProxy proxy)
        {
            // UploadManager reads this only when it first creates its HttpClient, so a proxy set
            // afterwards does not reach that client.
            Proxy = proxy;
        }

        public static Task WriteLog(Dictionary<string, string> log, Dictionary<string, string> commonValueOverwrite)
            => Task.Run(async () =>
            {
                if (IsPermitted)
                {
                    using (await AsyncLock.LockAsync().ConfigureAwait(false))
                    {
                        // The caller's dictionary is modified in place.
                        SystemValues.AddCommonValue(log);
                        SystemValues.AddTerminalValue(log);
                        if (commonValueOverwrite != null)
                        {
                            // Overrides are applied after the stamped values, so a caller can
                            // replace fields such as the timestamp or the track id.
                            foreach (var item in commonValueOverwrite)
                            {
                                log[item.Key] = item.Value;
                            }
                        }

                        await WriteLogInternal(log).ConfigureAwait(false);
                    }
                }
            });

        private static Task WriteLogInternal(Dictionary<string, string> log) =>
            CurrentLogController.AddLog(new BfLog(log));

        private static void StageLogInternal(Dictionary<string, string> log, string fileName) =>
            CurrentLogController.StageLog(new BfLog(log), fileName);

        public static Task ForceUpload() =>
            Task.Run(async () =>
            {
                if (IsPermitted)
                {
                    using (await AsyncLock.LockAsync().ConfigureAwait(false))
                    {
                        await CurrentLogController.ForceUploadAsync().ConfigureAwait(false);
                    }
                }
            });

        public static Task StageLog(Dictionary<string, string> log, string logCategory) =>
            Task.Run(async () =>
            {
                if (IsPermitted)
                {
                    // Released when the lambda ends, after the staged file is written.
                    using var _ = await AsyncLock.LockAsync().ConfigureAwait(false);
                    SystemValues.AddCommonValue(log);
                    SystemValues.AddTerminalValue(log);
                    // Example: category "crash" gives a file named "crash." followed by a 17-digit
                    // UTC timestamp; staging never triggers an upload.
                    StageLogInternal(log, logCategory + DateTime.UtcNow.ToString(".yyyyMMddHHmmssfff"));
                }
            });
    }
}
