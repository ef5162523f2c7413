/*
 * Carries the inputs for one latest-info lookup: a model name and language-locale sent in every
 * server request, an inspect-mode flag, and id/version pairs, one per firmware to look up. Values
 * are set once by the constructors and are read-only afterwards; nothing is validated here.
 */
namespace UpdateServerClientLibrary
{
    /// <summary>最新情報取得用パラメータ</summary>
    public class GetLatestInfoParam
    {
        /// <summary>モデル名称</summary>
        public string ModelName { get; private set; }

        /// <summary>言語・地域</summary>
        public string LangLocale { get; private set; }

        /// <summary>点検モードフラグ</summary>
        public bool InspectMode { get; private set; }

        /// <summary>SOFT 情報リスト</summary>
        public List<SoftInfo> SoftInfoList { get; private set; }

        /// <summary>コンストラクタ</summary>
        public GetLatestInfoParam(string modelName, string langLocale, bool inspectMode, List<SoftInfo> softInfoList)
        {
            ModelName = modelName;
            LangLocale = langLocale;
            InspectMode = inspectMode;
            // The list is stored by reference, so later changes the caller makes to it are seen by
            // the client.
            SoftInfoList = softInfoList;
        }

        /// <summary>SOFT 情報</summary>
        public class SoftInfo
        {
            /// <summary>ファームウェア種別名</summary>
            public string Id { get; private set; }

            /// <summary>ファームウェアのバージョン</summary>
            public string Version { get; private set; }

            /// <summary>コンストラクタ</summary>
            public SoftInfo(string id, string version)
            {
                Id = id;
                Version = version;
            }
        }
    }
}
