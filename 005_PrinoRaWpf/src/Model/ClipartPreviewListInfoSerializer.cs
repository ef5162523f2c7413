/*
 * Loads a saved clipart preview list from a JSON file when constructed and exposes its version,
 * language, category names and rebuilt previews. Save writes new data and then reloads the file,
 * so those properties match what was written.
 */
using System.Collections.Generic;
using PrinoRa.Wpf.Model.DisplayModel;

namespace PrinoRa.Wpf.Model;

public class ClipartPreviewListInfoSerializer : JsonSerializerBase<ClipartPreviewListInfo>
{
    private ClipartPreviewListInfo? _info;

    public string? Version => _info?.AppVersionWhenCreated;
    public string? LanguageCode => _info?.LanguageCodeWhenCreated;

    public ClipartPreviewListInfoSerializer(string filepath) : base(filepath)
    {
        _info = Deserialize();
    }

    public List<string>? ClipartCategoryNames => _info?.ClipartCategoryNameList;
    public List<string>? SymbolCategoryNames => _info?.SymbolCategoryNameList;
    /// <summary>
    /// Calls Export on every read, so each access builds a fresh list of preview objects.
    /// </summary>
    public List<ClipartCategoryPreviews>? PreviewsList => _info?.Export();

    public bool Save(string appVersion, string languageCode, List<string> clipartCategoryNames, List<string> symbolCategoryNames, List<ClipartCategoryPreviews> list)
    {
        var info = ClipartPreviewListInfo.Import(list);
        info.AppVersionWhenCreated = appVersion;
        info.LanguageCodeWhenCreated = languageCode;
        info.ClipartCategoryNameList = clipartCategoryNames;
        info.SymbolCategoryNameList = symbolCategoryNames;
        var isSucceed = Serialize(info);
        if (isSucceed)
        {
            // Reloads only on success; after a failed write the properties still show the earlier
            // file's contents.
            _info = Deserialize();
        }
        return isSucceed;
    }
}
