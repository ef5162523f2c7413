/*
 * Data holders for a scan report of system, software and printer details, all kept as strings.
 * SystemInformation, SoftwareInformation and PrinterDriverInformation each flatten their
 * properties into ordered label/value rows through GetItemValueList, giving uniform
 * ItemValueInformation entries. SoftwareScanInformation gathers one system block, one software
 * block and lists of printer driver and printer status entries. SoftwareScanInfoTreeNode builds a
 * tree of named, typed nodes with a selection flag.
 */
using System.Collections.Generic;
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.Model
{

  /// <summary>
  /// システム情報＆ソフトウェア情報
  /// </summary>
  public class SystemInformation
  {
    /// <summary>
    /// OS名
    /// </summary>
    public string OSName { get; set; }

    /// <summary>
    /// アーキテクチャ
    /// </summary>
    public string Architecture { get; set; }

    /// <summary>
    /// OSバージョン  
    /// </summary>
    public string OSVersion { get; set; }

    /// <summary>
    /// ユーザー ロケール設定
    /// </summary>
    public string UserLocale { get; set; }

    /// <summary>
    /// パソコン ロケール設定
    /// </summary>
    public string SystemLocale { get; set; }

    /// <summary>
    /// Edgeバージョン
    /// </summary>
    public string EdgeVersion { get; set; }

    /// <summary>
    /// Builds a new list on each call with six rows in fixed order; labels are fixed English text
    /// and values are the properties' current values, so a null property gives a row with a null
    /// Value.
    /// </summary>
    public List<ItemValueInformation> GetItemValueList()
    {
      return
      [
        new(){Item = "OS Name", Value = OSName},
        new(){Item = "Architecture", Value = Architecture},
        new(){Item = "OS Version", Value = OSVersion},
        new(){Item = "User Locale", Value = UserLocale},
        new(){Item = "System Locale", Value = SystemLocale},
        new(){Item = "Edge Version", Value = EdgeVersion},
      ];
    }
  }

  /// <summary>
  /// ソフトウェア情報
  /// </summary>
  public class SoftwareInformation
  {
    /// <summary>
    /// ソフトウェア名
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// バージョン
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// 著作権情報
    /// </summary>
    public string Copyright { get; set; }

    public List<ItemValueInformation> GetItemValueList()
    {
      return
      [
        new(){Item = "Name", Value = Name},
        new(){Item = "Version", Value = Version},
        new(){Item = "Copyright", Value = Copyright},
      ];
    }
  }

  /// <summary>
  /// One label/value row returned by every GetItemValueList; Item is the label and Value the text
  /// shown for it.
  /// </summary>
  public class ItemValueInformation
  {
    public string Item { get; set; }
    public string Value { get; set; }
  }

  /// <summary>
  /// Printer settings as strings; unlike the other blocks it has no GetItemValueList.
  /// </summary>
  public class PrinterPropertyInformation
  {
    public string DeviceName { get; set; }
    public string SpecVersion { get; set; }
    public string DriverVersion { get; set; }
    public string Size { get; set; }
    public string DriverExtra { get; set; }
    public string Fields { get; set; }
    public string Orientation { get; set; }
    public string PaperSize { get; set; }
    public string PaperLength { get; set; }
    public string PaperWidth { get; set; }
    public string Scale { get; set; }
    public string Copies { get; set; }
    public string Collate { get; set; }
  }
  
  public class PrinterDriverInformation
  {
    public string PrinterName { get; set; }
    public string DriverName { get; set; }
    public string DefaultPrinter { get; set; }
    public string OnlineStatus { get; set; }
    public string Bidi { get; set; }
    public string PortName { get; set; }
    public string UserDriverVersion { get; set; }
    public string SystemDriverVersion { get; set; }

    /// <summary>
    /// Eight rows; the two driver versions are told apart by label, e.g. UserDriverVersion appears
    /// as DriverVersion(USER).
    /// </summary>
    public List<ItemValueInformation> GetItemValueList()
    {
      return
      [
        new(){Item = "Printer Name", Value = PrinterName},
        new(){Item = "Driver Name", Value = DriverName},
        new(){Item = "Default Printer", Value = DefaultPrinter},
        new(){Item = "Online Status", Value = OnlineStatus},
        new(){Item = "Bidi", Value = Bidi},
        new(){Item = "PortName", Value = PortName},
        new(){Item = "DriverVersion(USER)", Value = UserDriverVersion},
        new(){Item = "DriverVersion(SYSTEM)", Value = SystemDriverVersion},
      ];
    }

  }
  public class PrinterStatusInformation
  {
    public string Name { get; set; }
    public string Status { get; set; }
  }

  /// <summary>
  /// ツールの情報生成データ
  /// </summary>
  public class SoftwareScanInformation
  {
    /// <summary>
    /// システム情報
    /// </summary>
    public SystemInformation SystemInfo { get; set; }
    /// <summary>
    /// ソフトウェア情報
    /// </summary>
    public SoftwareInformation SoftwareInfo { get; set; }
    /// <summary>
    /// プリンタドライバ情報
    /// </summary>
    public List<PrinterDriverInformation> PrinterDriverInfoList { get; set; } = [];
    /// <summary>
    /// プリンタ情報
    /// </summary>
    public List<PrinterStatusInformation> PrinterStatusInfoList { get; set; } = [];

  }

  /// <summary>
  /// The primary constructor sets Name and Type; IsSelected starts false and Children starts empty.
  /// </summary>
  public class SoftwareScanInfoTreeNode(string name, TreeNodeType type)
  {
    public string Name { get; set; } = name;

    public bool IsSelected { get; set; }

    public TreeNodeType Type { get; set; } = type;

    /// <summary>
    /// The list reference can't be replaced from outside, but entries can still be added or
    /// removed.
    /// </summary>
    public List<SoftwareScanInfoTreeNode> Children { get; private set; } = [];

    /// <summary>
    /// Appends the given children in enumeration order after the primary constructor runs; a null
    /// sequence makes AddRange throw.
    /// </summary>
    public SoftwareScanInfoTreeNode(string name, TreeNodeType type, IEnumerable<SoftwareScanInfoTreeNode> children) : this(name, type)
    {
      Children.AddRange(children);
    }

  }

}
