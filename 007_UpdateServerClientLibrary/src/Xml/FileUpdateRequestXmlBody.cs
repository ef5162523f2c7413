/*
 * Maps the file-update request to XML with root RequestInfo, holding a tool block and a device
 * block whose Model element nests one Firm with category, id and version. Element names follow the
 * attributes, not the property names; for example, Os is written as OS. String properties left
 * null produce no element at all, so the client sets the other strings to empty, which are written
 * as empty elements. The int fields InspectMode, LogNo and NeedResponse are always written, as 0
 * when unset. This type shares its root name with the version-check request; the two differ by
 * their second child.
 */
using System.Xml.Serialization;

namespace UpdateServerClientLibrary.Xml
{
    /// <summary>XML リクエスト情報</summary>
    [XmlRoot("RequestInfo")]
    public class FileUpdateRequestXmlBody : XmlBodyBase
    {
        /// <summary>アプリケーションの基本情報</summary>
        [XmlElement("FirmUpdateToolInfo")]
        public FirmUpdateToolInfoXml? FirmUpdateToolInfo { get; set; }

        /// <summary>機器情報</summary>
        [XmlElement("FirmUpdateInfo")]
        public FirmUpdateInfoXml? FirmUpdateInfo { get; set; }

        /// <summary>シリアライズ</summary>
        /// <param name="obj">オブジェクト</param>
        public static string Serialize(FileUpdateRequestXmlBody obj)
        {
            // Binds the base serializer's type argument to this class, producing one unindented,
            // UTF-8-declared XML string without namespace declarations.
            return Serialize<FileUpdateRequestXmlBody>(obj);
        }

        /// <summary>デシリアライズ</summary>
        /// <param name="str">文字列</param>
        public static FileUpdateRequestXmlBody? Deserialize(string str)
        {
            // Returns null when the text parses to something other than this type; malformed XML
            // or a different root element makes XmlSerializer throw InvalidOperationException
            // instead.
            return Deserialize<FileUpdateRequestXmlBody>(str);
        }

        /// <summary>アプリケーションの基本情報</summary>
        public class FirmUpdateToolInfoXml
        {
            /// <summary>ファームウェアカテゴリ</summary>
            [XmlElement("FirmCategory")]
            public string? FirmCategory { get; set; }

            /// <summary>OS</summary>
            [XmlElement("OS")]
            public string? Os { get; set; }

            /// <summary>エリア</summary>
            [XmlElement("Area")]
            public string? Area { get; set; }

            /// <summary>点検モードフラグ</summary>
            [XmlElement("InspectMode")]
            public int InspectMode { get; set; }
        }

        /// <summary>機器情報</summary>
        public class FirmUpdateInfoXml
        {
            /// <summary>機器情報</summary>
            [XmlElement("Model")]
            public ModelXml? Model { get; set; }

            /// <summary>プリンタードライバーのバージョン</summary>
            [XmlElement("DriverCnt")]
            public string? DriverCnt { get; set; }

            /// <summary>機器毎に一意の通番</summary>
            [XmlElement("LogNo")]
            public int LogNo { get; set; }

            /// <summary>応答カテゴリ有無判定用フラグ</summary>
            [XmlElement("NeedResponse")]
            public int NeedResponse { get; set; }
        }

        /// <summary>機器情報</summary>
        public class ModelXml
        {
            /// <summary>機器のシリアル番号</summary>
            [XmlElement("SelialNo")]
            public string? SelialNo { get; set; }

            /// <summary>対応機器名称</summary>
            [XmlElement("Name")]
            public string? Name { get; set; }

            /// <summary>国・言語・地域</summary>
            [XmlElement("Spec")]
            public string? Spec { get; set; }

            /// <summary>プリンタードライバー名称</summary>
            [XmlElement("Driver")]
            public string? Driver { get; set; }

            /// <summary>ファームウェア</summary>
            [XmlElement("Firm")]
            public FirmXml? Firm { get; set; }
        }

        /// <summary>ファームウェア</summary>
        public class FirmXml
        {
            /// <summary>ファームウェアカテゴリ</summary>
            [XmlElement("Category")]
            public string? Category { get; set; }

            /// <summary>ファームウェア種別名</summary>
            [XmlElement("Id")]
            public string? Id { get; set; }

            /// <summary>ファームウェア バージョン</summary>
            [XmlElement("Version")]
            public string? Version { get; set; }
        }
    }
}
