using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using BfLogger;

namespace BfPlatformLib
{
    public partial class SystemValues
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEX
        {
            public uint dwOSVersionInfoSize;
            public readonly uint dwMajorVersion;
            public readonly uint dwMinorVersion;
            public readonly uint dwBuildNumber;
            public readonly uint dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public readonly string szCSDVersion;

            public readonly short wServicePackMajor;
            public readonly short wServicePackMinor;
            public readonly short wSuiteMask;
            public readonly byte ProductType;
            public readonly byte Reserved;
        }

        // Win11を"Windows NT 10.0"として返す問題の暫定対応
        // 他アプリでも同様対応しているため暫定対応とする
#if !OS_STAND_INS
        [DllImport("ntdll.dll", SetLastError = true)]
        private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);
#endif

        private static string GetCurrentRegionTwoLetterISORegionName(CultureInfo cultureInfo = null)
        {
            try
            {
                // Uses the current region when no culture is given; failures such as neutral
                // cultures give an empty string.
                return (cultureInfo == null ? RegionInfo.CurrentRegion : new RegionInfo(cultureInfo.LCID)).TwoLetterISORegionName
                    .ToUpper();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void AddTerminalValue(Dictionary<string, string> log)
        {
            log[BfConstParam.LOG_KEY_TERMINAL_COUNTRY] = GetCurrentRegionTwoLetterISORegionName();
            log[BfConstParam.LOG_KEY_TERMINAL_LANGUAGE] = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // A placeholder; UploadManager replaces it with the address returned by the ping
            // endpoint when compressing.
            log[BfConstParam.LOG_KEY_TERMINAL_IP_ADDRESS] = BfConstParam.CODE_REPLACEMENT_FOR_IPADDRESS;
            log[BfConstParam.LOG_KEY_TERMINAL_MODEL_NAME] = "Windows";
            log[BfConstParam.LOG_KEY_TERMINAL_OS] = "Windows";
            var osVersionInfo = new OSVERSIONINFOEX();
            // RtlGetVersion requires the struct size to be set before the call.
            osVersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            // Zero is the success status; otherwise the managed OS version is used.
            if (RtlGetVersion(ref osVersionInfo) == 0)
            {
                // Example value: "10.0.22631".
                log[BfConstParam.LOG_KEY_TERMINAL_OS_VERSION] = $"{osVersionInfo.dwMajorVersion}.{osVersionInfo.dwMinorVersion}.{osVersionInfo.dwBuildNumber}";
            }
            else
            {
                log[BfConstParam.LOG_KEY_TERMINAL_OS_VERSION] = Environment.OSVersion.Version.ToString();
            }
            log[BfConstParam.LOG_KEY_TERMINAL_CLIENT_ID] = InternalBfPlatformLibrary.ClientId;
        }

        public static void AddCommonValue(Dictionary<string, string> log)
        {
            log[BfConstParam.LOG_KEY_COMMON_APP_ID] = InternalBfPlatformLibrary.AppId;
            log[BfConstParam.LOG_KEY_COMMON_APP_VERSION] = InternalBfPlatformLibrary.AppVersion;

            var culture = CultureInfo.InvariantCulture;
            // UTC with invariant culture so the timestamp format does not depend on user locale.
            log[BfConstParam.LOG_KEY_COMMON_LOGGED_AT] = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss", culture);
            log[BfConstParam.LOG_KEY_COMMON_LOG_VERSION] = InternalBfPlatformLibrary.LogVersion;

            // An existing track id is kept so callers can group related events.
            if (!log.ContainsKey(BfConstParam.LOG_KEY_COMMON_TRACK_ID))
            {
                log[BfConstParam.LOG_KEY_COMMON_TRACK_ID] = Guid.NewGuid().ToString().ToUpperInvariant();
            }
        }
    }
}
