using System.IO;
using System.Text.Json;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// Keeps the user-defined in-store code formats, per protocol name, in a JSON file in the
/// application data folder; reads and writes go through a named mutex shared by all running
/// instances.
/// </summary>
public class InstoreCodeInfoService : MutexHandlingBase, IInstoreCodeInfoService
{
    protected override string MutexName => "PrinoRa.Wpf.Accessing.InstoreCodeInfoFile";
    private const string FileName = "InstoreCodeInfo.json";
    private readonly string _filePath;

    public InstoreCodeInfoService(IDirectoryPathService directoryPathService)
    {
        _filePath = Path.Combine(directoryPathService.GetApplicationDataDirPath(), FileName);
    }

    /// <summary>
    /// Never null: an unknown protocol or a missing file gives an empty list.
    /// </summary>
    public List<FormatDetail> GetUserDefinedInfo(string protocolName)
    {
        var infos = GetInstoreCodeFormatInfo()?.InstoreCodeFormatInfos;
        return infos != null && infos.TryGetValue(protocolName, out var formats) && formats != null
            ? formats
            : new List<FormatDetail>();
    }

    /// <summary>
    /// Replaces the whole list stored for the protocol.
    /// </summary>
    public bool AddOrChangeUserDefinedInfo(string protocolName, List<FormatDetail> info)
    {
        var allInfo = GetInstoreCodeFormatInfo() ?? new InstoreCodeFormatInfo();
        allInfo.InstoreCodeFormatInfos ??= new Dictionary<string, List<FormatDetail>>();
        allInfo.InstoreCodeFormatInfos[protocolName] = info;
        return WriteInstoreCodeFormatInfo(allInfo);
    }

    /// <summary>
    /// False when the protocol has no format of that name.
    /// </summary>
    public bool DeleteUserDefinedInfo(string protocolName, string formatNameToRemove)
    {
        var allInfo = GetInstoreCodeFormatInfo();
        if (allInfo?.InstoreCodeFormatInfos == null ||
            !allInfo.InstoreCodeFormatInfos.TryGetValue(protocolName, out var formats) ||
            formats == null ||
            formats.RemoveAll(f => f.FormatName == formatNameToRemove) == 0)
        {
            return false;
        }
        return WriteInstoreCodeFormatInfo(allInfo);
    }

    private InstoreCodeFormatInfo? GetInstoreCodeFormatInfo() => ReadJsonFile<InstoreCodeFormatInfo>(_filePath);

    private bool WriteInstoreCodeFormatInfo(InstoreCodeFormatInfo info) => WriteJsonFile(_filePath, info);
}
