/*
 * Declares the logger's public contract: configure once, grant permission, then write, stage or
 * force-upload entries, each returning a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BfLogger
{
    public interface IBfPlatformLib
    {
        void Initialize(
            string clientId,
            int rotateLines,
            int remainingHours,
            string appId,
            string appVersion,
            string logVersion,
            string serverBaseUrl,
            string logBaseDir);

        void SetPermission(bool isPermitted);

        Task WriteLog(Dictionary<string, string> log,
            Dictionary<string, string> commonValueOverwrite = null);

        Task StageLog(Dictionary<string, string> log, string logCategory);

        Task ForceUpload();

        /// <summary>
        /// Typed as object; BfPlatformLibrary applies the value only when it is an IWebProxy.
        /// </summary>
        void SetProxy(object webProxy);
    }
}
