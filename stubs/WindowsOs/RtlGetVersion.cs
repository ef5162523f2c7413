// Stand-in for ntdll.dll!RtlGetVersion, which exists on Windows only. Where the OS is not Windows, 001's
// csproj compiles this file and SystemValues.cs leaves out its DllImport. Like the native call it fills the
// caller's OSVERSIONINFOEX with the running system's major, minor and build number and returns
// STATUS_SUCCESS (0).
using System;
using System.Runtime.InteropServices;

namespace BfPlatformLib
{
    public partial class SystemValues
    {
        private static int RtlGetVersion(ref OSVERSIONINFOEX versionInfo)
        {
            var version = Environment.OSVersion.Version;
            // The struct's fields are read-only, so it is filled through its unmanaged form, as the
            // native call is.
            var buffer = Marshal.AllocHGlobal((int)versionInfo.dwOSVersionInfoSize);
            try
            {
                Marshal.StructureToPtr(versionInfo, buffer, false);
                Marshal.WriteInt32(buffer, (int)Marshal.OffsetOf<OSVERSIONINFOEX>(nameof(OSVERSIONINFOEX.dwMajorVersion)), version.Major);
                Marshal.WriteInt32(buffer, (int)Marshal.OffsetOf<OSVERSIONINFOEX>(nameof(OSVERSIONINFOEX.dwMinorVersion)), version.Minor);
                Marshal.WriteInt32(buffer, (int)Marshal.OffsetOf<OSVERSIONINFOEX>(nameof(OSVERSIONINFOEX.dwBuildNumber)), Math.Max(version.Build, 0));
                versionInfo = Marshal.PtrToStructure<OSVERSIONINFOEX>(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return 0;
        }
    }
}
