/*
 * Groups static file helpers: default folder locations, copying under a free numbered name,
 * picking an image through the dialog service, checking write permission on a folder, JSON export,
 * and making file names unique or valid. The copy and export helpers report failure through an
 * empty string or false instead of throwing. RenameCopyIfExisted handles name collisions for
 * CopyToFolder. SelectImageFile resolves the option model, the Win32 service and the window
 * service from the Prism container on each call.
 */
using LbxViewBase.Wpf.Util;
using Newtonsoft.Json;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Properties.Resx;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;

namespace PrinoRa.Wpf.Utils;

public static class FileUtil
{
    public static string DefaultImageFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
    /// <summary>
    /// The default layout folder is a "My Labels" subfolder of the user's Documents folder, joined
    /// with a backslash.
    /// </summary>
    public static string DefaultLayoutFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\My Labels";
    public static string DefaultDatabaseFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    /// <summary>
    /// [publicメソッド]コピー先の同名ファイル有無確認 ⇒ 存在した場合は通し番号をつける
    /// </summary>
    /// <param name="srcFilePath"></param>
    /// <param name="dstFilePath"></param>
    public static string RenameCopyIfExisted(string srcFilePath, string dstFilePath)
    {
        // 既に同名のファイルが存在している場合は、コピー先のファイルに通し番号の名前を付けてコピーする
        var cnt = 1;
        // The base name and extension are read once, so each retry builds from the original name.
        // If a.txt is taken the copy becomes a(1).txt, then a(2).txt, never a(1)(1).txt.
        var dstFileNameBase = Path.GetFileNameWithoutExtension(dstFilePath);
        var dstFileNameExtension = Path.GetExtension(dstFilePath);
        var dstFolderNamePath = Path.GetDirectoryName(dstFilePath);
        while (File.Exists(dstFilePath))
        {
            var renameNumber = $"{dstFileNameBase}({cnt++})";
            dstFilePath = Path.Combine(dstFolderNamePath, renameNumber + dstFileNameExtension);
        }
        // Returns an empty string when the copy throws; otherwise returns the path actually
        // written.
        try { File.Copy(srcFilePath, dstFilePath); }
        catch { return ""; }
        return dstFilePath;
    }

    /// <summary>
    /// [publicメソッド] ファイル移動
    /// </summary>
    /// <param name="srcFilePath"></param>
    /// <param name="dstFolder"></param>
    /// <returns></returns>
    public static string CopyToFolder(string srcFilePath, string dstFolder)
    {
        // Keeps the source file name inside dstFolder and lets RenameCopyIfExisted number it if
        // the name is taken.
        var fileName = Path.GetFileName(srcFilePath); // コピー元のファイル名
        var dstFilePath = Path.Combine(dstFolder, fileName); // 上書き先のファイルパスを指定
        return RenameCopyIfExisted(srcFilePath, dstFilePath);
    }

    /// <summary>
    /// [publicメソッド]ファイルコピー処理
    /// </summary>
    /// <param name="srcFilePath">コピー元ファイルパス</param>
    /// <param name="dstFilePath">コピー先ファイルパス</param>
    /// <param name="isOverWrite">同名ファイルがある場合は上書きを行う判定</param>
    /// <returns>[bool]正常ならtrue</returns>
    public static bool CopyFile(string srcFilePath, string dstFilePath, bool isOverWrite = false)
    {
        var ret = true;
        // Without isOverWrite, an existing target makes File.Copy throw, and that is reported as
        // false like any other error.
        try { File.Copy(srcFilePath, dstFilePath, isOverWrite); }
        catch { ret = false; }
        return ret;
    }

    /// <summary>
    /// [publicメソッド]画像ファイル選択
    /// </summary>
    /// <returns>[string]ファイル名</returns>
    public static T SelectImageFile<T>(Func<string, T> callback)
    {
        // The dialog starts in the image path stored in the options.
        var initialDirectory = ContainerLocator.Container.Resolve<OptionModel>().OptionData.BasePath.ImagePath;

        // 選択した画像ファイルをJPG or BMP or PNGへ変換する
        return ContainerLocator.Container.Resolve<IWin32Service>().OpenFileDialog(Resource.DlgOpenImgTitle, string.Join("|", ImageFilters), filename =>
        {
            // The callback receives the file only if it exists and passes FileKindUtil's image
            // check. Otherwise the error dialog is shown and default(T) is returned, which is null
            // for reference types.
            if (File.Exists(filename) && FileKindUtil.IsActualImageFile(filename))
            {
                return callback(filename);
            }

            // 不正なファイル
            ContainerLocator.Container.Resolve<IWindowService>().ShowOpenErrorDialog();
            return default(T);

        }, initialDirectory);
    }

