/*
 * Maps the file-update reply, with root ResponseInfo, whose FirmUpdateInfo carries a VersionCheck
 * result and the latest Firm with its download Path. The client reads VersionCheck and Firm.Path,
 * taking the path only when VersionCheck is 0; an absent VersionCheck element also deserializes to
 * 0.
 */
using System.Xml.Serialization;

namespace UpdateServerClientLibrary.Xml
{
    /// <summary>XML レスポンス情報</summary>
    [XmlRoot("ResponseInfo")]
    public class FileUpdateResponseXmlBody : XmlBodyBase
    {
        /// <summary>機器情報</summary>
        [XmlElement("FirmUpdateInfo")]
        public FirmUpdateInfoXml FirmUpdateInfo { get; set; }

        /// <summary>シリアライズ</summary>
        /// <param name="obj">オブジェクト</param>
        public static string Serialize(FileUpdateResponseXmlBody obj)
        {
            // Binds the base generic serializer to this reply type.
            return Serialize<FileUpdateResponseXmlBody>(obj);
        }

        /// <summary>デシリアライズ</summary>
        /// <param name="str">文字列</param>
        public static FileUpdateResponseXmlBody? Deserialize(string str)
        {
            // Null when the parsed object is not this type; malformed text throws from
            // XmlSerializer.
            return Deserialize<FileUpdateResponseXmlBody>(str);
        }

        /// <summary>機器情報</summary>
        public class FirmUpdateInfoXml
        {
            /// <summary>ファームウェアバージョンチェック結果</summary>
            [XmlElement("VersionCheck")]
            public int VersionCheck { get; set; }

            /// <summary>最新ファームウェア情報</summary>
            [XmlElement("Firm")]
            public FirmXml Firm { get; set; }
        }

        /// <summary>ファームウェア</summary>
        public class FirmXml
        {
            /// <summary>追加情報</summary>
            [XmlElement("ExtraInfo")]
            public string? ExtraInfo { get; set; }

            /// <summary>ファームウェアカテゴリ</summary>
            [XmlElement("Category")]
            public string? Category { get; set; }

            /// <summary>ファームウェア種別名</summary>
            [XmlElement("Id")]
            public string? Id { get; set; }

            /// <summary>最新ファームウェアの URL</summary>
            [XmlElement("Path")]
            public string? Path { get; set; }

            /// <summary>最新ファームウェアのダウンロード時間</summary>
            [XmlElement("DLTime")]
            public int DLTime { get; set; }
        }
    }
}
