/*
 * Reads operating-system facts for the scan report. Locale language codes come from kernel32
 * GetLocaleInfo; OS name, version and architecture come from the .NET runtime; the Edge version
 * comes from the current user's registry. It also checks which registry view holds a certain COM
 * class registration or 64-bit Office keys. The methods keep no state, and registry lookups
 * swallow their exceptions, falling back to an empty string or a negative result.
 */
using Microsoft.Win32;
using PrinoRa.Wpf.Provider;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PrinoRa.Wpf.Services
{
    public class SystemInfoService : ISystemInfoService
    {
        [DllImport("kernel32.dll", EntryPoint = "GetLocaleInfo")]
        static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

        /// <summary>
        /// Sizes the StringBuilder from the first call's result and passes its capacity as the
        /// buffer length of the second call.
        /// </summary>
        private static string GetLocale(bool isSystemLocale)
        {
            const UInt32 LOCALE_NAME_SYSTEM_DEFAULT = 0x0800;   // System Locale
            const UInt32 LOCALE_NAME_USER_DEFAULT   = 0x0400;   // User Locale
            const UInt32 LOCALE_SISO639LANGNAME     = 0x59;     // ISO 639 language name (i.e. "en")
            //lpLCData = null, return value Retrieves the required buffer length, including terminating null character
            UInt32 locale   = isSystemLocale ? LOCALE_NAME_SYSTEM_DEFAULT : LOCALE_NAME_USER_DEFAULT;

            StringBuilder sb    = new StringBuilder(GetLocaleInfo(locale, LOCALE_SISO639LANGNAME, null, 0));

            // A zero return means failure and maps to an empty string rather than an exception.
            if (GetLocaleInfo(locale, LOCALE_SISO639LANGNAME, sb, sb.Capacity) > 0)
            {
                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public string GetSystemLocale()
        {
            return GetLocale(true);
        }

        public string GetUserLocale()
        {
            return GetLocale(false); ;
        }

        public string GetOSName()
        {
            return RuntimeInformation.OSDescription;
        }

        public string GetOSVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public string GetEdgeVersion()
        {
            try
            {
                // A missing key makes OpenSubKey return null, and a missing value makes GetValue
                // return null. Either way the chained call throws and the catch returns an empty
                // string.
                using (var regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Edge\BLBeacon"))
                {
                    return regkey.GetValue("version").ToString();
                }
            }
            catch { return string.Empty; }
        }

        public string GetArchitecture()
        {
            return RuntimeInformation.OSArchitecture.ToString();
        }

        private static readonly string[] OfficeVersions = { "16.0", "15.0", "14.0" };
        private const string ClickToRunConfigPath = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";
        private const string MsiInstallRootPathFormat = @"SOFTWARE\Microsoft\Office\{0}\Common\InstallRoot";

        /// <summary>
        /// On a 64-bit OS the 32-bit view is checked first, so X86 wins when both views have the
        /// registration. X64 also follows from 64-bit Office keys alone. A 32-bit OS checks only
        /// the 32-bit view.
        /// </summary>
        public InstalledAccessVersion GetInstalledAccessInfo()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                if (IsAceInstalled(RegistryView.Registry32))
                {
                    return InstalledAccessVersion.X86;
                }
                if (IsAceInstalled(RegistryView.Registry64) || IsOffice64BitInstalled())
                {
                    return InstalledAccessVersion.X64;
                }
            }
            else
            {
                if (IsAceInstalled(RegistryView.Registry32))
                {
                    return InstalledAccessVersion.X86;
                }
            }
            return InstalledAccessVersion.None;

        }

        /// <summary>
        /// True when the class ID's InprocServer32 key exists in the given view of
        /// HKEY_CLASSES_ROOT and its default value is a non-empty string. Any registry exception
        /// counts as not installed.
        /// </summary>
        private static bool IsAceInstalled(RegistryView registry)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, registry))
                using (var key = baseKey.OpenSubKey(@"CLSID\{367E582C-F71C-4BF9-AA1B-9F62B793E9C5}\InprocServer32"))
                {
                    return key != null && !string.IsNullOrEmpty(key.GetValue(null) as string);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Reads only the 64-bit view of HKEY_LOCAL_MACHINE, so a Path value found there under any
        /// listed version counts as 64-bit.
        /// </summary>
        private static bool IsOffice64BitInstalled()
        {

            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // C2Rの場合はプラットフォームをみる
                    using (var key = baseKey.OpenSubKey(ClickToRunConfigPath))
                    {
                        if (key != null
                             && string.Equals(key.GetValue("Platform") as string, "x64"
                                              , StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }

                    // C2R以外の場合はInstallRootのパスからプロセッサを判断する
                    foreach(var version in OfficeVersions)
                    {
                        using (var key = baseKey.OpenSubKey(string.Format(MsiInstallRootPathFormat, version)))
                        {
                            if (key != null && !string.IsNullOrEmpty(key.GetValue("Path") as string))
                            {
                                // 64ビット
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
