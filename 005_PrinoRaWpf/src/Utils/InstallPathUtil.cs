using System.IO;
using PrinoRa.Wpf.Services;

namespace PrinoRa.Wpf.Utils;

/// <summary>
/// Start-up check of the place the application runs from.
/// </summary>
public static class InstallPathUtil
{
    /// <summary>
    /// 実行中のアプリケーションのパスが不正かどうか判定
    /// The path is invalid when the application's folder cannot be located (empty location, e.g. a
    /// single-file bundle, or no folder there) or when it runs from a network share (UNC path).
    /// </summary>
    /// <param name="assemblyInfoService">アプリケーション実体の情報</param>
    /// <returns>不正ならtrue</returns>
    public static bool IsExecutingPathInvalid(IAssemblyInfoService assemblyInfoService)
    {
        var location = assemblyInfoService.AppLocation;
        if (string.IsNullOrEmpty(location) || !Directory.Exists(location))
        {
            return true;
        }

        return new Uri(Path.GetFullPath(location)).IsUnc;
    }
}
