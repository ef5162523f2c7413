/*
 * Maps the version-check reply, with root ResponseInfo, down to the firmware the server registers
 * for the model: RegistInfo, then ModelInfo, then repeated Model elements, each with a FirmInfo
 * holding repeated Firm elements. Because the lists carry XmlElement, each Model and Firm sits
 * directly under its parent with no extra wrapper; for example, a FirmInfo with two Firm children
 * yields a Firms count of 2. The client searches only the first Model and matches on Firm.Id.
 */
using System.Xml.Serialization;

namespace UpdateServerClientLibrary.Xml
{
    /// <summary>XML レスポンス情報</summary>
    [XmlRoot("ResponseInfo")]
    public class VerCheckResponseXmlBody : XmlBodyBase
    {
        /// <summary>アプリケーションの基本情報</summary>
        [XmlElement("FirmUpdateToolInfo")]
        public FirmUpdateToolInfoXml? FirmUpdateToolInfo { get; set; }

        /// <summary>対応機器情報</summary>
        [XmlElement("RegistInfo")]
        public RegistInfoXml? RegistInfo { get; set; }

        /// <summary>シリアライズ</summary>
        /// <param name="obj">オブジェクト</param>
        public static string Serialize(VerCheckResponseXmlBody obj)
        {
            // Binds the base generic serializer to this reply type.
            return Serialize<VerCheckResponseXmlBody>(obj);
        }

        /// <summary>デシリアライズ</summary>
        /// <param name="str">文字列</param>
        public static VerCheckResponseXmlBody? Deserialize(string str)
        {
            // Null when the parsed object is not this type; invalid XML or another root element
            // throws InvalidOperationException from XmlSerializer.
            return Deserialize<VerCheckResponseXmlBody>(str);
        }

        /// <summary>アプリケーションの基本情報</summary>
        public class FirmUpdateToolInfoXml
        {
            /// <summary>アップデートツールの最新バージョン</summary>
            [XmlElement("Version")]
            public string? Version { get; set; }

            /// <summary>ファームウェアアップデート暗号化に使用するパスワード</summary>
            [XmlElement("Password")]
            public string? Password { get; set; }
        }

        /// <summary>対応機器情報</summary>
        public class RegistInfoXml
        {
            /// <summary>機器情報</summary>
            [XmlElement("ModelInfo")]
            public ModelInfoXml? ModelInfo { get; set; }
        }

        /// <summary>機器情報</summary>
        public class ModelInfoXml
        {
            /// <summary>機器情報</summary>
            [XmlElement("Model")]
            public List<ModelXml> Models { get; set; }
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

            /// <summary>ファームウェア情報</summary>
            [XmlElement("FirmInfo")]
            public FirmInfoXml? FirmInfo { get; set; }
        }

        /// <summary>ファームウェア情報</summary>
        public class FirmInfoXml
        {
            /// <summary>ファームウェア</summary>
            [XmlElement("Firm")]
            public List<FirmXml> Firms { get; set; }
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

            /// <summary>ファームウェアの追加情報</summary>
            [XmlElement("ExtraInfo")]
            public string? ExtraInfo { get; set; }
        }
    }
}
