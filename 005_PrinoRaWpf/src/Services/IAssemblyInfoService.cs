using System.Reflection;

namespace PrinoRa.Wpf.Services;
/// <summary>
/// Read-only identity and version strings of the running application, used for display and
/// reporting.
/// </summary>
public interface IAssemblyInfoService
{
    /// <summary>
    /// アプリケーション実体の名前(ex: PrinoRa.exe
    /// </summary>
    string AssemblyName { get; }

    /// <summary>
    /// アプリケーション実体のver
    /// </summary>
    string AssemblyVersion { get; }

    /// <summary>
    /// アプリケーション実体の著作権情報
    /// </summary>
    string AssemblyCopyright { get; }

    /// <summary>
    /// プロダクト名
    /// </summary>
    string ProductName { get; }

    /// <summary>
    /// プロダクト名 Version
    /// </summary>
    string ProductNameVersion { get; }

    /// <summary>
    /// アプリケーション名(全言語共通)
    /// </summary>
    string AppName { get; }

    /// <summary>
    /// アプリケーション名 VersionX.X.X.X(全言語共通)
    /// </summary>
    string AppNameVersion { get; }

    /// <summary>
    /// アプリケーション名 VersionX.X.X.X(作動OS名) AppNameVersion(ANSIOSversion)[全言語共通]
    /// </summary>
    string AppNameVersionOS { get; }

    /// <summary>
    /// アプリケーション実体のパス(アセンブリの場所)
    /// </summary>
    string AppLocation { get; }
}
