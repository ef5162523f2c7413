/*
 * Holds the outcome for one requested firmware id: whether the server lists that id for the model,
 * and, when it does and reports an update, where to download it; Url stays null otherwise.
 */
namespace UpdateServerClientLibrary
{
    /// <summary>最新のソフトウェア情報</summary>
    public class LatestInfo
    {
        /// <summary>ファームウェア種別名</summary>
        public string Id { get; private set; }

        /// <summary>アップデートプログラムのダウンロードに対応しているかフラグ</summary>
        public bool IsSupported { get; private set; }

        /// <summary>アップデートプログラムのダウンロード URL</summary>
        public string? Url { get; private set; }

        /// <summary>コンストラクタ</summary>
        public LatestInfo(string id, bool isSupported, string? url)
        {
            Id = id;
            IsSupported = isSupported;
            Url = url;
        }
    }
}
