/*
 * Repairs and completes the stored preferences and supplies the language and date/time-format
 * tables used by the options screen. InitOption takes a possibly partial Preference and fills in
 * missing sections with defaults drawn from the current region and culture. It also replaces
 * invalid unit and language strings, migrates a legacy paper flag, and restores option metadata
 * from DefaultSettings.InitialValue. Default languages come from FindCulture, which ranks
 * candidate keys by how many Parent steps separate them from the current culture. Date and time
 * format tables are built together, once, from a temporary date-time object and cached in two
 * static fields; the display lists render a fixed sample moment through each format id.
 */
using PrinoRa.Wpf.Models;
using PrinoRa.Wpf.Services;
using PrinoRa.Wpf.Utils;
using PrinoRa.Wpf.Model.DisplayModel;
using LibEscloud;
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Resources;
using System.Globalization;
using LibLbx;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// All members are static, so the two cached format tables and the language dictionaries are shared
/// by every caller.
/// </summary>
public class OptionOperator
{
    /// <summary>
    /// These ids go first in the format tables and get a "* " mark in the display lists; InitOption
    /// uses the first date id and the first time id as the database defaults.
    /// </summary>
    private const int OsShortDateFormatId = 25;
    private const int OsLongDateFormatId = 26;
    private const int OsShortTimeFormatId = 0;

    /// <summary>
    /// Windows Operating System used DateType
    /// </summary>
    private static readonly int[] OsDateFormatIds = new int[] { OsShortDateFormatId, OsLongDateFormatId };

    /// <summary>
    /// Windows Operating System used TimeType
    /// </summary>
    private static readonly int[] OsTimeFormatIds = new int[] { OsShortTimeFormatId };

    /// <summary>
    /// Sample DateTime Value About Date and Time Format
    /// </summary>
    public static readonly DateTime FormatSampleDateTime = new DateTime(2024, 3, 28, 17, 38, 0);

    /// <summary>
    /// UI Language Dictionary
    /// </summary>
    public static Dictionary<string, string> UILanguages = new Dictionary<string, string>
    {
        { "cs", "Čeština" },
        { "da", "Dansk" },
        { "de", "Deutsch" },
        { "en-GB", "English(United Kingdom)" },
        { "en-US", "English(United States)" },
        { "es", "Español" },
        { "fr", "Français" },
        { "it", "Italiano" },
        { "hu", "Magyar" },
        { "nl", "Nederlands" },
        { "no", "Norsk" },
        { "pl", "Polski" },
        { "pt-BR", "Português(Brasil)" },
        { "pt", "Português(Portugal)" },
        { "fi", "Suomi" },
        { "sv", "Svenska" },
        { "vi", "Tiếng Việt" },
        { "tr", "Türkçe" },
        { "ru", "Русский" },
        { "th", "ไทย" },
        { "zh-Hant", "中文(繁體)" },
        { "zh-Hans", "中文(简体)" },
        { "ja", "日本語" },
        { "ko", "한국어" },
    };

    /// <summary>
    /// Content Language Dictionary
    /// </summary>
    public static Dictionary<string, TemplateLanguage> ContentLanguages = new Dictionary<string, TemplateLanguage>
    {
        { "cs", new TemplateLanguage("Čeština", LangId.CSY) },
        { "da", new TemplateLanguage("Dansk", LangId.DAN) },
        { "de", new TemplateLanguage("Deutsch", LangId.DEU) },
        { "en-GB", new TemplateLanguage("English(United Kingdom)", LangId.ENG) },
        { "en-US", new TemplateLanguage("English(United States)", LangId.ENU) },
        { "es", new TemplateLanguage("Español(España)", LangId.ESP) },
        { "es-US", new TemplateLanguage("Español(Estados Unidos)", LangId.EST) },
        { "fr-CA", new TemplateLanguage("Français(Canada)", LangId.FRC) },
        { "fr", new TemplateLanguage("Français(France)", LangId.FRA) },
        { "it", new TemplateLanguage("Italiano", LangId.ITA) },
        { "hu", new TemplateLanguage("Magyar", LangId.HUN) },
        { "nl", new TemplateLanguage("Nederlands", LangId.NLD) },
        { "no", new TemplateLanguage("Norsk", LangId.NOR) },
        { "pl", new TemplateLanguage("Polski", LangId.PLK) },
        { "pt-BR", new TemplateLanguage("Português(Brasil)", LangId.PTB) },
        { "pt", new TemplateLanguage("Português(Portugal)", LangId.PTG) },
        { "fi", new TemplateLanguage("Suomi", LangId.FIN) },
        { "sv", new TemplateLanguage("Svenska", LangId.SVE) },
        { "vi", new TemplateLanguage("Tiếng Việt", LangId.VIT) },
        { "tr", new TemplateLanguage("Türkçe", LangId.TRK) },
        { "zh-Hant", new TemplateLanguage("中文(繁體)", LangId.CHT) },
        { "zh-Hans", new TemplateLanguage("中文(简体)", LangId.CHS) },
        { "ja", new TemplateLanguage("日本語", LangId.JPN) },
        { "ru", new TemplateLanguage("Русский", LangId.RUS) },
        { "he", new TemplateLanguage("עברית", LangId.HEB) },
        { "ar", new TemplateLanguage("العربية", LangId.ARA) },
        { "th", new TemplateLanguage("ไทย", LangId.THA) },
        { "ko", new TemplateLanguage("한국어", LangId.KOR) },
    };

