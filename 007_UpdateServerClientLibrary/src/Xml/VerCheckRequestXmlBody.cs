/*
 * Maps the version-check request to XML with root RequestInfo: the same tool block as the
 * file-update request, plus a ModelInfo wrapping a single Model with name and spec. The client
 * fills Spec from the language-locale and sends FirmCategory, OS and Area as empty elements;
 * InspectMode is an int, 1 or 0, and is always written.
 */
using System.Xml.Serialization;

namespace UpdateServerClientLibrary.Xml
{
    /// <summary>XML リクエスト情報</summary>
    [XmlRoot("RequestInfo")]
    public class VerCheckRequestXmlBody : XmlBodyBase
    {
        /// <summary>アプリケーションの基本情報</summary>
        [XmlElement("FirmUpdateToolInfo")]
        public FirmUpdateToolInfoXml? FirmUpdateToolInfo { get; set; }

        /// <summary>対応機器情報</summary>
        [XmlElement("ModelInfo")]
        public ModelInfoXml? ModelInfo { get; set; }

        /// <summary>シリアライズ</summary>
        /// <param name="obj">オブジェクト</param>
        public static string Serialize(VerCheckRequestXmlBody obj)
        {
            // Binds the base generic serializer to this type; the result has no xmlns attributes
            // and no indentation.
            return Serialize<VerCheckRequestXmlBody>(obj);
        }

        /// <summary>デシリアライズ</summary>
        /// <param name="str">文字列</param>
        public static VerCheckRequestXmlBody? Deserialize(string str)
        {
            // Returns null if the parsed object is not this type; invalid XML throws from
            // XmlSerializer.
            return Deserialize<VerCheckRequestXmlBody>(str);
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

        /// <summary>対応機器情報</summary>
        public class ModelInfoXml
        {
            /// <summary>機器情報</summary>
            [XmlElement("Model")]
            public ModelXml? Model { get; set; }
        }

        /// <summary>機器情報</summary>
        public class ModelXml
        {
            /// <summary>対応機器名称</summary>
            [XmlElement("Name")]
            public string? Name { get; set; }

            /// <summary>国・言語・地域</summary>
            [XmlElement("Spec")]
            public string? Spec { get; set; }
        }
    }
}
