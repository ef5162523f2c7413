/*
 * Moves the current log into a sibling ready folder under a timestamped name and deletes ready
 * files older than RemainingHours. CollectUploadableFiles records the folder in static state that
 * RemoveUploadedFiles later consumes. The two must therefore be called in that order, and a
 * removal without a prior collection does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BfPlatformLib
{
    public class RotateManager
    {
        private static string ReadyDir;

        /*
         * ログファイルを ready ディレクトリへ移動し、期限切れログを削除する
         */
        public static void Rotate(string logFilePath)
        {
            if (File.Exists(logFilePath))
            {
                // Example: bflog.log becomes ready/bflog.log. followed by a 17-digit UTC
                // timestamp.
                File.Move(logFilePath, GetReadyFilePath(logFilePath));
            }
            var readyDirPath = GetReadyDirPath(logFilePath);
            RemoveExpiredLogsByTime(readyDirPath);
        }

        /*
         * ready ディレクトリ内にいるファイル名を取得する
         */
        private static string GetReadyFilePath(string targetFile)
        {
            var extension = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
            var fileName = Path.GetFileName(targetFile);
            return Path.Combine(GetReadyDirPath(targetFile), fileName + "." + extension);
        }

        /*
         * 対象ファイル所属の ready ディレクトリのパスを取得する
         */
        private static string GetReadyDirPath(string targetFilePath)
        {
            var readyDirPath = Path.Combine(Path.GetDirectoryName(targetFilePath), "ready");
            // CreateDirectory does nothing when the folder already exists, so this runs on every
            // call.
            Directory.CreateDirectory(readyDirPath);
            return readyDirPath;
        }

        /*
         * 指定された ready ディレクトリ内の保存期限切れファイルを削除する
         */
        private static void RemoveExpiredLogsByTime(string readyDirPath)
        {
            var remainingHours = InternalBfPlatformLibrary.RemainingHours;

            var query = Directory.GetFiles(readyDirPath)
                .Select(fileName => Path.Combine(readyDirPath, fileName))
                .Where(file => File.GetLastWriteTime(file).AddHours(remainingHours) <= DateTime.Now);

            RemoveExpiredLogs(query);
        }

        /*
         * ready ディレクトリの期限切れ lastWriteTime を削除する
         */
        private static int RemoveExpiredLogs(IEnumerable<string> query)
        {
            int fileCount = 0;
            Parallel.ForEach(query, (target) =>
            {
                File.Delete(target);
                fileCount++;
            });
            return fileCount;
        }

        /*
         * アップロード対象ファイルを収集する
         * 引数
         * readyDirPath = ready ディレクトリのパス
         */
        public static string[] CollectUploadableFiles(string readyDirPath)
        {
            ReadyDir = readyDirPath;
            return Directory.GetFiles(readyDirPath)
                .Select(fileName => Path.Combine(readyDirPath, fileName))
                .ToArray();
        }

        public static void RemoveUploadedFiles()
        {
            if(!string.IsNullOrEmpty(ReadyDir))
            {
                // Deletes everything in ready, not only the collected files, then recreates the
                // empty folder; ReadyDir is cleared so that a second call does nothing.
                Directory.Delete(ReadyDir, true);
                Directory.CreateDirectory(ReadyDir);
                ReadyDir = null;
            }
        }
    }
}