    private static CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

    /// <summary>
    /// Drives the default unit in InitOption: a metric current region gives "mm", any other gives
    /// "inch".
    /// </summary>
    private static bool IsMetric => RegionInfo.CurrentRegion.IsMetric;

    private static string CurrentDateType => CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

    private static string CurrentTimeType => CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

    /// <summary>
    /// サンプルの日時を表示するためのリストを返す
    /// </summary>
    public static IReadOnlyList<int> GetOsDateFormatIds()
    {
        // The same array is returned on each call, and its order is the order the tables and
        // defaults rely on.
        return OsDateFormatIds;
    }

    /// <summary>
    /// サンプルの時間を表示するためのリストを返す
    /// </summary>
    public static IReadOnlyList<int> GetOsTimeFormatIds()
    {
        return OsTimeFormatIds;
    }

    /// <summary>
    /// optionを読み込む
    /// </summary>
    public static void LoadOptionModel(
        OptionModel optionModel,
        IApplicationInfoService applicationInfoService)
    {
        // OptionData is replaced wholesale by what the service returns, with no merging with the
        // previous value.
        optionModel.OptionData = applicationInfoService.GetPreference();
    }

    /// <summary>
    /// optionを保存する
    /// </summary>
    public static void SaveOptionModel(
        OptionModel optionModel,
        IApplicationInfoService applicationInfoService)
    {
        // Passes the current OptionData to the service without changing the model.
        applicationInfoService.UpdatePreference(optionModel.OptionData);
    }

    /// <summary>
    /// optionの初期化
    /// 未設定または不正な値をデフォルト値で補う
    /// </summary>
    /// <returns>initialized information</returns>
    public static Preference InitOption(
        Preference? existedPreference = null)
    {
        // The null-coalescing assignment makes preference and existedPreference the same object,
        // so the two names are interchangeable below, and a caller's own object is the one
        // returned.
        var preference
            = existedPreference ??= new Preference();

        // Built first so it can serve both as the whole General section when none is stored and as
        // the source of fallback values for single bad fields.
        var general = new General
        {
            Unit = IsMetric ? "mm" : "inch",
            UILanguage = GetCurrentLangeuage(LanguageType.UI),
            ContentsLanguage = GetCurrentLangeuage(LanguageType.Content),
        };

        if (existedPreference.General == null)
        {
            existedPreference.General = general;
        }
        else
        {
            // Only Unit, UILanguage and ContentsLanguage are checked here; other General fields
            // keep their stored values.
            ReplaceEmptyOrWrongString(existedPreference.General, general);
        }

        // 5.23
        if (existedPreference.General.LegacyIsGetPaperFromPrinter is bool
                legacyIsGetPaperFromPrinter)
        {
            // True maps to FromPrinter and false to FromLastSetting; clearing the flag afterwards
            // makes later runs skip this branch and keep the DefaultPaperSetting now stored.
            existedPreference.General.DefaultPaperSetting = legacyIsGetPaperFromPrinter
                ? Enums.DefaultPaperSettingType.FromPrinter
                : Enums.DefaultPaperSettingType.FromLastSetting;
            existedPreference.General.LegacyIsGetPaperFromPrinter = null;
        }

        // UILanguage is a UILanguages key by now, whether repaired above or taken from the culture
        // match, so this CultureInfo is built from a listed name.
        var cultureInfo = new CultureInfo(preference.General.UILanguage);
        preference.DefaultSettings = DefaultSettings.Create(
            preference.DefaultSettings, cultureInfo);
        // Runs after DefaultSettings.Create so the restore acts on the object stored back into
        // preference.
        RestoreDefaultSettingsOptions(preference.DefaultSettings);

        // A non-positive value in either unit resets the whole interval, not only the bad
        // component.
        if (existedPreference.General.GridInterval == null
            || (existedPreference.General.GridInterval.Mm <= 0)
            || existedPreference.General.GridInterval.Inch <= 0)
        {
            existedPreference.General.GridInterval = GridInterval.Default;
        }

        preference.Database ??= new Database
        {
            DataType = OsDateFormatIds[0],
            TimeType = OsTimeFormatIds[0],
            IsNumberSeparator = false,
            NewDatabaseRow = 10,
            NewDatabaseColumn = 5,
        };
        // A zero in either dimension resets both; a stored 0 rows and 8 columns becomes 10 rows
        // and 5 columns.
        if (existedPreference.Database.NewDatabaseRow == 0 || existedPreference.Database.NewDatabaseColumn == 0)
        {
            existedPreference.Database.NewDatabaseRow = 10;
            existedPreference.Database.NewDatabaseColumn = 5;
        }

        // The default layout folder is created only when no BasePath is stored, which is exactly
        // when the defaults below point at it. An existing BasePath is left as is.
        if (preference.BasePath == null && Directory.Exists(FileUtil.DefaultLayoutFolderPath) == false)
        {
            Directory.CreateDirectory(FileUtil.DefaultLayoutFolderPath);
        }

        // Only the layout folder is created above; the database and image folders are not created
        // here.
        preference.BasePath ??= new BasePath
        {
            LayoutPath = FileUtil.DefaultLayoutFolderPath,
            DatabasePath = FileUtil.DefaultDatabaseFolderPath,
            ImagePath = FileUtil.DefaultImageFolderPath,
        };

        return existedPreference;
    }

