/*
 * Stores per-user settings and history in one JSON file in the application data directory, and
 * offers typed getters and setters over it. Every public member calls GetApplicationInfo, which
 * reads and deserializes the whole file, changes that fresh object, and then calls
 * WriteApplicationInfo, which serializes and writes the whole object back. Both calls run their
 * file work inside WaitSignal from the base class, which this class names through MutexName. If
 * the file is missing or unreadable, the read gives null: setters then give up without writing,
 * and getters return a default. Changes to the saved and printed label lists raise
 * LbxFileAccessInfoChanged, but only after a successful write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Model.Enums;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Services;

public class ApplicationInfoService : MutexHandlingBase, IApplicationInfoService
{
	protected override string MutexName => "PrinoRa.Wpf.Accessing.AppInfoFile";
	private readonly string fileName = $"ApplicationInfo.json";
	private readonly string _filePath;
	/// <summary>
	/// This cap applies only to the saved list, and only when GetCreatedLabel trims it. Adding
	/// entries never checks the count.
	/// </summary>
	private const int MaxSaveCount = 100;
	/// <summary>
	/// Used only when a new file is created, to turn off usage sending by default for that region.
	/// </summary>
	private const int CANADA_GEOID = 39;

	private readonly IDirectoryPathService? _directoryPathService;

	public ApplicationInfoService(IDirectoryPathService? directoryPathService)
	{
		_directoryPathService = directoryPathService;
		_filePath = Path.Combine(directoryPathService.GetApplicationDataDirPath(), fileName);
		// A file that exists but fails to deserialize also yields null here. That file is then
		// replaced by the fresh defaults below.
		var info = GetApplicationInfo();
		if (info is null)
		{
			info = new ApplicationInfo
			{
				Preference = OptionOperator.InitOption(null),
				ClientId = Guid.NewGuid().ToString().ToUpperInvariant(),
				AllowSendUsageInfomation = System.Globalization.RegionInfo.CurrentRegion.GeoId != CANADA_GEOID,
			};
			WriteApplicationInfo(info);
		}
		else
		{
			// Migration clears DefaultFontName, so once this write succeeds, later starts skip the
			// rewrite.
			if (MigrateDefaultFontName(info))
			{
				WriteApplicationInfo(info);
			}
			// GetClientId reads the file again, so it sees what the migration write just stored.
			if (string.IsNullOrEmpty(GetClientId()))
			{
				info.ClientId = Guid.NewGuid().ToString().ToUpperInvariant();
				WriteApplicationInfo(info);
			}
		}
	}

	private ApplicationInfo? GetApplicationInfo()
	{
		// The existence check runs outside WaitSignal. Only the open and the deserialize run
		// inside it.
		if (!File.Exists(_filePath)) return null;
		var serializerOptions = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
		};
		ApplicationInfo? info = null;
		WaitSignal(() =>
		{
			try
			{
				using (var fs = new FileStream(_filePath, FileMode.Open))
				{
					// The .Result blocks on the async deserialize. Any exception, whether from a
					// locked file or bad JSON, falls to the catch and becomes null.
					info = JsonSerializer.DeserializeAsync<ApplicationInfo>(fs, serializerOptions).Result;
				}
			}
			catch { info = null; }
		});
		return info;
	}

	/// <summary>
	/// 旧バージョンで ApplicationInfo 直下に保存されていた DefaultFontName を
	/// Preference.DefaultSettings.TextObject の FontName ないし DateTimeTextObject に移行する。
	/// 戻り値は JSON に書き戻すべきかどうか。
	/// </summary>
	private static bool MigrateDefaultFontName(ApplicationInfo app)
	{
		if (string.IsNullOrWhiteSpace(app?.DefaultFontName))
		{
			return false;
		}
		// 旧形式のフォント名はフォント一覧に無い可能性があるので検証しない
		var pref = OptionOperator.InitOption(app.Preference);
		// Both the text and date-time default settings receive the legacy font name.
		ApplyDefaultFontName(pref.DefaultSettings.TextObject, app.DefaultFontName);
		ApplyDefaultFontName(pref.DefaultSettings.DateTimeTextObject, app.DefaultFontName);
		app.Preference = pref;
		app.DefaultFontName = null;
		return true;
	}

	private static void ApplyDefaultFontName(PrinoRa.Wpf.Models.DefaultSettings.DefaultSettingBase? setting, string fontName)
	{
		// Only an item keyed "FontName" that is a StringOption is changed. A null setting, a
		// missing key or another option type leaves everything as it was.
		if (setting?.Items.FirstOrDefault(i => i.Key == "FontName") is PrinoRa.Wpf.Models.DefaultSettings.StringOption item)
		{
			item.Value = fontName;
		}
	}

	public string GetClientId() => GetApplicationInfo()?.ClientId ?? "";
	public List<LbxFileAccessInfo>? GetLatestFileAccessInfo() => GetApplicationInfo()?.LatestAccess;
	public string GetLatestPrinterName() => GetApplicationInfo()?.LatestPrinterInfo?.Name ?? "";
	public string GetLatestPrinterModelName() => GetApplicationInfo()?.LatestPrinterInfo?.Model ?? "";
	/// <summary>
	/// Only the exact string "mm" maps to Mm. Any other stored unit, such as "MM" or "inch", gives
	/// Inch. An unreadable file gives Mm.
	/// </summary>
	public DisplayUnit GetUnit() => (GetApplicationInfo() is ApplicationInfo x) ? ((x.Preference.General.Unit == "mm") ? DisplayUnit.Mm : DisplayUnit.Inch) : PrinoRa.Wpf.Model.DisplayUnit.Mm;
	public event EventHandler? LbxFileAccessInfoChanged;

	/// <summary>
	/// "Home" maps to Home, any other non-empty string maps to Civ, and a null or empty mode gives
	/// None.
	/// </summary>
	public AppMode GetMode() => (GetApplicationInfo() is ApplicationInfo x && !string.IsNullOrEmpty(x.UIMode)) ? ((x.UIMode == "Home") ? AppMode.Home : AppMode.Civ) : AppMode.None;
	/// <summary>
	/// A flag that was never stored counts as not allowed.
	/// </summary>
	public bool GetAllowSendUsageInfomation() => (GetApplicationInfo() is ApplicationInfo x && x.AllowSendUsageInfomation is bool y) ? y : false;

	/// <summary>
	/// 利用統計情報の送信を許可するかどうかを確認するフラグを更新する
	/// </summary>
	public bool UpdateAllowSendUsageInfomation(bool allowSendUsageInfomation)
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return false;
		}
		info.AllowSendUsageInfomation = allowSendUsageInfomation;
		return WriteApplicationInfo(info);
	}

	public bool SetMode(AppMode mode)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		info.UIMode = mode.ToString();
		return WriteApplicationInfo(info);
	}

	/// <summary>
	/// The fallback of 10 is used only when the file can't be read. Otherwise the stored TaxRate is
	/// returned as it is.
	/// </summary>
	public uint GetTaxRate() => (GetApplicationInfo() is ApplicationInfo x) ? x.TaxRate : 10;


	public bool SetTaxRate(uint taxRate)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		info.TaxRate = taxRate;
		return WriteApplicationInfo(info);
	}

	public TextClickBehavior GetTextClickBehavior() =>
		(GetApplicationInfo() is ApplicationInfo x) ? x.Preference.General.TextClickAction : TextClickBehavior.Select;

	public string? GetFontName(PtObjectType ptObjectType)
	{
		var settings = GetApplicationInfo()?.Preference.DefaultSettings;
		if (settings is null) return null;
		PrinoRa.Wpf.Models.DefaultSettings.DefaultSettingBase? textOption = ptObjectType switch
		{
			PtObjectType.Text     => settings.TextObject,
			PtObjectType.DateTime => settings.DateTimeTextObject,
			_                     => null,
		};
		if (textOption is null) return null;
		// Only Text and DateTime objects carry a default font here. A value that isn't a string
		// also gives null.
		return textOption.Items.FirstOrDefault(i => i.Key == "FontName")?.Value as string;
	}

	public bool AddOrChangeLatestFileAccessInfo(LbxFileAccessInfo latestInfo)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		// When the preference turns off saving created labels, nothing is recorded and no event is
		// raised.
		if (info.Preference.General.IsSaveCreatedLabels == false)
		{
			return false;
		}
		var latest = info.LatestAccess?.FirstOrDefault(e => e.Path == latestInfo.Path);
		if (latest is not null)
		{
			// An entry with the same path keeps its place in the list and only gets the new date.
			// Order is fixed later by the sort in GetCreatedLabel.
			latest.AccessOrPrintDate = latestInfo.AccessOrPrintDate;
		}
		else
		{
			info.LatestAccess ??= [];
			// New entries go to the front, so the newest is first even before any sort.
			info.LatestAccess.Insert(0, latestInfo);
		}
		var ret = WriteApplicationInfo(info);
		if (ret)
		{
			this.LbxFileAccessInfoChanged?.Invoke(this, null);
		}
		return ret;
	}
	public bool RemoveLatestFileAccessInfo(string filePath)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		// Paths are matched by exact, case-sensitive string equality.
		var latest = info.LatestAccess?.FirstOrDefault(e => e.Path == filePath);
		if (latest is null)
		{
			return false;
		}
		info.LatestAccess.Remove(latest);
		var ret = WriteApplicationInfo(info);
		if (ret)
		{
			this.LbxFileAccessInfoChanged?.Invoke(this, null);
		}
		return ret;
	}

	public bool UpdateLatestPrinterInfo(LatestPrinterInfo latestPrinterInfo)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		info.LatestPrinterInfo = latestPrinterInfo;
		return WriteApplicationInfo(info);
	}

	public PrinoRa.Wpf.Model.LastEditLabelInfo? GetLastEditLabel() =>
		GetApplicationInfo()?.LastEditLabel;

	public bool UpdateLastEditLabel(PrinoRa.Wpf.Model.LastEditLabelInfo lastEditLabel)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		info.LastEditLabel = lastEditLabel;
		return WriteApplicationInfo(info);
	}

	public string GetUILanguage()
	{
		var lang = GetApplicationInfo()?.Preference?.General?.UILanguage;
		if (lang is not null && OptionOperator.UILanguages.ContainsKey(lang))
		{
			return lang;
		}
		return OptionOperator.FindCulture(OptionOperator.UILanguages.Keys,
			System.Globalization.CultureInfo.CurrentCulture) ?? "en-US";
	}

	public PrinoRa.Wpf.Model.Preference GetPreference() =>
		OptionOperator.InitOption(GetApplicationInfo()?.Preference);

	public bool UpdatePreference(PrinoRa.Wpf.Model.Preference preference)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		info.Preference = preference;
		return WriteApplicationInfo(info);
	}

	private bool WriteApplicationInfo(ApplicationInfo info)
	{
		var ret = false;
		WaitSignal(() =>
		{
			try
			{
				// Default serializer options are used. Reads are case-insensitive and skip
				// comments, so the file still loads if someone edits it by hand.
				var content = JsonSerializer.Serialize(info);
				File.WriteAllText(_filePath, content);
				ret = true;
			}
			catch { ret = false; }
		});
		return ret;
	}
	public List<LbxFileAccessInfo>? GetLatestPrintInfo() => GetApplicationInfo()?.Printed;

	public bool AddLatestPrintInfo(LbxFileAccessInfo latestInfo)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;

		// This is the same preference gate as for saved labels. An empty Printed list is created
		// on first use.
		if (info.Preference.General.IsSaveCreatedLabels == false)
		{
			return false;
		}

		info.Printed ??= [];
		info.Printed.Insert(0, latestInfo);
		var ret = WriteApplicationInfo(info);
		if (ret)
		{
			this.LbxFileAccessInfoChanged?.Invoke(this, null);
		}
		return ret;
	}
	public bool RemoveLatestPrintInfo(string filePath, bool deleteLbxFile = true)
	{
		var info = GetApplicationInfo();
		if (info is null) return false;
		var latest = info?.Printed.FirstOrDefault(e => e.Path == filePath);
		if (latest is null)
		{
			return false;
		}
		info?.Printed.Remove(latest);

		// By default the label file itself is deleted from disk before the list is written. Delete
		// failures are ignored, and the result reflects only the JSON write.
		if (deleteLbxFile)
		{
			try
			{
				File.Delete(filePath);
			}
			catch
			{ }
		}
		var ret = WriteApplicationInfo(info);
		if (ret)
		{
			this.LbxFileAccessInfoChanged?.Invoke(this, null);
		}
		return ret;
	}

	public bool DeleteAllCreatedLabelInfo()
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return false;
		}

		// The count lets the event fire only when at least one entry was actually removed. For
		// example, 3 saved and 2 printed entries give 5, so the event fires, while empty lists
		// give 0 and no event.
		int count = 0;
		if (info.LatestAccess is not null)
		{
			count += info.LatestAccess.Count;
			info.LatestAccess.Clear();
		}

		if (info.Printed is List<LbxFileAccessInfo> printed)
		{
			foreach (var item in printed)
			{
				// On disk, only printed files that sit directly in the shared Printed directory
				// are deleted, matched by exact string comparison. Saved label files are only
				// dropped from the list.
				if (Path.GetDirectoryName(item.Path) == _directoryPathService.GetApplicationDataDirPath(SharedDirType.Printed))
				{
					try
					{
						File.Delete(item.Path);
					}
					catch
					{ }
				}
			}
			count += printed.Count;
			printed.Clear();
		}

		var ret = WriteApplicationInfo(info);
		if (ret)
		{
			if (count > 0)
			{
				this.LbxFileAccessInfoChanged?.Invoke(this, null);
			}
		}
		return ret;
	}

	public (List<LbxFileAccessInfo>? latestAccess, List<LbxFileAccessInfo>? printed, DisplayUnit? unit, bool isChanged) GetCreatedLabel()
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return (null, null, null, false);
		}

		DisplayUnit unit = (info.Preference.General.Unit == "mm") ? DisplayUnit.Mm : DisplayUnit.Inch;

		// When LatestAccess is null, the helper returns an empty list with no change. The stored
		// null is then kept and returned.
		var (latestChanged, latestAccess) = this.ShouldUpdateCreatedList(info.LatestAccess, CreatedLbxType.Saved);
		if (latestChanged)
		{
			info.LatestAccess = latestAccess;
		}

		var (printedChanged, printed) = this.ShouldUpdateCreatedList(info?.Printed , CreatedLbxType.Printed);
		if (printedChanged)
		{
			info.Printed = printed;
		}

		bool isChanged = false;
		// The file is written only if an entry was dropped. The event and isChanged = true follow
		// only when that write succeeds.
		if ((latestChanged || printedChanged) && WriteApplicationInfo(info))
		{
			isChanged = true;
			this.LbxFileAccessInfoChanged?.Invoke(this, null);
		}

		return (info.LatestAccess, info.Printed, unit, isChanged);
	}

	/// <summary>
	/// 対象リストを取得に更新する必要があるかを返す
	/// </summary>
	private (bool, List<LbxFileAccessInfo>? newList) ShouldUpdateCreatedList(List<LbxFileAccessInfo>? info, CreatedLbxType createdLbxType)
	{
		bool shouldUpdate = false;
		List<LbxFileAccessInfo> newList = new();
		if (info is not null)
		{
			info.ForEach(e =>
			{
				if (FileKindUtil.IsSupportedLbxExtension(e.Path))
				{
					newList.Add(e);
				}
				else
				{
					shouldUpdate = true;
				}
			});

			newList.Sort((a, b) => b.AccessOrPrintDate.CompareTo(a.AccessOrPrintDate));

			if (createdLbxType == CreatedLbxType.Saved)
			{
				if (newList.Count > MaxSaveCount)
				{
					shouldUpdate = true;
					newList.RemoveRange(MaxSaveCount, newList.Count - MaxSaveCount);
				}
			}
		}
		return (shouldUpdate, newList);
	}

	/// <summary>
	/// ログ送信する必要があるか
	/// </summary>
	public bool NeedSendLog()
	{
		// All three conditions below call their own reads of the file.
		var info = GetApplicationInfo();
		if (info is null)
		{
			return false;
		}

		// プリンタが指定されていなければキャンセル
		var latestPrinterInfo = info.LatestPrinterInfo ?? null;

		// 必要な条件が揃っていない場合はキャンセル
		if (!(this.GetAllowSendUsageInfomation())
			|| string.IsNullOrEmpty(latestPrinterInfo?.Name)
			|| this.IsSentPrinterLogBeforeToday() == false)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// プリンタ利用ログを送信する必要がある(前回送信が昨日以前)かを返す
	/// </summary>
	public bool IsSentPrinterLogBeforeToday()
	{
		var appInfo = this.GetApplicationInfo();
		var latestPrinterInfo = appInfo?.LatestPrinterInfo;
		var currentPrinterName = latestPrinterInfo?.Name;
		if (string.IsNullOrEmpty(currentPrinterName))
		{
			return false;
		}

		// No log map, no entry for this printer, or text that doesn't parse all fall to true. A
		// missing or unparseable date becomes DateTime.MinValue.
		var printerLogs = appInfo?.PrinterSendLogSuccessDate;
		if (printerLogs == null)
		{
			return true;
		}

		var hasSentDateExist = printerLogs.TryGetValue(currentPrinterName, out var sentDateText);
		// The date was stored with DateTime.Now.ToString(), which uses the current culture, and it
		// is parsed back with the current culture too. If the culture changes in between, parsing
		// can fail, and the fallback then reports the log as due.
		var sentDateTime = DateTime.TryParse(sentDateText, out var parsedDateTime) ? parsedDateTime : DateTime.MinValue;

		// This counts whole elapsed days, not calendar days. A send at 23:00 yesterday checked at
		// 09:00 today is 10 hours, so Days is 0 and the result is false.
		return ((DateTime.Now - sentDateTime).Days > 0);
	}

	/// <summary>
	/// プリンタ利用ログを最後に送信した日付を記録する
	/// </summary>
	public bool UpdatePrinterSendLogSuccessDate()
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return false;
		}

		var printerLogs = info.PrinterSendLogSuccessDate ?? new Dictionary<string, string>();
		var latestPrinterInfo = info.LatestPrinterInfo ?? null;
		if (!string.IsNullOrEmpty(latestPrinterInfo?.Name))
		{
			// The entry is keyed by printer name and overwritten on each success, so each printer
			// keeps only its latest send time.
			printerLogs[latestPrinterInfo.Name] = DateTime.Now.ToString();
			info.PrinterSendLogSuccessDate = printerLogs;
			return WriteApplicationInfo(info);
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// ホーム画面のウィンドウサイズ・位置情報を取得する
	/// </summary>
	public PrinoRa.Wpf.Model.WindowBoundsInfo? GetHomeWindowBoundsInfo()
	{
		return this.GetApplicationInfo()?.HomeWindowBoundsInfo;
	}

	/// <summary>
	/// 編集画面のウィンドウサイズ・位置情報を取得する
	/// </summary>
	public PrinoRa.Wpf.Model.WindowBoundsInfo? GetEditWindowBoundsInfo()
	{
		return this.GetApplicationInfo()?.EditWindowBoundsInfo;
	}

	/// <summary>
	/// ホーム画面のウィンドウサイズ・位置情報を更新する
	/// </summary>
	public bool AddOrChangeHomeWindowBoundsInfo(PrinoRa.Wpf.Model.WindowBoundsInfo windowBoundsInfo)
	{
		// The window bounds replace any earlier value as a whole; no fields are merged.
		var appInfo = this.GetApplicationInfo();
		if (appInfo is null)
		{
			return false;
		}

		appInfo.HomeWindowBoundsInfo = windowBoundsInfo;
		return this.WriteApplicationInfo(appInfo);
	}

	/// <summary>
	/// 編集画面のウィンドウサイズ・位置情報を更新する
	/// </summary>
	public bool AddOrChangeEditWindowBoundsInfo(PrinoRa.Wpf.Model.WindowBoundsInfo windowBoundsInfo)
	{
		var appInfo = this.GetApplicationInfo();
		if (appInfo is null)
		{
			return false;
		}

		appInfo.EditWindowBoundsInfo = windowBoundsInfo;
		return this.WriteApplicationInfo(appInfo);
	}

	public LatestFirmwareInfo? GetLatestFirmwareInfo(string printerName)
	{
		var appInfo= this.GetApplicationInfo();
		if(appInfo is null)
		{
			return null;
		}

		var latestFirmwareInfo = appInfo.LatestFirmwareInfo;
		if(latestFirmwareInfo is null)
		{
			return null;
		}

		return latestFirmwareInfo.Get(printerName);
	}

	public bool AddOrChangeLatestFirmwareInfo(string printerName, Dictionary<string, string> contents)
	{
		var appInfo = this.GetApplicationInfo();
		if (appInfo is null)
		{
			return false;
		}

		// ReceivedDate is stamped with the local time at which the contents are stored.
		var firmwareInfo = new LatestFirmwareInfo
		{
			ReceivedDate = DateTime.Now.ToString(),
			Contents = contents,
		};

		appInfo.LatestFirmwareInfo ??= [];
		// Any earlier entry for the same printer is replaced, so each printer keeps one firmware
		// record.
		if(appInfo.LatestFirmwareInfo.ContainsKey(printerName))
		{
			appInfo.LatestFirmwareInfo[printerName] = firmwareInfo;
		}
		else
		{
			appInfo.LatestFirmwareInfo.Add(printerName, firmwareInfo);
		}

		return this.WriteApplicationInfo(appInfo);
	}

	public LatestZoomSettings? GetLatestZoomSettings()
	{
		var appInfo = this.GetApplicationInfo();
		return appInfo?.LatestZoomSettings;
	}
	
	public bool UpdateLatestZoomSettings(LatestZoomSettings settings)
	{
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		info.LatestZoomSettings = settings;
		return this.WriteApplicationInfo(info);
	}

	public LatestCutlineSettings? GetLatestCutlineSettings()
	{
		var appInfo = this.GetApplicationInfo();
		return appInfo?.LatestCutlineSettings;
	}
	
	public bool UpdateLatestCutlineSettings(LatestCutlineSettings? settings)
	{
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		info.LatestCutlineSettings = settings;
		return this.WriteApplicationInfo(info);
	}

	public LatestPrintSettings? GetLatestPrintSettings()
	{
		var appInfo = this.GetApplicationInfo();
		return appInfo?.LatestPrintSettings;
	}

	public bool UpdateLatestPrintSettings(LatestPrintSettings? settings)
	{
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		info.LatestPrintSettings = settings;
		return this.WriteApplicationInfo(info);
	}

	public PrinterPrintSettings? GetPrinterPrintSettings(string? printerName)
	{
		if (string.IsNullOrEmpty(printerName)) return null;
		var appInfo = this.GetApplicationInfo();
		// A null or empty printer name, a missing map or a missing key all give null.
		if (appInfo?.PrinterPrintSettings is null) return null;
		appInfo.PrinterPrintSettings.TryGetValue(printerName, out var settings);
		return settings;
	}

	public bool UpdatePrinterPrintSettings(string? printerName, PrinterPrintSettings? settings)
	{
		if (string.IsNullOrEmpty(printerName)) return false;
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		info.PrinterPrintSettings ??= new Dictionary<string, PrinterPrintSettings>();
		// A null settings value is stored as it is under the printer name, not removed.
		info.PrinterPrintSettings[printerName] = settings!;
		return this.WriteApplicationInfo(info);
	}

	public int GetLatestPrintPreviewZoomPercent()
	{
		// 0 means no zoom has been saved for print preview. The same holds for the transfer and
		// merge-field getters below.
		return this.GetApplicationInfo()?.PrintPreviewZoomSettings?.ZoomPercent ?? 0;
	}

	public bool UpdateLatestPrintPreviewZoomPercent(int zoomPercent)
	{
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		// The zoom holder is created on first save. Only ZoomPercent is set; the rest of any
		// existing holder is kept.
		info.PrintPreviewZoomSettings ??= new LatestZoomSettings();
		info.PrintPreviewZoomSettings.ZoomPercent = zoomPercent;
		return this.WriteApplicationInfo(info);
	}

	public int GetLatestTransferPreviewZoomPercent()
	{
		return this.GetApplicationInfo()?.TransferPreviewZoomSettings?.ZoomPercent ?? 0;
	}

	public bool UpdateLatestTransferPreviewZoomPercent(int zoomPercent)
	{
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		info.TransferPreviewZoomSettings ??= new LatestZoomSettings();
		info.TransferPreviewZoomSettings.ZoomPercent = zoomPercent;
		return this.WriteApplicationInfo(info);
	}

	public int GetLatestMergeFieldZoomPercent()
	{
		return this.GetApplicationInfo()?.MergeFieldZoomSettings?.ZoomPercent ?? 0;
	}

	public bool UpdateLatestMergeFieldZoomPercent(int zoomPercent)
	{
		var info = this.GetApplicationInfo();
		if (info is null) return false;
		info.MergeFieldZoomSettings ??= new LatestZoomSettings();
		info.MergeFieldZoomSettings.ZoomPercent = zoomPercent;
		return this.WriteApplicationInfo(info);
	}

	public void SetTextInsertMethod(PopupObjectInfo.ObjectId id)
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return;
		}
		info.TextInsertMethod = id;
		// The write result is dropped, because this method returns nothing.
		WriteApplicationInfo(info);
	}

	public void SetShapeInsertMethod(PopupObjectInfo.ObjectId id)
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return;
		}
		info.ShapeInsertMethod = id;
		WriteApplicationInfo(info);
	}

	public PopupObjectInfo.ObjectId GetTextInsertMethod()
	{
		// The model-based default is used only when the file is unreadable or no method is stored.
		// A PT printer model gives Fixed_Text, and any other gives Horizontal_Text.
		return GetApplicationInfo()?.TextInsertMethod
			?? (PrinterUtil.IsPTPrinter(GetLatestPrinterModelName()) ? PopupObjectInfo.ObjectId.Fixed_Text : PopupObjectInfo.ObjectId.Horizontal_Text);
	}

	public PopupObjectInfo.ObjectId GetShapeInsertMethod()
	{
		return GetApplicationInfo()?.ShapeInsertMethod ?? PopupObjectInfo.ObjectId.Rectangle;
	}

	public List<FavoriteItem> GetFavoriteItems()
	{
		// Each call returns a newly deserialized list or a new empty one, so edits to it persist
		// only when passed to SaveFavoriteItems.
		return GetApplicationInfo()?.FavoriteItems ?? new List<FavoriteItem>();
	}

	public bool SaveFavoriteItems(List<FavoriteItem> items)
	{
		var info = GetApplicationInfo();
		if (info is null)
		{
			return false;
		}
		info.FavoriteItems = items;
		return WriteApplicationInfo(info);
	}

	/// <summary>
	/// オブジェクト一覧パネルの開閉状態を取得する
	/// </summary>
	/// <returns>パネルの開閉状態。未保存の場合はnull</returns>
	public bool? GetIsObjectListPanelExpanded()
	{
		return GetApplicationInfo()?.IsObjectListPanelExpanded;
	}

	/// <summary>
	/// オブジェクト一覧パネルの開閉状態を更新する
	/// </summary>
	/// <param name="isExpanded">true:開く、false:閉じる</param>
	/// <returns>更新が成功したかどうか</returns>
	public bool UpdateIsObjectListPanelExpanded(bool isExpanded)
	{
		var info = this.GetApplicationInfo();
		if (info is null)
		{
			return false;
		}

		info.IsObjectListPanelExpanded = isExpanded;
		return this.WriteApplicationInfo(info);
	}
}
