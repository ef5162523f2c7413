/*
 * Plain data classes for the application's saved settings, rooted at ApplicationInfo, which holds
 * the smaller classes below as properties, lists and dictionaries. The JsonIgnore attribute shows
 * they are written with System.Text.Json. Property initializers run when an instance is created,
 * so a value missing from the read JSON keeps its default. Reference-type properties without an
 * initializer stay null until set.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PrinoRa.Wpf.Model
{
    public class ApplicationInfo
    {
        public Preference Preference { get; set; }
        /// <summary>
        /// Both lists are null on a new instance until assigned, so readers must allow for null.
        /// </summary>
        public List<LbxFileAccessInfo> LatestAccess { get; set; }
        public List<LbxFileAccessInfo> Printed { get; set; }
        /// <summary>
        /// 最終送信日付のディクショナリです。
        /// Key: ModelName
        /// Value: SendLogSuccessDate
        /// </summary>
        public Dictionary<string, string> PrinterSendLogSuccessDate { get; set; }

        /// <summary>
        /// 最新ファームウェア情報のディクショナリ
        /// Key: Modelを数値化したもの
        /// </summary>
        public Dictionary<string, LatestFirmwareInfo> LatestFirmwareInfo { get; set; }

        /// <summary>
        /// 最後に接続したプリンター情報
        /// </summary>
        public LatestPrinterInfo LatestPrinterInfo { get; set; }

        /// <summary>
        /// アンケートのIDなど
        /// </summary>
        public string ClientId { get; set; }
        public WindowBoundsInfo HomeWindowBoundsInfo { get; set; }
        public WindowBoundsInfo EditWindowBoundsInfo { get; set; }
        public string UIMode { get; set; }
        public bool AllowSendUsageInfomation { get; set; }
        /// <summary>
        /// 新規作成時にデフォルトで使用するフォント名です。
        /// 項目が存在しない、あるいは null の場合は LOGFONT.DefaultFontName を使用します。
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? DefaultFontName { get; set; }

        public LatestCutlineSettings LatestCutlineSettings { get; set; }

        public LatestZoomSettings LatestZoomSettings { get; set; }

        public LatestPrintSettings LatestPrintSettings { get; set; }

        public Dictionary<string, PrinterPrintSettings> PrinterPrintSettings { get; set; }

        public LatestZoomSettings PrintPreviewZoomSettings { get; set; }

        public LatestZoomSettings TransferPreviewZoomSettings { get; set; }

        public LatestZoomSettings MergeFieldZoomSettings { get; set; }
        /// <summary>
        /// Stays 10 when the property is missing from the read JSON.
        /// </summary>
        public uint TaxRate { get; set; } = 10;
        
        /// <summary>
        /// Nullable, unlike ShapeInsertMethod, which defaults to Rectangle; null means no text
        /// insert method is stored.
        /// </summary>
        public PopupObjectInfo.ObjectId? TextInsertMethod { get; set; }

        public PopupObjectInfo.ObjectId ShapeInsertMethod { get; set; } = PopupObjectInfo.ObjectId.Rectangle;

        public List<FavoriteItem>? FavoriteItems { get; set; }

        public LastEditLabelInfo? LastEditLabel { get; set; }

        /// <summary>
        /// Nullable so an absent value can be told apart from false.
        /// </summary>
        public bool? IsObjectListPanelExpanded { get; set; }
    }

    public class LatestPrinterInfo
    {
        public string Port { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
    }

    // 検索ダイアログで最後に編集完了したラベルの情報
    public class LastEditLabelInfo
    {
        public string? PrinterName { get; set; }  // 選択されているプリンター名を保存
        public string PrinterModel { get; set; }
        public LastPaperSettingInfo? Paper { get; set; }  // 編集画面の用紙情報
    }

    // 検索ダイアログで最後に編集完了したラベルの用紙情報
    public class LastPaperSettingInfo
    {
        /// <summary>
        /// MediaId and IsPortrait always carry a value; the nullable sizes, margins and colors may
        /// be absent from the saved JSON.
        /// </summary>
        public int MediaId { get; set; }
        public bool IsAutoLength { get; set; }
        public int? TapeLength { get; set; }
        public int? LeftMargin { get; set; }
        public int? RightMargin { get; set; }
        public int? TopMargin { get; set; }
        public int? BottomMargin { get; set; }
        public int? PaperColorId { get; set; }
        public int? InkColorId { get; set; }
        public bool IsPortrait { get; set; }
    }

    public class LatestFirmwareInfo
    {
        /// <summary>
        /// Kept as a string rather than a DateTime, so its format is whatever the writer stored.
        /// </summary>
        public string ReceivedDate { get; set; }

        /// <summary>
        /// FWファイル拡張子をKeyにしたFWファイルのバージョン文字列のディクショナリ
        /// </summary>
        public Dictionary<string, string> Contents { get; set; }
    }

    public class Database
    {
        public int DataType { get; set; }
        public int TimeType { get; set; }
        public bool IsNumberSeparator { get; set; }
        public int NewDatabaseRow { get; set; }
        public int NewDatabaseColumn { get; set; }
    }

    public class BasePath
    {
        public string LayoutPath { get; set; }
        public string DatabasePath { get; set; }
        public string ImagePath { get; set; }
    }

    public class WindowBoundsInfo
    {
        public bool Maximized { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class LatestCutlineSettings
    {
        public int LpRegularCutlineInterval { get; set; }
    }

    public class LatestPrintSettings
    {
        /// <summary>
        /// One copy unless a saved value overrides it.
        /// </summary>
        public uint Copies { get; set; } = 1;
        public bool IsResetOriginalValueChecked { get; set; }
        public bool IsRestartEachRecordChecked { get; set; }
    }

    public class PrinterPrintSettings
    {
        public bool IsPrintQualityPriorityChecked { get; set; }
        public int ResolutionWidth { get; set; }
        public int ResolutionHeight { get; set; }
        public bool IsAutoCutChecked { get; set; }
        public bool IsPauseToCutChecked { get; set; }
        public bool IsCutAtEndChecked { get; set; }
        public bool IsHalfCutChecked { get; set; }
        public bool IsCutMarkChecked { get; set; }
        public bool IsChainPrintChecked { get; set; }
        public bool IsMirrorPrintChecked { get; set; }
        public bool IsSpecialTapeChecked { get; set; }
    }

    public class LatestZoomSettings
    {
        /// <summary>
        /// The same class serves the editor, print preview, transfer preview and merge field zoom
        /// settings in ApplicationInfo.
        /// </summary>
        public int ZoomPercent { get; set; }
    }
}