    /// <summary>
    /// 初期設定に基づいて、デフォルト設定情報を復旧する
    /// </summary>
    static void RestoreDefaultSettingsOptions(
        DefaultSettings defaultSettings)
    {
        // Only the TextObject and DateTimeTextObject item lists are restored; DateTimeObject items
        // keep their loaded metadata.
        var initialDefaultSettings
            = DefaultSettings.InitialValue;
        RestoreOptions(defaultSettings.TextObject?.Items,
            initialDefaultSettings.TextObject?.Items);
        RestoreOptions(defaultSettings.DateTimeTextObject?.Items,
            initialDefaultSettings.DateTimeTextObject?.Items);

        // The subscribe calls come after the option lists are restored, and any missing section is
        // skipped by the conditional access.
        defaultSettings.TextObject?.SubscribeFontNameChangedForFontStyles(null, null);
        defaultSettings.DateTimeObject?.SubscribeDateTimeTypeChanged();
        defaultSettings.DateTimeTextObject?.SubscribeFontNameChangedForFontStyles(null, null);
    }

    /// <summary>
    /// アプリケーションが保持しているデフォルト設定情報を復旧する
    /// </summary>
    private static void RestoreOptions(
        IEnumerable<Models.DefaultSettings.DefaultSettingItem>? items,
        IEnumerable<Models.DefaultSettings.DefaultSettingItem>? initialItems
    )
    {
        // With either side missing there is nothing to match against, so the loaded items stay as
        // they are.
        if (items == null || initialItems == null)
        {
            return;
        }

        foreach (var item in items)
        {
            // Items are paired by Key, and the first initial item with that key wins; an item with
            // no counterpart, or of any type not handled below, keeps its stored metadata.
            var initialItem = initialItems.FirstOrDefault(x => x.Key == item.Key);
            if (initialItem == null)
            {
                continue;
            }

            // Only metadata is copied from the initial item: the choice list for string options
            // and the bounds for numbers. Nothing else on the loaded item is touched.
            if (item is Models.DefaultSettings.StringOption stringOption && initialItem is Models.DefaultSettings.StringOption initialStringOption)
            {
                stringOption.Options = initialStringOption.Options;
                continue;
            }

            if (item is Models.DefaultSettings.NumberInput numberInput && initialItem is Models.DefaultSettings.NumberInput initialNumberInput)
            {
                numberInput.Minimum = initialNumberInput.Minimum;
                numberInput.Maximum = initialNumberInput.Maximum;
                continue;
            }

            // EnumOption<T> has no non-generic handle here, so Options is read and written by
            // reflection. Both items must be the exact same closed type, such as two EnumOption of
            // one enum. A null Options on the initial item leaves the loaded one unchanged.
            if (item.GetType() == initialItem.GetType() && item.GetType().IsGenericType && item.GetType().GetGenericTypeDefinition() == typeof(Models.DefaultSettings.EnumOption<>))
            {
                var optionsProperty = item.GetType().GetProperty("Options");
                var optionsValue = optionsProperty?.GetValue(initialItem);
                if (optionsValue != null)
                {
                    optionsProperty!.SetValue(item, optionsValue);
                }
                continue;
            }
        }
    }

