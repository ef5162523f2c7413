using System.IO;
using System.Text.Json;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// Keeps InstallationInfo in a JSON file in the application data folder; each call re-reads the
/// file, and reads and writes go through a named mutex shared by all running instances.
/// </summary>
public class InstallationInfoService : MutexHandlingBase, IInstallationInfoService
{
    protected override string MutexName => "PrinoRa.Wpf.Accessing.InstallationInfoFile";
    private const string FileName = "InstallationInfo.json";
    private readonly string _filePath;
    private readonly IAssemblyInfoService _assemblyInfoService;

    public InstallationInfoService(IDirectoryPathService directoryPathService, IAssemblyInfoService assemblyInfoService)
    {
        _filePath = Path.Combine(directoryPathService.GetApplicationDataDirPath(), FileName);
        _assemblyInfoService = assemblyInfoService;
    }

    public bool UpdateEulaAgreedAppVersion()
    {
        var info = GetInstallationInfo() ?? new InstallationInfo();
        info.EulaUserAgreedAppVersion = _assemblyInfoService.AssemblyVersion;
        return WriteInstallationInfo(info);
    }

    public bool EulaAgreedAppVersionSameWithCurrentAppVersion() =>
        GetInstallationInfo()?.EulaUserAgreedAppVersion == _assemblyInfoService.AssemblyVersion;

    public bool UpdateModeSelectedAppVersion()
    {
        var info = GetInstallationInfo() ?? new InstallationInfo();
        info.ModeSelectedAppVersion = _assemblyInfoService.AssemblyVersion;
        return WriteInstallationInfo(info);
    }

    public bool ModeSelectedAppVersionSameWithCurrentAppVersion() =>
        GetInstallationInfo()?.ModeSelectedAppVersion == _assemblyInfoService.AssemblyVersion;

    /// <summary>
    /// A missing or unreadable file gives null, which means nothing was recorded yet.
    /// </summary>
    private InstallationInfo? GetInstallationInfo() => ReadJsonFile<InstallationInfo>(_filePath);

    private bool WriteInstallationInfo(InstallationInfo info) => WriteJsonFile(_filePath, info);
}
