/*
 * Common base for all request and reply bodies, giving generic XmlSerializer round-tripping to and
 * from strings.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace UpdateServerClientLibrary.Xml
{
    /// <summary>XML 情報の基底クラス</summary>
    public abstract class XmlBodyBase
    {
        /// <summary>UTF-8 文字コードを利用した文字列書込み用 StringWriter クラス</summary>
        public class StringWriterUtf8 : StringWriter
        {
            /// <inheritdoc />
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }

        /// <summary>シリアライズ</summary>
        /// <typeparam name="T">シリアライズ対象のクラス型</typeparam>
        /// <param name="obj">オブジェクト</param>
        public static string Serialize<T>(T obj) where T : XmlBodyBase
        {
            XmlWriterSettings settings = new()
            {
                Indent = false,
            };

            using StringWriterUtf8 sw = new();
            using XmlWriter xw = XmlWriter.Create(sw, settings);

            // An empty prefix mapped to an empty namespace stops the serializer from adding xsi
            // and xsd declarations to the root.
            XmlSerializerNamespaces ns = new();
            ns.Add(string.Empty, string.Empty);

            new XmlSerializer(typeof(T)).Serialize(xw, obj, ns);
            // Because StringWriterUtf8 reports UTF-8, the declaration in this string reads utf-8,
            // matching the UTF-8 POST body; a plain StringWriter would declare utf-16.
            return sw.ToString();
        }

        /// <summary>デシリアライズ</summary>
        /// <typeparam name="T">デシリアライズするクラス型</typeparam>
        /// <param name="str">文字列</param>
        public static T? Deserialize<T>(string str) where T : XmlBodyBase
        {
            using StringReader sr = new(str);
            // Null comes back only when the result is not a T; a root element of another type
            // throws InvalidOperationException.
            return new XmlSerializer(typeof(T)).Deserialize(sr) as T;
        }
    }
}
