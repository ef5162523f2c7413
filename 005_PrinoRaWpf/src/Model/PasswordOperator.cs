/*
 * Keeps per-printer passwords in a JSON file in the local application data directory, each
 * password encrypted with Windows DPAPI for the current user and stored as Base64. Save and remove
 * both reload the whole dictionary through LoadPrinterPasswordDict, change one entry and rewrite
 * the file, while CheckPrinterPassword loads it and decrypts one entry. Printer names are stored
 * as plain keys and only values are encrypted. Every public call goes back to disk, so nothing is
 * cached between calls.
 */
using PrinoRa.Wpf.Services;
using System.IO;
using System.Reactive.Disposables;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrinoRa.Wpf.Model
{
    public class PasswordOperator : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true
        };

        private readonly CompositeDisposable _disposables = new();
        private readonly string _filePath;
        private readonly string _fileName = "PrinterPassword.json";

        public PasswordOperator(IDirectoryPathService directoryPathService)
        {
            // The full path is computed once here from the service's directory and reused by every
            // later load and write.
            _filePath = Path.Combine(directoryPathService.GetLocalApplicationDataDirPath(), _fileName);
        }

        /// <summary>
        /// パスワードを暗号化
        /// </summary>
        /// <param name="data"></param>
        private static string EncryptPassword(string data)
        {
            // Null entropy with CurrentUser scope means only the same Windows user account can
            // reverse this in DecryptPassword.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(data), null, DataProtectionScope.CurrentUser));
        }
        /// <summary>
        /// パスワードを復号化
        /// </summary>
        /// <param name="data"></param>
        private static string DecryptPassword(string data)
        {
            var encryptedBytes = Convert.FromBase64String(data);
            // Throws if the text is not valid Base64 or was protected under a different user
            // account.
            var decryptedBytes = ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);
            var result = Encoding.UTF8.GetString(decryptedBytes);
            return result;
        }

        /// <summary>
        /// パスワードファイルの読み込みと復号化処理
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> LoadPrinterPasswordDict()
        {
            var directory = Path.GetDirectoryName(_filePath);
            // Loading creates the directory as a side effect, so the later write in save or remove
            // has a folder to write into.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            if (!File.Exists(_filePath))
            {
                // 空の辞書を返す
                return [];
            }

            var jsonData = File.ReadAllText(_filePath);
            if (string.IsNullOrEmpty(jsonData))
            {
                // 空の辞書を返す
                return [];
            }

            // A file holding the JSON literal null deserializes to null, which becomes an empty
            // dictionary; malformed JSON throws instead.
            var deserializeData = JsonSerializer.Deserialize<Dictionary<string, string>>(jsonData);
            return deserializeData ?? [];
        }

        /// <summary>
        /// プリンター名をキーに、パスワードを暗号化して辞書とJSONに保存する
        /// </summary>
        public async Task SavePrinterPasswordDicAsync(string printerName, string password)
        {
            // 辞書の読み込み
            var printerPasswordDic = LoadPrinterPasswordDict();
            // 暗号化
            var encryptPassword = EncryptPassword(password);
            // 辞書に追加
            printerPasswordDic[printerName] = encryptPassword;

            // 辞書をJSONに変換
            var jsonData = JsonSerializer.Serialize(printerPasswordDic, JsonOptions);
            // ファイルに保存
            await File.WriteAllTextAsync(_filePath, jsonData);
        }

        /// <summary>
        /// プリンター名をキーに、辞書から対象のパスワードを削除する
        /// </summary>
        public async Task RemovePrinterPasswordDicAsync(string printerName)
        {
            // パスワードを削除する
            var printerPasswordDic = LoadPrinterPasswordDict();
            // Removing a name that is absent changes nothing, but the file is still rewritten.
            printerPasswordDic.Remove(printerName);

            // 辞書をJSONに変換
            var jsonData = JsonSerializer.Serialize(printerPasswordDic, JsonOptions);

            // ファイルに保存
            await File.WriteAllTextAsync(_filePath, jsonData);
        }

        /// <summary>
        /// プリンター名をキーに、辞書から対象のパスワードを取得する
        /// </summary>
        /// <param name="printerName">プリンター名</param>
        /// <returns>取得できた際はパスワード<br/>
        /// 辞書に存在しない場合はNULL</returns>
        public string? CheckPrinterPassword(string printerName)
        {
            var printerPasswordDic = LoadPrinterPasswordDict();
            // Stored values are ciphertext, so a hit is decrypted before returning; a miss returns
            // null, not an empty string.
            if (printerPasswordDic.TryGetValue(printerName, out var encryptPassword))
            {
                var decryptPassword = DecryptPassword(encryptPassword);
                return decryptPassword;
            }
            return null;
        }

        public void Dispose()
        {
            // This class adds nothing to the composite, so disposing releases only whatever it
            // holds at that time.
            _disposables.Dispose();
        }
    }
}
