using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace PrinoRa.Wpf.Model
{
  /// <summary>
  /// The root element and the element and enum names below are the exact text expected in the
  /// settings file, so renaming them breaks reading existing files.
  /// </summary>
  [XmlRoot("ServerEnv")]
  public class ServerEnvXml
  {
    public enum EnvironmentEnum
    {
      [XmlEnum("Release")]
      Release,
      [XmlEnum("Inspection")]
      Inspection,
      [XmlEnum("Development")]
      Development
    }

    public enum ModeEnum
    {
      [XmlEnum("Release")]
      Release,

      [XmlEnum("Inspection")]
      Inspection,

      [XmlEnum("LimitedRelease")]
      LimitedRelease
    }

    [XmlElement("Environment")]
    public EnvironmentEnum Environment { get; set; }

    [XmlElement("Mode")]
    public ModeEnum Mode { get; set; }

    /// <summary>
    /// Optional address of a server that takes the place of the built-in one (a local test server,
    /// for example); absent, the built-in server is used.
    /// </summary>
    [XmlElement("BaseAddress")]
    public string? BaseAddress { get; set; }

    /// <summary>
    /// ServerEnvのXMLをシリアライズする処理
    /// </summary>
    /// <param name="obj">シリアライズするServerEnvXmlオブジェクト</param>
    /// <param name="filePath">保存するファイルのパス</param>
    public static void Serialize(ServerEnvXml obj, string filePath)
    {
      // UTF-8 without a byte order mark, matching the encoding used by Deserialize.
      var enc = new UTF8Encoding(false);
      XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
      // An empty prefix-to-namespace mapping stops the serializer from writing the xsi and xsd
      // namespace attributes on the root.
      xns.Add(string.Empty, string.Empty);

      // The false argument overwrites any existing file instead of appending to it.
      using var sw = new StreamWriter(filePath, false, enc);
      var xs = new XmlSerializer(typeof(ServerEnvXml));
      xs.Serialize(sw, obj, xns);
      sw.Close();
    }

    /// <summary>
    /// ServerEnvのXMLをデシリアライズする処理
    /// </summary>
    /// <param name="filePath">読込むファイルのパス</param>
    /// <returns>生成したServerEnvXmlオブジェクト</returns>
    public static ServerEnvXml? Deserialize(string filePath)
    {
      using var sr = new StreamReader(filePath, new UTF8Encoding(false));
      var xs = new XmlSerializer(typeof(ServerEnvXml));
      // Returns null if the root object is not a ServerEnvXml; malformed XML throws instead.
      var ret = xs.Deserialize(sr) as ServerEnvXml;
      sr.Close();
      return ret;
    }
  }
}