    /// <summary>
    /// Empty方式を持っている文字列を修復する
    /// </summary>
    static void ReplaceEmptyOrWrongString(in General general, General defaultGeneral)
    {
        // The match is exact and case-sensitive, so a stored "MM" or a null unit falls back to the
        // region default.
        if (new List<string>() { "mm", "inch" }.Contains(general.Unit) == false)
        {
            general.Unit = defaultGeneral.Unit;
        }

        // Keys are compared with the dictionary's default comparer, so "en-us" is not accepted and
        // is replaced.
        if (UILanguages.Keys.Contains(general.UILanguage) == false)
        {
            general.UILanguage = defaultGeneral.UILanguage;
        }

        if (ContentLanguages.Keys.Contains(general.ContentsLanguage) == false)
        {
            // Every UILanguages key is also a ContentLanguages key, so this UI-language fallback
            // is always an accepted content key.
            general.ContentsLanguage = defaultGeneral.UILanguage;
        }
    }

    private static string GetCurrentLangeuage(LanguageType langType)
    {
        // Content languages include keys absent from the UI list, such as "he", "ar", "es-US" and
        // "fr-CA". A Hebrew culture therefore matches "he" for content but falls back to "en-US"
        // for the UI.
        var currentLangs = langType == LanguageType.UI
            ? UILanguages.Keys.ToList()
            : ContentLanguages.Keys.ToList();
        var english = "en-US";
        // Taken when no key is related to the current culture, for example under the invariant
        // culture or for a language missing from the list.
        if (FindCulture(currentLangs, CurrentCulture) is not string lang)
        {
            return english;
        }
        return lang;
    }

    public static string? FindCulture(
        ICollection<string> langList, CultureInfo culture)
    {
        // Each key is scored by MatchesCulture, unrelated keys (null) are dropped, and the
        // smallest distance wins. For pt-BR, "pt-BR" scores 0 and "pt" scores 1, so "pt-BR" is
        // chosen. A duplicate entry in langList makes ToDictionary throw.
        var langAndNum
            = langList.ToDictionary(lang => lang, lang => MatchesCulture(culture, new CultureInfo(lang)))
            .Where(p => p.Value.HasValue)
            .OrderBy(p => p.Value).FirstOrDefault();
        // When no key is scored, FirstOrDefault yields a default pair whose Key is null, and that
        // null is what callers test for.
        return langAndNum.Key;
    }

    /// <summary>
    /// Counts the Parent steps from cultureInfo up to matchCandidate, or gives null when the walk
    /// reaches the invariant culture first. For example, de-AT against de gives 1, and de-AT
    /// against en-US gives null.
    /// </summary>
    public static int? MatchesCulture(CultureInfo cultureInfo, CultureInfo matchCandidate)
    {
        // The invariant culture is its own parent, so this stop ends the recursion; the null then
        // survives every + 1 on the way back up.
        if (cultureInfo == CultureInfo.InvariantCulture)
        {
            return default;
        }
        if (cultureInfo.Equals(matchCandidate))
        {
            return 0;
        }
        // Neutral nb and nn score one step from the "no" key; a regional culture such as nb-NO
        // reaches this case through its parent and scores 2.
        if (matchCandidate.Name == "no")
        {
            if (cultureInfo.Name == "nb" || cultureInfo.Name == "nn")
            {
                return 1;
            }
        }
        return MatchesCulture(cultureInfo.Parent, matchCandidate) + 1;
    }

    /// <summary>
    /// 日付の形式を取得する
    /// </summary>
    public static Dictionary<string, int> DateTypes
    {
        // Either table being null rebuilds both, because CreateDateTimeTypes fills the two fields
        // together.
        get
        {
            if (PrivateDateTypes == null)
            {
                CreateDateTimeTypes();
            }
            return PrivateDateTypes!;
        }
    }

    /// <summary>
    /// 時刻の形式を取得する
    /// </summary>
    public static Dictionary<string, int> TimeTypes
    {
        get
        {
            if (PrivateTimeTypes == null)
            {
                CreateDateTimeTypes();
            }
            return PrivateTimeTypes!;
        }
    }

