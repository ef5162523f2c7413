/*
 * Keeps per-model lists of files to transfer in a JSON file under the application data directory,
 * and reads and rewrites that file whole on every call. The constructor fixes the path and makes
 * sure a readable file exists, writing one with an empty dictionary otherwise. Each read and each
 * write runs inside WaitSignal, inherited from MutexHandlingBase along with the MutexName
 * override. Lookups fall back to an empty list. Updates read the whole file, replace or add one
 * model's list, then write everything back.
 */
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;
using System.Text.Json;
using System.IO;
using System.Collections.Generic;

namespace PrinoRa.Wpf.Services
{
    public class TransferInfoService : MutexHandlingBase, ITransferInfoService
    {
        private readonly string _fileName = "TransferInfo.json";
        private readonly string _filePath = string.Empty;
        protected override string MutexName => "PrinoRa.Wpf.Accessing.TransferInfoFile";

        public TransferInfoService(IDirectoryPathService directoryPathService)
        {
            _filePath = Path.Combine(directoryPathService.GetApplicationDataDirPath(), _fileName);

            var file = GetTransferInfo();

            // GetTransferInfo also returns null when the file exists but fails to deserialize, so
            // an unreadable file is overwritten here with an empty dictionary.
            if (file == null)
            {
                file = new TransferModelInfo();
                file.ModelFileInfo = new Dictionary<string, List<TransferFileInfo>>();

                WriteTransferInfo(file);
            }
        }
        
        private TransferModelInfo? GetTransferInfo()
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }

            // Reading accepts JSON property names in any letter case and skips comments. Writing
            // uses default options, so names are written as declared.
            var serializerOptions = new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true,
                ReadCommentHandling = JsonCommentHandling.Skip
            };

            TransferModelInfo? info = null;

            WaitSignal(() =>
            {
                try
                {
                    using (FileStream fs = new FileStream(_filePath, FileMode.Open))
                    {
                        info = JsonSerializer.DeserializeAsync<TransferModelInfo>(fs, serializerOptions).Result;
                    }
                }
                catch
                {
                    // Any open or parse failure becomes null, which callers treat as having no
                    // data.
                    info = null;
                }
            });

            return info;
        }

        /// <summary>
        /// Returns true only when serialization and the write both succeeded. The file is replaced
        /// entirely rather than merged.
        /// </summary>
        private bool WriteTransferInfo(TransferModelInfo info)
        {
            bool ret = false;

            WaitSignal(() =>
            {
                try
                {
                    var json = JsonSerializer.Serialize<TransferModelInfo>(info);
                    File.WriteAllText(_filePath, json);

                    ret = true;
                }
                catch
                {
                    ret = false;
                }
            });

            return ret;
        }

        public List<TransferFileInfo> GetModelFileInfo(string modelName)
        {
            var allInfo = GetTransferInfo();

            var defaults = new List<TransferFileInfo>();

            // A missing file, an unreadable file, a missing dictionary or an absent model all end
            // in the empty defaults list, so callers never get null.
            var reply = allInfo?.ModelFileInfo?.Get(modelName, defaults);


            return reply ?? defaults;
        }

        public bool AddOrChangeModelFileInfo(string modelName, List<TransferFileInfo> info)
        {
            var allInfo = GetTransferInfo();

            // Without a readable file nothing is written and false is returned. The constructor
            // normally creates the file beforehand.
            if (allInfo == null)
            {
                return false;
            }

            // The caller's list is stored as given and replaces any previous list for the model;
            // entries are not merged.
            var defaults = info;

            // A file whose JSON lacks the dictionary gets a fresh one before the update.
            allInfo.ModelFileInfo ??= new Dictionary<string, List<TransferFileInfo>>();

            if (allInfo.ModelFileInfo.ContainsKey(modelName))
            {
                allInfo.ModelFileInfo[modelName] = defaults;
            }
            else
            {
                allInfo.ModelFileInfo.Add(modelName, defaults);
            }

            return WriteTransferInfo(allInfo);
        }
    }

    /// <summary>
    /// Modelが持つ転送情報をまとめたクラス
    /// </summary>
    public class TransferModelInfo
    {
        /// <summary>
        /// <para>キー    : モデル名</para>
        /// <para>バリュー: 転送ファイル情報のリスト</para>
        /// </summary>
        public Dictionary<string, List<TransferFileInfo>>? ModelFileInfo { get; set; } = null;
    }

    public class TransferFileInfo
    {
        /// <summary>
        /// 転送するファイルのパスを取得します。
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 転送後のファイル名を取得します。
        /// </summary>
        public string TransferName { get; set; }
        public string SelectedKey { get; set; }
        /// <summary>
        /// LBXsから呼び出されたCSVファイルの転送時のファイル名を取得します。
        /// </summary>
        public string? CsvTransferNameFromLbxs { get; set; }

        /// <summary>
        /// With no parameterless constructor, System.Text.Json binds this one and matches
        /// parameters to JSON properties by name. csvTransferNameFromLbxs may be absent from the
        /// file, and it then stays null.
        /// </summary>
        public TransferFileInfo(string filePath, string transferName, string selectedKey, string? csvTransferNameFromLbxs = null)
        {
            FilePath = filePath;
            TransferName = transferName;
            SelectedKey = selectedKey;
            CsvTransferNameFromLbxs = csvTransferNameFromLbxs;
        }

    }
}
