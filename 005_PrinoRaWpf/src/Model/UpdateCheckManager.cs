/*
 * Checks for updates for the signed-in account and reports usage data. UpdateCheck validates the
 * login, fetches an update list from the web service, and sends usage data with the printer model.
 * For a supported model with USB, that data also carries the installed driver's name and version.
 * It then logs any problem and may force the update monitor mode to Always.
 * GetInstalledDriverVersion scans the local machine's printer-driver registry keys and has
 * GetProductVersion read a version from the chosen driver's ConfigFile, resolved against the
 * spooler's driver directory. The static helpers match config file names to registry key names
 * through Normalize and StripStopWords.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Versioning;
using System.Text;
using System.Windows;
using LibLbx;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.DryIoc;
using PrinoRa.Wpf.Provider;

namespace PrinoRa.Wpf.Model;

public partial class UpdateCheckManager
{
    private readonly ILogger _logger;
    /// <summary>
    /// Supplies driver names and model info for a printer model string; UpdateCheck queries it in
    /// two places.
    /// </summary>
    private readonly IPrinterInfoProvider _printerInfoProvider;

    /// <summary>
    /// async void: callers cannot await completion, and an exception thrown after the first await
    /// is raised on the captured synchronization context, not returned to the caller.
    /// </summary>
    [SupportedOSPlatform("windows6.0.6000")]
    public async void UpdateCheck()
    {
        Exception? ex2 = null;

        // Declared before the try so the finally block can tell whether validation produced an
        // account.
        Account? account = null;
        IAccountManager? accountManager = null;
        try
        {
            var settings = App.Container.Resolve<AppSettings>();
            accountManager = App.Container.Resolve<IAccountManager>();

            // A missing service ends the check silently; account is still null, so the finally
            // block sends nothing.
            if (settings is null || accountManager is null)
            {
                return;
            }

            // A test build logs out and shows a notice instead of checking, before any login test.
            if (settings.TestVersion)
            {
                accountManager.Logout();
                MessageBox.Show(Resources.Behavior.ProductMessage.TestVersionToastMessage, "Alvarix Editor", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A failed local login check or a failed server validation both log out and stop
            // before anything is sent.
            if (!accountManager.CheckLogin(out _))
            {
                accountManager.Logout();
                return;
            }
            account = await accountManager.ValidateLogin();
            if (account == null)
            {
                accountManager.Logout();
                return;
            }

            var ws = App.Container.Resolve<AlvarixWebService>();
            if (ws is null)
            {
                return;
            }

            // An error returned in the tuple does not stop the flow. It is kept in ex2 and logged
            // only after the usage-data step below has run.
            var (definition, profile, contents, ex) = await ws.GetUpdateListAsync("PT-P754NWB", settings.Version, account.Attributes.UserCodePhoenix);
            if (ex != null)
            {
                ex2 = ex;
            }

            if (profile != null && definition != null)
            {
                // Driver name and version are reported only for a supported model that lists USB
                // among its communication types. In every other case driverName is cleared, and
                // the version stays empty.
                var driverName = this._printerInfoProvider!.GetDriverNameString(profile.PrinterModel);
                var driverVersion = "";
                if (driverName != "")
                {
                    var modelInfo = this._printerInfoProvider.GetModelInfo(profile.PrinterModel);
                    if (modelInfo.Supported)
                    {
                        if (modelInfo.SupportedCommunicationType.Contains(CommunicationType.USB!))
                        {
                            driverVersion = GetInstalledDriverVersion(driverName, profile.PrinterModel);
                        }
                        else
                        {
                            driverName = "";
                        }
                    }
                    else
                    {
                        driverName = "";
                    }
                }

                // Login is re-tested after the awaits: while it holds, the user code is sent,
                // otherwise an empty string, with the rest of the payload unchanged.
                if (accountManager.CheckLogin(out _))
                {
                    // Each driver array holds one element or none. With driverName "X" and version
                    // "1.0" both arrays hold one element; with driverName "" both are empty, so
                    // names and versions stay paired.
                    await ws.InsertUsageDataAsync(account.Attributes.UserCodePhoenix, profile.PrinterModel, profile.DeviceId, driverName != "" ? new string[1] { driverName } : Array.Empty<string>(), new string[1] { UpdateWebServiceRequestData.GetSoftwareName(settings.idCode) }, driverName != "" ? new string[1] { driverVersion } : Array.Empty<string>(), new string[1] { settings.Version }, settings.LanguageCode!, profile.ComputerId);
                }
                else
                {
                    await ws.InsertUsageDataAsync(string.Empty, profile.PrinterModel, profile.DeviceId, driverName != "" ? new string[1] { driverName } : Array.Empty<string>(), new string[1] { UpdateWebServiceRequestData.GetSoftwareName(settings.idCode) }, driverName != "" ? new string[1] { driverVersion } : Array.Empty<string>(), new string[1] { settings.Version }, settings.LanguageCode!, profile.ComputerId);
                }
            }
            // The checks run in order: stored error, missing profile or definition, missing
            // profile fields, then missing contents. Each one ends the check, and the first three
            // log a warning.
            if (ex2 != null)
            {
                await this._logger!.WarnLogAsync($"更新通知: 弊社サーバ通信エラー:{ex2.Message}");
                return;
            }
            if (profile == null || definition == null)
            {
                await this._logger!.WarnLogAsync($"更新チェック: サーバから最新情報を取得できませんでした。");
                return;
            }
            if (profile.PrinterModel == null || profile.DeviceId == null || profile.ComputerId == null)
            {
                await this._logger!.WarnLogAsync($"更新チェック: サーバから取得した情報に不足があります。");
                return;
            }
            if (contents == null)
            {
                return;
            }
            if (contents.DownloadableVersionExists)
            {
                if (account == null)
                {
                    await this._logger!.WarnLogAsync($"更新通知: 弊社アカウント未登録 モデル名:{profile.PrinterModel}");
                    if (ws != null && settings != null)
                    {
                        await ws.UnregisteredAccountAppearedAsync(profile.PrinterModel);
                    }
                }
                var driverName = _printerInfoProvider!.GetDriverNameString(profile.PrinterModel);
                string driverVersion = string.Empty;

                if (driverName != "")
                {
                    var modelInfo = _printerInfoProvider!.GetModelInfo(profile.PrinterModel);
                    if (modelInfo.Supported)
                    {
                        if (modelInfo.SupportedCommunicationType.Contains(CommunicationType.USB!))
                        {
                            driverVersion = GetInstalledDriverVersion(driverName, profile.PrinterModel);
                        }
                        else
                        {
                            driverName = "";
                        }
                    }
                    else
                    {
                        driverName = "";
                    }
                }

                // When the definition flags a warning level, the mode switches to Always only
                // while UpdateMonitorModeHold is false. A later detection therefore cannot
                // overwrite UpdateMonitorModePrevious with Always, and the saved mode stays the
                // one in effect before the first switch.
                if (definition.ContainWarningLevelDetected)
                {
                    if (!settings.UpdateMonitorModeHold)
                    {
                        settings.UpdateMonitorModePrevious = settings.UpdateMonitorMode;
                        settings.UpdateMonitorMode = UpdateMonitorMode.Always;
                        settings.UpdateMonitorModeHold = true;
                    }
                }
            }
        }
        finally
        {
            // Runs on every exit, early returns included, but sends the customer log only once
            // ValidateLogin has produced an account.
            if (account != null)
            {
                await accountManager!.SendCustomerLogAsync();
            }
        }
    }

    /// <summary>
    /// Finds the installed driver's version under the x64 Version-3 driver keys of
    /// HKEY_LOCAL_MACHINE. It tries up to three root paths in turn and returns the first version
    /// found. If none is found it returns the string "driverNotFound", so the caller always has a
    /// non-null value to send.
    /// </summary>
    [SupportedOSPlatform("windows6.0.6000")]
    private string GetInstalledDriverVersion(string driverName, string printerName)
    {
        Console.WriteLine("---------------------------------------");
        Console.WriteLine($"[GetInstalledDriverVersion] 開始（改良版）");
        Console.WriteLine($"  入力: driverName='{driverName}', printerName='{printerName}'");

        // ★ロケール非依存の準備
        string driverNameDir = Normalize(driverName);
        string modelDigits = ExtractDigits(printerName); // 例: "P950NW" → "950"

        // Microsoft 推奨キー（先頭スペースは ltrim 済み）
        const string rootMS = @"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-3";
        // 旧・Monotype 系キー（先頭に半角スペースが入っている環境があるため、念のため ltrim）
        const string rootMonotypeSpaced = @" SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-3";

        // Searches one root by rules in priority order: first an exact driver-name key whose child
        // has the same Directory, then keys that MatchesMicrosoftLike accepts, matched by Name
        // value, by config file name, or by the preferred DLL. The first ConfigFile that yields a
        // version wins, and mode records which rule matched.
        string? BestFromRoot(string root, out string mode)
        {
            mode = "not-found";
            Console.WriteLine($"[GetInstalledDriverVersion] 探索開始: root='{root}'");

            // Read-only open; a missing root returns null so the next root is tried.
            using var regroot = Registry.LocalMachine.OpenSubKey(root, writable: false);
            if (regroot == null)
            {
                Console.WriteLine($"  OpenSubKey 失敗: root='{root}' が見つかりません");
                return null;
            }

            var subKeys = regroot.GetSubKeyNames();
            Console.WriteLine($"  Root 配下のキー数: {subKeys.Length}");

            // --- 1) まず Normalize(ディレクトリ名) 等で優先一致を探す（旧挙動） ---
            foreach (var keyName in subKeys)
            {
                // First rule: for a key whose normalized name equals the normalized driverName,
                // find a child whose Directory value normalizes to the parent's Directory; that
                // child supplies the ConfigFile.
                if (string.Equals(Normalize(keyName), driverNameDir, StringComparison.Ordinal))
                {
                    using var keyByName = regroot.OpenSubKey(keyName, writable: false);
                    var parentDirName = keyByName?.GetValue("Directory") as string ?? string.Empty;
                    Console.WriteLine($"  優先一致[Name]: key='{keyName}' Dir(parent)='{parentDirName}'");

                    if (!string.IsNullOrEmpty(parentDirName))
                    {
                        foreach (var subName in keyByName?.GetSubKeyNames() ?? Array.Empty<string>())
                        {
                            using var subVerKey = keyByName?.OpenSubKey(subName, writable: false);
                            var subDirName = subVerKey?.GetValue("Directory") as string ?? string.Empty;
                            Console.WriteLine($"    子 '{subName}' Dir(sub)='{subDirName}'");

                            if (string.Equals(Normalize(subDirName), Normalize(parentDirName), StringComparison.Ordinal))
                            {
                                var configFile = subVerKey?.GetValue("ConfigFile") as string;
                                Console.WriteLine($"    ConfigFile='{configFile}'");
                                // A ConfigFile without a readable version does not end the search;
                                // the scan moves on to the next child and key.
                                if (GetProductVersion(configFile) is { } ver1)
                                {
                                    mode = $"{root} :: Name-priority :: {keyName}/{subName}";
                                    return ver1;
                                }
                            }
                        }
                    }
                }
            }

            // --- 2) 汎用：MSドライバ系らしいキーを走査して “最良候補” を選ぶ ---
            //  条件: Name/ConfigFile あり & （Normalize(Name) が "microsoft" で始まる or model(950)一致 or IPP(ファイル名判定））
            string? bestVer = null;
            string chosenLabel = "none";

            foreach (var keyName in subKeys)
            {
                // Second rule set: only keys that MatchesMicrosoftLike accepts for the model
                // digits are examined.
                if (!MatchesMicrosoftLike(keyName, modelDigits)) continue;

                using var key = regroot.OpenSubKey(keyName, writable: false);
                var nameVal = key?.GetValue("Name") as string ?? string.Empty;
                var cfgVal = key?.GetValue("ConfigFile") as string ?? string.Empty;

                // a) Normalize(Name の stop-word を除いた値) == driverNameDir なら最優先
                if (string.Equals(StripStopWords(nameVal), driverNameDir, StringComparison.Ordinal))
                {
                    // Rule a: the key's Name value, after StripStopWords, equals the normalized
                    // driver name.
                    if (GetProductVersion(cfgVal) is { } verExact)
                    {
                        mode = $"{root} :: MS-like :: exact-name+config :: {keyName}";
                        return verExact;
                    }
                }

                // b) ConfigFile のファイル名を抽出して Normalize したものがディレクトリ名にヒット
                var cfgFile = GetFileNameFromPath(cfgVal);
                if (!string.IsNullOrEmpty(cfgFile))
                {
                    // Rule b: the stripped config file name must equal the normalized name of some
                    // key under the root, with pdpltd950 presence passed as the preference.
                    // FindDirNameByExpectedFile reopens the root for this test.
                    var normCfgFile = StripStopWords(cfgFile);
                    // ディレクトリ名と一致？
                    using var regroot2 = Registry.LocalMachine.OpenSubKey(root, writable: false);
                    var tryPair = FindDirNameByExpectedFile(regroot2, normCfgFile, preferModel: PrintDriver950Exists(regroot2));
                    if (tryPair is not null)
                    {
                        if (GetProductVersion(cfgVal) is { } verByCfg)
                        {
                            bestVer = verByCfg;
                            chosenLabel = $"{keyName} :: config-dir-prefer";
                            mode = $"{root} :: MS-like :: config-dir-prefer :: {keyName}";
                            return bestVer;
                        }
                    }
                }

                // c) model と Microsoft で優先（950 上書き許容）
                if (IsMicrosoftName(nameVal) || IsRasddui(cfgVal))
                {
                    // Rule c applies when IsMicrosoftName accepts the Name value or IsRasddui
                    // accepts the ConfigFile. The expected DLL name depends on whether a pdpltd950
                    // key exists, and a non-empty Name is also required.
                    var prefer950 = PrintDriver950Exists(regroot);
                    var tryPair = FindDirNameByExpectedFile(regroot, normCfgFile: "pd" + (prefer950 ? "950" : "91") + "mstaj.dll", preferModel: prefer950);
                    if (tryPair is not null)
                    {
                        if (nameVal.Length > 0 && GetProductVersion(cfgVal) is { } verPrefer950)
                        {
                            bestVer = verPrefer950;
                            chosenLabel = $"{keyName} :: prefer-950-if-exist";
                            mode = $"{root} :: MS-like :: prefer-950 :: {keyName}";
                            // 確定で返す
                            return bestVer;
                        }
                    }
                }
            }

            if (bestVer != null)
            {
                mode = $"{root} :: best-score :: {chosenLabel}";
                return bestVer;
            }

            Console.WriteLine($"  有効な候補が見つかりませんでした。");
            mode = "not-found";
            return null;
        }

        // finalVer and foundMode carry each attempt's result; the first non-null version ends the
        // search and is logged with its match mode.
        string? finalVer = null;
        string foundMode = "not-found";

        using (var openLocal = Registry.LocalMachine)
        {
            // ① Microsoft標準キー
            finalVer = BestFromRoot(rootMS, out foundMode);
            if (finalVer != null)
            {
                Console.WriteLine($"[結果] Found({foundMode}): \"{finalVer}\"");
                return finalVer;
            }

            // ② Monotype系（先頭スペースを取り除いた形でも試す）
            var rootTrim = rootMS.TrimStart(); // MSと同じになるが一応
            finalVer = BestFromRoot(rootTrim, out foundMode);
            if (finalVer != null)
            {
                Console.WriteLine($"[結果] Found({foundMode}): \"{finalVer}\"");
                return finalVer;
            }

            // 念のためスペース付き明示も
            finalVer = BestFromRoot(rootMonotypeSpaced, out foundMode);
            if (finalVer != null)
            {
                Console.WriteLine($"[結果] Found({foundMode}): \"{finalVer}\"");
                return finalVer;
            }
        }

        Console.WriteLine("[結果] 見つからず（driverNotFound）");
        // A fixed marker string, not null, so the driverVersion sent with usage data always has a
        // value.
        return "driverNotFound";
    }
    /// <summary>
    /// Asks the spooler for the driver directory of the given environment, where a null server name
    /// means the local machine. Any failure of the first call causes one retry with capacity grown
    /// to needed + 2, and a second failure returns null.
    /// </summary>
    [SupportedOSPlatform("windows")]
    static string? GetDriverDirectory(string? environment)
    {
        var sb = new StringBuilder(4096);
        if (WinSpoolNative.GetPrinterDriverDirectory(null!, environment, 1, sb, (uint)sb.Capacity, out var needed))
        {
            return sb.ToString();
        }

        sb.EnsureCapacity((int)needed + 2);
        return WinSpoolNative.GetPrinterDriverDirectory(null!, environment, 1, sb, (uint)sb.Capacity, out _)
            ? sb.ToString()
            : null;
    }

    // ConfigFileの product-ver から "x.y.z.w" を返す
    [SupportedOSPlatform("windows6.0.6000")]
    static string? GetProductVersion(string? configFile)
    {
        // Null or empty input returns null before any file access.
        if (string.IsNullOrEmpty(configFile)) return null;

        string path = configFile;
        // A leading backslash marks a path relative to the x64 driver directory: \a\b.dll becomes
        // that directory combined with a\b.dll. If the directory cannot be fetched, the path stays
        // as given. Other paths have environment variables expanded.
        if (!string.IsNullOrEmpty(path) && path[0] == '\\')
        {
            var dir = GetDriverDirectory("Windows x64"); // 例: C:\Windows\System32\spool\drivers\x64\3
            if (!string.IsNullOrEmpty(dir))
            {
                path = Path.Combine(dir, path.TrimStart('\\'));
            }
        }
        else
        {
            path = Environment.ExpandEnvironmentVariables(path);
        }

        // A missing file returns null, so the registry search moves on.
        if (!File.Exists(path))
        {
            return null;
        }

        // Any exception while reading the payload returns null, including GetUInt16 on a number
        // outside 0 to 65535.
        try
        {
            var playload = new LibLbx.DriverConfigFilePayload(path);

            // ValueKind で分岐（null は未設定）
            switch (playload.ProductVersion?.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Array:
                    var items = playload.ProductVersion.Value.EnumerateArray().Select(e =>
                        e.ValueKind == System.Text.Json.JsonValueKind.Number
                            ? e.GetUInt16().ToString()          // 数値 → "0","7"
                            : e.GetString() ?? e.ToString());   // 文字列

                    return string.Join(".", items);             // 例: "0.7"

                case System.Text.Json.JsonValueKind.String:
                    return playload.ProductVersion.Value.GetString(); // そのまま

                case System.Text.Json.JsonValueKind.Number:
                    return playload.ProductVersion.Value.GetUInt16().ToString(); // 単一数値なら文字列化

                // A missing ProductVersion makes the switch value null, which lands here along
                // with every other JSON kind.
                default:
                    return null;
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first subkey name, in registry enumeration order, that ExistsExpectedDll
    /// accepts; a null root or no match gives null.
    /// </summary>
    static string? FindDirNameByExpectedFile(RegistryKey? regroot, string? normCfgFile, bool preferModel)
    {
        if (regroot is null) return null;
        string[] subDirNames = regroot.GetSubKeyNames();

        foreach (var dirName in subDirNames)
        {
            if (ExistsExpectedDll(dirName, normCfgFile, preferModel)) return dirName;
        }
        return null;
    }

    /// <summary>
    /// Matches a config file name to a key name by comparing StripStopWords of the file with
    /// Normalize of the key. If preferModel is set and the file is pd91mstaj.dll in any letter
    /// case, pd950mstaj.dll is tried first. The lowercase copy serves only that literal test, and
    /// the final comparison uses the argument as passed.
    /// </summary>
    static bool ExistsExpectedDll(string subDirName, string normCfgFile, bool preferModel)
    {
        var fileName = normCfgFile.ToLower();

        if (preferModel)
        {
            if (preferModel && fileName == "pd91mstaj.dll")
            {
                var preModelName = "pd950mstaj.dll";
                if (StripStopWords(preModelName) == Normalize(subDirName)) return StripStopWords(preModelName) == Normalize(subDirName);
            }
        }
        return StripStopWords(normCfgFile) == Normalize(subDirName);
    }

    /// <summary>
    /// True when some key under the root matches "pdpltd950" after StripStopWords; false for a null
    /// root.
    /// </summary>
    static bool PrintDriver950Exists(RegistryKey? regroot)
        => regroot is not null
           && DirExists(regroot, "pdpltd950");

    static bool DirExists(RegistryKey? regroot, string driveName)
    {
        if (regroot is null) return false;
        string[] subDirNames = regroot.GetSubKeyNames();
        // Both sides go through StripStopWords, so key names that differ only in what it removes
        // still count as equal.
        return subDirNames.Any(n => StripStopWords(n) == StripStopWords(driveName));
    }
}
