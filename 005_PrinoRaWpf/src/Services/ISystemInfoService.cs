/*
 * Reports operating system name, architecture and version, user and system locale, the Edge
 * version, and which Access build is installed: none, 32-bit (X86) or 64-bit (X64).
 */
namespace PrinoRa.Wpf.Services;
public interface ISystemInfoService
{
    string GetOSName();
    string GetArchitecture();
    string GetOSVersion();
    string GetUserLocale();
    string GetSystemLocale();
    string GetEdgeVersion();
    InstalledAccessVersion GetInstalledAccessInfo();
}

public enum InstalledAccessVersion
{
    None,
    X86,
    X64,
}