    /// <summary>
    /// Joined with "|" into the dialog filter string in SelectImageFile, in this order.
    /// </summary>
    public static readonly List<string> ImageFilters = new()
    {
        Resource.DlgOpenImgTitleFilterAll,
        Resource.DlgOpenImgTitleFilterBmp,
        Resource.DlgOpenImgTitleFilterJpg,
        Resource.DlgOpenImgTitleFilterGif,
        Resource.DlgOpenImgTitleFilterTif,
        Resource.DlgOpenImgTitleFilterIco,
        Resource.DlgOpenImgTitleFilterWmf,
        Resource.DlgOpenImgTitleFilterPng,
    };

    /// <summary>
    /// [publicメソッド] ファイル名と指定したファイルパスから空きファイル名を生成する
    /// 同一パスに同名ファイルが存在する場合は取得したファイル名を返し、存在しない場合は空を返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string ExistsSameNameFileInSpecificFileLocation(string fileName, string filePath)
    {
        // Only the folder part of filePath is used. fileName is looked up in that folder, and the
        // full path is returned only when the file exists there.
        var dirPath = Path.GetDirectoryName(filePath);
        if (string.IsNullOrEmpty(dirPath))
        {
            return "";
        }

        // 同名 + パスのファイルが既に存在していないかチェック
        string newFileName = Path.Combine(dirPath, fileName);
        if (File.Exists(newFileName) == false)
        {
            return ""; // 同名ファイルが存在しない場合は空を返す
        }
        return newFileName;
    }

    /// <summary>
    /// [publicメソッド]オブジェクトをFileに直接エクスポート
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static bool ExportObjectToJsonFile(object obj, string filePath)
    {
        try
        {
            var json = JsonConvert.SerializeObject(obj);
            File.WriteAllText(filePath, json);
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// [publicメソッド]指定したディレクトリに対する書き込みが可能かどうかを判定。
    /// Directory.GetAccessControlはLinux環境でProductionレベルでの動作保証がないため、Exceptionをcatchしてfalseを返す。
    /// </summary>
    /// <param name="dirName"></param>
    /// <returns></returns>
    public static bool IsDirectoryWriteable(string dirName)
    {
        AuthorizationRuleCollection rules;
        WindowsIdentity identity;
        try
        {
            // Reading the ACL or the current Windows identity can throw, for example off Windows,
            // and any such failure counts as not writable.
            rules = new DirectoryInfo(dirName).GetAccessControl().
            GetAccessRules(true, true, typeof(SecurityIdentifier));
            identity = WindowsIdentity.GetCurrent();
        }
        catch
        {
            return false;
        }

        bool result = false;
        var idUser = identity.User.Value;

        // Only rules for the current user's SID or one of its groups are examined. A Deny rule
        // with Write returns false at once, an Allow rule with Write sets the result, and with no
        // such rule the folder counts as not writable; HasFlag requires every bit of
        // FileSystemRights.Write.
        foreach (FileSystemAccessRule rule in rules)
        {
            if (rule.IdentityReference.ToString() == idUser || identity.Groups.Contains(rule.IdentityReference))
            {
#pragma warning disable CA1416 // プラットフォームの互換性を検証
                if (rule.FileSystemRights.HasFlag(FileSystemRights.Write))
#pragma warning restore CA1416 // プラットフォームの互換性を検証
                {
                    if (rule.AccessControlType == AccessControlType.Allow) result = true;
                    else return false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// ファイル名に対して存在しない名称を生成する
    /// </summary>
    /// <param name="filePath">対象ファイルのパス</param>
    /// <returns></returns>
    public static string GenerateNewFileName(string filePath, string newFileExtension = null)
    {
        string newFilePath = "";
        if (string.IsNullOrWhiteSpace(filePath)) { return newFilePath; }

        // 引数であたえられたファイル拡張子ではない場合、元ファイル拡張子を引き継ぐ
        if (string.IsNullOrWhiteSpace(newFileExtension))
        {
            // The extension is concatenated as given, so a passed one needs its own leading dot,
            // as Path.GetExtension returns it.
            newFileExtension = Path.GetExtension(filePath);
        }

        // ファイル設定
        var fileName = Path.GetFileNameWithoutExtension(filePath);
        var directoryName = Path.GetDirectoryName(filePath);

        // 存在しなくなるまで繰り返し
        var i = 1;
        // The counter starts at 1 and is appended with no separator, so C:\x\report.lbx gives
        // C:\x\report1.lbx, or report2.lbx if that exists. The original path itself is never
        // returned.
        do
        {
            newFilePath = Path.Combine(directoryName,  fileName + i.ToString() + newFileExtension);
            ++i;
        }
        while (File.Exists(newFilePath));

        return newFilePath;
    }

    /// <summary>
    /// Windowsで使用できないファイル名を"_"で置き換える
    /// </summary>
    /// <param name="name">ファイル名</param>
    /// <returns>ファイル名</returns>
    public static string GetValidFileName(string name)
    {
        // Each character from GetInvalidFileNameChars is replaced in turn, so on Windows
        // "a:b?.txt" becomes "a_b_.txt".
        return Path.GetInvalidFileNameChars().Aggregate(name, (filename, c) => filename.Replace(c, '_'));
    }
}
