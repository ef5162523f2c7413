namespace PrinoRa.Wpf.Services;
/// <summary>
/// Records the app version at which one-time prompts were answered, so they are shown again after
/// an update.
/// </summary>
public interface IInstallationInfoService
{
    /// <summary>
    /// EULAに同意したことを記録する
    /// </summary>
    bool UpdateEulaAgreedAppVersion();

    /// <summary>
    /// EULAに同意した時のアプリバージョンが同じかどうか確認
    /// </summary>
    bool EulaAgreedAppVersionSameWithCurrentAppVersion();

    /// <summary>
    /// 編集モードSelect時のアプリケーションバージョンを記録する
    /// </summary>
    bool UpdateModeSelectedAppVersion();

    /// <summary>
    /// 編集モードSelect時のアプリケーションバージョンと現在のバージョンを比較する
    /// </summary>
    /// <returns>
    /// 同じならtrue
    /// </returns>
    bool ModeSelectedAppVersionSameWithCurrentAppVersion();
}