    private static Dictionary<string, int>? PrivateDateTypes = null;
    private static Dictionary<string, int>? PrivateTimeTypes = null;

    private static void CreateDateTimeTypes()
    {
        // The document exists only to supply a date-time object to ask for format strings, and the
        // using disposes it once both tables are built.
        using var lbx = LbxFactory.Create("", 0u);
        var dateTimeObj = (IDateTimeObj)lbx.AddNewObject(ObjectType.DateTime, Rectangle.Empty, true, true);

        PrivateDateTypes = GetStaticDateTimeTypes(dateTimeObj, DateTimeMode.Date, GetOsDateFormatIds());
        PrivateTimeTypes = GetStaticDateTimeTypes(dateTimeObj, DateTimeMode.Time, GetOsTimeFormatIds());
    }

    /// <summary>
    /// Maps each format string to its id, inserting the given ids first and then every other id
    /// below the object's format count; for dates, 25 and 26 go in first and are skipped in the
    /// loop. Empty strings are left out, and one string returned for two ids makes Add throw.
    /// </summary>
    private static Dictionary<string, int> GetStaticDateTimeTypes(
        IDateTimeObj dateTimeObj,
        DateTimeMode dateTimeMode,
        IEnumerable<int> firstElementValues)
    {
        Dictionary<string, int> typeDic = new Dictionary<string, int>();

        foreach (var value in firstElementValues)
        {
            var str = dateTimeObj.GetFormatString(dateTimeMode, value);
            if (!string.IsNullOrEmpty(str))
            {
                typeDic.Add(str, value);
            }
        }

        var countTotal = dateTimeObj.GetFormatCount(dateTimeMode);
        for (int value = 0; value < countTotal; value++)
        {
            if (firstElementValues.Contains(value))
                continue;

            var str = dateTimeObj.GetFormatString(dateTimeMode, value);
            if (!string.IsNullOrEmpty(str))
            {
                typeDic.Add(str, value);
            }
        }

        return typeDic;
    }

    /// <summary>
    /// 日付形式の表示用リストを取得する
    /// </summary>
    public static List<KeyValuePair<int, string>> GetDateTypeDisplayList()
    {
        // Reads through DateTypes, so the first call here also builds and caches both tables.
        return CreateFormatDisplayList(DateTimeMode.Date, DateTypes, GetOsDateFormatIds());
    }

    /// <summary>
    /// 時刻形式の表示用リストを取得する
    /// </summary>
    public static List<KeyValuePair<int, string>> GetTimeTypeDisplayList()
    {
        return CreateFormatDisplayList(DateTimeMode.Time, TimeTypes, GetOsTimeFormatIds());
    }

    /// <summary>
    /// LBXライブラリから日付・時刻形式の一覧を取得し、表示用リストを生成する
    /// </summary>
    private static List<KeyValuePair<int, string>> CreateFormatDisplayList(
        DateTimeMode mode, Dictionary<string, int> types, IReadOnlyList<int> osFormatIds)
    {
        // Every id is rendered from the fixed FormatSampleDateTime: year, month and day for dates,
        // hour and minute for times.
        var dt = FormatSampleDateTime;
        // A separate temporary document is opened here, independent of the one used to build the
        // cached tables.
        using (var lbx = LbxFactory.Create("", 0u))
        {
            var dateTimeObj = (IDateTimeObj)lbx.AddNewObject(ObjectType.DateTime, Rectangle.Empty, true, true);
            var result = new List<KeyValuePair<int, string>>();

            // Ids are visited in the table's enumeration order, and the table's format strings
            // themselves are not used for display.
            foreach (var type in types.Values)
            {
                var str = mode == DateTimeMode.Date
                    ? dateTimeObj.GetDateString(type, dt.Year, dt.Month, dt.Day)
                    : dateTimeObj.GetTimeString(type, dt.Hour, dt.Minute);

                // OS ids get a "* " prefix; time id 0, for instance, shows as "* " followed by its
                // rendered sample time, while other ids get no prefix.
                var numberMark = osFormatIds.Contains(type) ? "* " : "";
                // The id becomes the key, so a selection maps straight back to a format id.
                result.Add(new KeyValuePair<int, string>(type, numberMark + str));
            }
            return result;
        }
    }

    /// <summary>
    /// Selects which dictionary GetCurrentLangeuage matches the current culture against.
    /// </summary>
    enum LanguageType
    {
        UI,
        Content,
    }
}
