/*
 * Contract that supplies the folder paths the application works in: application data and its
 * SharedDirType subfolders, printer images, shared temp folders, installer downloads, lbxs
 * extraction, transfer, documents and local application data. SharedDirType picks the subfolder
 * for both the data and temp variants, and IsFilePathInSharedTempDir tests whether a file lies
 * under one.
 */
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.Services;
public interface IDirectoryPathService
{
    /// <summary>
    /// %AppData%以下のアプリケーションデータフォルダに作る
    /// </summary>
    string GetApplicationDataDirPath();

    /// <summary>
    /// %AppData%以下のアプリケーションデータフォルダ以下に作る
    /// </summary>
    string GetApplicationDataDirPath(SharedDirType sharedDirType);

    /// <summary>
    /// アプリケーションデータフォルダ/printerimageに作る
    /// </summary>
    string GetPrinterImageDirPath();

    /// <summary>
    /// %temp%以下のアプリケーション一時フォルダ\一時ファイルディレクトリ名のフォルダに作る
    /// </summary>
    string GetSharedTempDirPath(SharedDirType sharedDirType);

    /// <summary>
    /// Takes no SharedDirType, unlike the shared variants above.
    /// </summary>
    string GetDownloadInstallerDirPath();

    /// <summary>
    /// DLしたlbxsを解凍して作ったlbxファイル、csvファイルを置く場所
    /// %temp%以下のアプリケーション一時フォルダ\lbxstemp
    /// </summary>
    string GetLbxsTempDirPath();

    /// <summary>
    /// Takes no SharedDirType; the path is fixed by the implementation.
    /// </summary>
    string GetTransferTempDirPath();

    /// <summary>
    /// filePathが%temp%以下のアプリケーション一時フォルダ\一時ファイルディレクトリ名 以下のフォルダにあるならtrue
    /// </summary>
    bool IsFilePathInSharedTempDir(string filePath, SharedDirType dirType);

    /// <summary>
    /// The system documents folder and the local application-data folder, apart from the roaming
    /// %AppData% paths above.
    /// </summary>
    string GetSystemDocumentDirPath();

    string GetLocalApplicationDataDirPath();
}
