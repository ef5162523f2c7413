using System.IO;
using System.IO.Compression;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// An .lbxs file is a zip archive holding the label (.lbx), its optional CSV data and the
/// config file, each stored under its own file name at the top of the archive.
/// </summary>
public class LbxsHelperService : ILbxsHelperService
{
    private readonly IDirectoryPathService _directoryPathService;

    public LbxsHelperService(IDirectoryPathService directoryPathService)
    {
        _directoryPathService = directoryPathService;
    }

    /// <summary>
    /// An empty or missing CSV or config path is left out of the archive; an existing file at
    /// saveFilePath is replaced. False when the archive cannot be written.
    /// </summary>
    public bool SaveLbxs(string saveFilePath, string lbxFilePath, string csvFilePath, string configFilePath)
    {
        try
        {
            if (File.Exists(saveFilePath))
            {
                File.Delete(saveFilePath);
            }
            using var archive = ZipFile.Open(saveFilePath, ZipArchiveMode.Create);
            foreach (var path in new[] { lbxFilePath, csvFilePath, configFilePath })
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    archive.CreateEntryFromFile(path, Path.GetFileName(path));
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Unpacks into a new folder of its own; the label, the CSV and the config are the archive's
    /// .lbx, .csv and other entry. The caller deletes that folder (the lbx path's directory).
    /// False, with empty paths and nothing left behind, when the archive cannot be read or has no
    /// label.
    /// </summary>
    public bool LoadLbxs(string loadFilePath, out string lbxFilePath, out string csvFilePath, out string configFilePath)
    {
        lbxFilePath = string.Empty;
        csvFilePath = string.Empty;
        configFilePath = string.Empty;
        var extractDirPath = _directoryPathService.GetLbxsTempDirPath();
        try
        {
            ZipFile.ExtractToDirectory(loadFilePath, extractDirPath, true);
            foreach (var path in Directory.GetFiles(extractDirPath))
            {
                switch (Path.GetExtension(path).ToLowerInvariant())
                {
                    case ".lbx":
                        lbxFilePath = path;
                        break;
                    case ".csv":
                        csvFilePath = path;
                        break;
                    default:
                        configFilePath = path;
                        break;
                }
            }
        }
        catch
        {
            lbxFilePath = string.Empty;
        }

        if (string.IsNullOrEmpty(lbxFilePath))
        {
            csvFilePath = string.Empty;
            configFilePath = string.Empty;
            Directory.Delete(extractDirPath, true);
            return false;
        }
        return true;
    }
}
