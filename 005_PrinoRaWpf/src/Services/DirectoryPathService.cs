using System.IO;
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.Services;

/// <summary>
/// The application's folders: per-user data under %AppData%, work files under %temp%, each in a
/// folder of the application's own. Every getter creates the folder it names if it is missing.
/// </summary>
public class DirectoryPathService : IDirectoryPathService
{
    private const string ApplicationDirName = @"Contoso\PrinoRa6";
    private const string PrinterImageDirName = "printerimage";
    private const string DownloadInstallerDirName = "installer";
    private const string LbxsTempDirName = "lbxstemp";
    private const string TransferTempDirName = "transfertemp";

    public string GetApplicationDataDirPath() =>
        CreateIfMissing(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationDirName));

    public string GetApplicationDataDirPath(SharedDirType sharedDirType) =>
        CreateIfMissing(Path.Combine(GetApplicationDataDirPath(), sharedDirType.ToString()));

    public string GetPrinterImageDirPath() =>
        CreateIfMissing(Path.Combine(GetApplicationDataDirPath(), PrinterImageDirName));

    public string GetSharedTempDirPath(SharedDirType sharedDirType) =>
        CreateIfMissing(Path.Combine(GetTempDirPath(), sharedDirType.ToString()));

    public string GetDownloadInstallerDirPath() =>
        CreateIfMissing(Path.Combine(GetTempDirPath(), DownloadInstallerDirName));

    /// <summary>
    /// Each call gives a new folder, so every window and every unpacked .lbxs has its own and
    /// can delete it alone.
    /// </summary>
    public string GetLbxsTempDirPath() =>
        CreateIfMissing(Path.Combine(GetTempDirPath(), LbxsTempDirName, Path.GetRandomFileName()));

    public string GetTransferTempDirPath() =>
        CreateIfMissing(Path.Combine(GetTempDirPath(), TransferTempDirName));

    /// <summary>
    /// Compares full paths without regard to case, as Windows paths are.
    /// </summary>
    public bool IsFilePathInSharedTempDir(string filePath, SharedDirType dirType)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return false;
        }
        var dirPath = Path.GetFullPath(GetSharedTempDirPath(dirType)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(filePath).StartsWith(dirPath, StringComparison.OrdinalIgnoreCase);
    }

    public string GetSystemDocumentDirPath() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    public string GetLocalApplicationDataDirPath() =>
        CreateIfMissing(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationDirName));

    private static string GetTempDirPath() => Path.Combine(Path.GetTempPath(), ApplicationDirName);

    private static string CreateIfMissing(string dirPath)
    {
        Directory.CreateDirectory(dirPath);
        return dirPath;
    }
}
