/*
 * Exposes the static InternalBfPlatformLibrary through IBfPlatformLib. Every member forwards its
 * arguments unchanged, so all instances share one configuration, one lock and one log file.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BfLogger;

namespace BfPlatformLib
{
    public class BfPlatformLibrary : IBfPlatformLib
    {
        public Task ForceUpload() =>
            InternalBfPlatformLibrary.ForceUpload();

        public void Initialize(
            string clientId,
            int rotateLines,
            int remainingHours,
            string appId,
            string appVersion,
            string logVersion,
            string serverBaseUrl,
            string logBaseDir) =>
            InternalBfPlatformLibrary.Initialize(clientId, rotateLines, remainingHours, appId, appVersion,
                logVersion, serverBaseUrl, logBaseDir);

        public void SetPermission(bool isPermitted) =>
            InternalBfPlatformLibrary.SetPermission(isPermitted);

        public void SetProxy(object obj)
        {
            // Any other object, including null, is ignored and the current proxy stays in place.
            if (obj is IWebProxy webProxy)
            {
                InternalBfPlatformLibrary.SetProxy(webProxy);
            }
        }

        /// <summary>
        /// The returned task ends once the entry is written, or immediately when logging is not
        /// permitted.
        /// </summary>
        public Task WriteLog(Dictionary<string, string> log, Dictionary<string, string> commonValueOverwrite = null) =>
            InternalBfPlatformLibrary.WriteLog(log, commonValueOverwrite);

        public Task StageLog(Dictionary<string, string> log, string logCategory)
            => InternalBfPlatformLibrary.StageLog(log, logCategory);
    }
}
