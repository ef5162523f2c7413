/*
 * Loads one FramePreviewListInfo from a JSON file path when constructed and exposes its version,
 * language code, category ids and preview rows through read-only properties. The cached `_info` is
 * the state every getter reads, and each returns null while it is null. Save writes a fresh object
 * and then reloads from disk, so later reads match what was written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoRa.Wpf.Model;

namespace PrinoRa.Wpf.Model.DisplayModel;

public class FramePreviewListInfoSerializer : JsonSerializerBase<FramePreviewListInfo>
{
    private FramePreviewListInfo _info = null;
    public string Version => _info?.AppVersionWhenCreated;
    public string LanguageCode => _info?.LanguageCodeWhenCreated;

    public FramePreviewListInfoSerializer(string filepath) : base(filepath)
    {
        _info = Deserialize();
    }

    public List<FrameCategoryId> FrameCategoryNames
    {
        get
        {
            if (_info == null)
            {
                return null;
            }
            var list = new List<FrameCategoryId>();
            foreach (string name in _info.FrameCategoryNameList)
            {
                if (Enum.TryParse(name, out FrameCategoryId result))
                {
                    list.Add(result);
                }
                else
                {
                    // One unparsable name makes the whole result null rather than a shorter list,
                    // so callers get every category or none.
                    return null;
                }
            }
            return list;
        }
    }
    public List<FrameCategoryPreviews> PreviewsList => _info?.Export();

    public bool Save(string appVersion, string languageCode, List<FrameCategoryId>  frameCategoryIds, List<FrameCategoryPreviews> list)
    {
        FramePreviewListInfo info = FramePreviewListInfo.Import(list);
        info.AppVersionWhenCreated = appVersion;
        info.LanguageCodeWhenCreated = languageCode;
        info.FrameCategoryNameList = frameCategoryIds.Select(x => x.ToString()).ToList();
        bool result = Serialize(info);
        if (result)
        {
            // The cache is refreshed only after a successful write; on failure the previously
            // loaded data stays in place.
            _info = Deserialize();
        }
        return result;
    }
}
