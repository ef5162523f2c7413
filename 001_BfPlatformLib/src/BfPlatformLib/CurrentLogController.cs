/*
 * Keeps the current log as one DPAPI-encrypted file, bflog.log under LogBaseDir\VendorApps\BfLog,
 * and moves it to a ready folder for upload. AddLog appends a JSON line by decrypting the whole
 * file, adding the line and re-encrypting it. It then counts lines and starts an upload once
 * RotateLines is reached. ForceUploadAsync rotates the file, decrypts everything in ready and
 * hands it to UploadManager, then either clears ready or re-encrypts the files. StageLog writes
 * single entries straight into ready. The class has no lock of its own; InternalBfPlatformLibrary
 * calls it under its AsyncLock.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BfPlatformLib
{
    public class CurrentLogController
    {
        /// <summary>
        /// Cached after first use, so a later change to LogBaseDir does not move the current log
        /// file.
        /// </summary>
        private static string TargetFilePath = "";
        private static readonly string LOG_FILE_BASE = "bflog.log";
        private static readonly Encoding Utf8_no_bom = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

        private static string GetLogDir()
        {
            var logDir = Path.Combine(InternalBfPlatformLibrary.LogBaseDir, "VendorApps", "BfLog");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            return logDir;
        }

        private static string GetTargetFilePath()
        {
            if (string.IsNullOrEmpty(TargetFilePath))
            {
                TargetFilePath = Path.Combine(GetLogDir(), LOG_FILE_BASE);
            }

            if (!File.Exists(TargetFilePath))
            {
                // An empty file reads as empty text in ReadDecryptedLogStrict and counts as zero
                // lines.
                File.Create(TargetFilePath).Close();
            }

            return TargetFilePath;
        }

        /*
         * ログの書き込み
         */
        public static Task AddLog(BfLog bfLog)
        {
            WriteLines(bfLog.ToJson());

            // Example: with RotateLines 10, the write that brings the file to 10 lines starts an
            // upload. ForceUploadAsync is called directly because WriteLog already holds the
            // non-reentrant AsyncLock; going through InternalBfPlatformLibrary.ForceUpload would
            // wait on that lock forever.
            if (CountExistLines(GetTargetFilePath()) >= InternalBfPlatformLibrary.RotateLines)
            {
                return ForceUploadAsync();
			}

			return Task.CompletedTask;
		}

		/*
         * ログのファイルへの書き込み(次行)
         */
        private static void WriteLines(string line)
        {
            // Entries end with CRLF; UploadManager later reads the file back line by line.
            AppendEncryptedLog(GetTargetFilePath(), line + "\r\n");
        }

        /*
         * logファイルの行数を取得する
         * 引数
         * file = 行数を取得するファイル
         */
        private static int CountExistLines(string file)
        {
            if(!File.Exists(file))
            {
                File.Create(file).Close();
            }
            var count = 0;

            // The file is decrypted in full just to count lines; an unreadable file counts as zero
            // because ReadDecryptedLog returns empty text.
            using (var sr = new StringReader(ReadDecryptedLog(file)))
            {
                while (sr.Peek() >= 0)
                {
                    sr.ReadLine();
                    count++;
                }
            }
            return count;
        }

        /*
         * ログアップロード処理実行
         */
        public static async Task ForceUploadAsync()
        {
            // An empty current log ends here, so staged files in ready are only sent after at
            // least one regular entry exists.
            if (CountExistLines(GetTargetFilePath()) <= 0)
            {
                return;
            }

            // Rotation happens before the connectivity check, so entries written while offline
            // collect in ready as timestamped encrypted files until they expire.
            RotateManager.Rotate(GetTargetFilePath());
            // Leaves an empty current log so the next AddLog starts over.
            File.Create(GetTargetFilePath()).Close();

            if (await UploadManager.IsConnectiveAsync().ConfigureAwait(false))
            {
                var files = RotateManager.CollectUploadableFiles(Path.Combine(Path.GetDirectoryName(GetTargetFilePath()), "ready"));
                // Times are captured before decryption, because decrypting rewrites the files and
                // changes their write time.
                var writeTimes = files.Select(File.GetLastWriteTimeUtc).ToArray();

                foreach (var file in files)
                {
                    // UploadManager reads plain UTF-8 lines, so each file is decrypted in place; a
                    // file that fails to decrypt keeps its old content.
                    DecryptLogFile(file);
                }

                if (await UploadManager.UploadAsync(InternalBfPlatformLibrary.ClientId, files).ConfigureAwait(false))
                {
                    // Deletes the whole ready folder, including the files just sent.
                    RotateManager.RemoveUploadedFiles();
                }
                else
                {
                    // A failed upload puts the files back encrypted, with their time, so they wait
                    // for the next rotation as before and still expire on time.
                    for (var i = 0; i < files.Length; i++)
                    {
                        EncryptAndWriteLogFile(files[i], ReadDecryptedLog(files[i]));
                        File.SetLastWriteTimeUtc(files[i], writeTimes[i]);
                    }
                }
            }
        }

        /*
         * 一時ファイルへの書き込み
         */
        public static void StageLog(BfLog bfLog, string fileName)
        {
            // The name is the caller's category plus a timestamp, and the file goes straight into
            // ready, with no line count or rotation.
            EncryptAndWriteLogFile(Path.Combine(GetLogDir(), "ready", fileName), bfLog.ToJson());
        }

        /// <summary>
        /// 指定内容を DPAPI で暗号化 → 指定ファイルへ書き込み（既存ファイルは置き換え）
        /// </summary>
        private static void EncryptAndWriteLogFile(string originalLogFilePath, string content)
        {
            var tempFilePath = $"{originalLogFilePath}.tmp";
            try
            {
                var bytes = ProtectedData.Protect(Utf8_no_bom.GetBytes(content), null, DataProtectionScope.CurrentUser);
                // A new file is written directly; an existing file is replaced through a temp file
                // so that a failed write leaves the old content intact.
                if (!File.Exists(originalLogFilePath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(originalLogFilePath));
                    File.WriteAllBytes(originalLogFilePath, bytes);
                    return;
                }

                File.WriteAllBytes(tempFilePath, bytes);
                File.Replace(tempFilePath, originalLogFilePath, null);
            }
            catch
            {
                // Errors are swallowed: the content is lost and only the temp file is removed.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// 既存ファイルを復号し、新しい行を追加して再暗号化
        /// ファイルが存在しない場合は新規作成
        /// </summary>
        private static void AppendEncryptedLog(string filePath, string newLine)
        {
            var isFirstWrite = !File.Exists(filePath);
            var tempFilePath = $"{filePath}.tmp";

            try
            {
                // The strict read is used so that a read error aborts the append instead of
                // overwriting the file with just the new line.
                var content = isFirstWrite ? newLine : ReadDecryptedLogStrict(filePath) + newLine;
                var encryptedBytes =
                    ProtectedData.Protect(Utf8_no_bom.GetBytes(content), null, DataProtectionScope.CurrentUser);

                if (isFirstWrite)
                {
                    File.WriteAllBytes(filePath, encryptedBytes);
                    return;
                }

                File.WriteAllBytes(tempFilePath, encryptedBytes);
                File.Replace(tempFilePath, filePath, null);
            }
            catch
            {
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// 既存ファイルを読み込み、暗号化されていれば復号して返す
        /// 復号に失敗した場合（旧プレーンテキストファイル）はそのまま文字列として返す
        /// </summary>
        private static string ReadDecryptedLog(string filePath)
        {
            try
            {
                return ReadDecryptedLogStrict(filePath);
            }
            catch
            {
                // Any read error yields empty text, which callers treat as zero lines.
                return "";
            }
        }

        /// <summary>
        /// ReadDecryptedLog と同じだが、読み込みエラーは呼び出し元へ送出する
        /// </summary>
        private static string ReadDecryptedLogStrict(string filePath)
        {
            var bytes = File.ReadAllBytes(filePath);
            // Zero-length files are the freshly created ones, so Unprotect is not tried on them.
            if (bytes.Length == 0)
            {
                return "";
            }

            try
            {
                return Utf8_no_bom.GetString(ProtectedData.Unprotect(bytes, null, DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException)
            {
                // Bytes that DPAPI cannot unprotect are read as plain UTF-8; this covers files
                // that DecryptLogFile has already turned into plain text.
                return Utf8_no_bom.GetString(bytes);
            }
        }

        /// <summary>
        /// 暗号化された一時ファイルを復号して元のファイルを置き換え（アップロード用）
        /// </summary>
        private static void DecryptLogFile(string encryptedFilePath)
        {
            var tempFilePath = $"{encryptedFilePath}.tmp";
            try
            {
                var content = ReadDecryptedLogStrict(encryptedFilePath);
                // WriteAllText writes UTF-8 without a byte order mark, which matches what
                // UploadManager reads.
                File.WriteAllText(tempFilePath, content);
                File.Replace(tempFilePath, encryptedFilePath, null);
            }
            catch
            {
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }
    }
}
