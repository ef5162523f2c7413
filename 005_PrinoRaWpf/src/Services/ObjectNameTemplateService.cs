/*
 * Loads object name templates from a JSON file once at construction and serves them from memory.
 * The file maps type keys to template lists. LoadTemplates keeps only the supported keys, drops
 * null entries and entries without an object name or description, and drops types whose list ends
 * up empty. A missing, unreadable or malformed file gives an empty map, so GetTemplates then
 * returns the shared empty list instead of failing.
 */
using System.Collections.Generic;

using System.IO;

using System.Security;

using System.Text.Json;

using PrinoRa.Wpf.Model;



namespace PrinoRa.Wpf.Services;



/// <summary>

/// オブジェクト名テンプレート情報を取扱うクラス

/// </summary>

public class ObjectNameTemplateService : IObjectNameTemplateService

{

    /// <summary>

    /// オブジェクト名テンプレート定義ファイル名

    /// </summary>

    public const string FileName = "object-name-templates.json";


    /// <summary>
    /// The ordinal comparer makes keys case-sensitive, so a key written "text" does not match
    /// "Text" and its entry is skipped.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, PtObjectType> SupportedObjectTypeKeys =

        new Dictionary<string, PtObjectType>(StringComparer.Ordinal)

        {

            ["Text"] = PtObjectType.Text,

            ["DateTime"] = PtObjectType.DateTime,

            ["Barcode"] = PtObjectType.Barcode,

        };



    /// <summary>
    /// GetTemplates returns this shared empty list for types with no templates, so callers never
    /// get null.
    /// </summary>
    private static readonly IReadOnlyList<ObjectNameTemplate> EmptyTemplates = Array.Empty<ObjectNameTemplate>();



    // コンストラクタで読み込んだテンプレートはアプリケーション(呼び出し元)が存続する間固定であるため、

    // 読み込んではインメモリに保持したInfoを返す。

    private readonly IReadOnlyDictionary<PtObjectType, IReadOnlyList<ObjectNameTemplate>> _templates;



    /// <summary>
    /// When AppLocation is null, the path becomes just the file name and is resolved against the
    /// current directory.
    /// </summary>
    public ObjectNameTemplateService(IAssemblyInfoService assemblyInfoService)

        : this(Path.Combine(assemblyInfoService.AppLocation ?? string.Empty, FileName))

    {

        // 通常使用時のファイルパスはアプリケーション配置場所をもとに決めるが、

        // テストでは存在しないファイルパスを指定するなど別の手段を用いることが困難であることからコンストラクタインジェクトパターンにしている

    }



    public ObjectNameTemplateService(string filePath)

    {

        _templates = LoadTemplates(filePath);

    }



    /// <summary>

    /// 指定されたオブジェクト種類に対応するオブジェクト名テンプレート定義を返す

    /// </summary>

    /// <param name="objectType">オブジェクト種類</param>

    /// <returns>要素の並びは定義ファイル記載の順序が反映される</returns>

    public IReadOnlyList<ObjectNameTemplate> GetTemplates(PtObjectType objectType)

    {

        return _templates.TryGetValue(objectType, out var templates) ? templates : EmptyTemplates;

    }



    /// <summary>

    /// オブジェクト名テンプレート定義として利用できる全体の定義を返す

    /// </summary>

    /// <returns>定義ファイル内に記載された順番で取得される</returns>

    public IReadOnlyDictionary<PtObjectType, IReadOnlyList<ObjectNameTemplate>> GetAllTemplates()

    {

        return _templates;

    }


    private static IReadOnlyDictionary<PtObjectType, IReadOnlyList<ObjectNameTemplate>> LoadTemplates(string filePath)

    {

        var templates = new Dictionary<PtObjectType, IReadOnlyList<ObjectNameTemplate>>();



        // A null or empty path and a missing file both give an empty map rather than an error.
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))

        {

            return templates;

        }



        var raw = ParseFile(filePath);

        if (raw == null)

        {

            return templates;

        }



        foreach (var kv in raw)

        {

            // Null lists and unknown type names are skipped, so one bad key does not stop the rest
            // of the file from loading.
            if (kv.Value is null || !SupportedObjectTypeKeys.TryGetValue(kv.Key, out var objectType))

            {

                continue;

            }



            // Filtering keeps file order; for example, three entries where the second has no
            // Description give a two-item list of the first and third.
            var list = kv.Value

                .Where(t => t is not null && !string.IsNullOrEmpty(t.ObjectName) && !string.IsNullOrEmpty(t.Description))

                .ToList();



            // Only non-empty lists are stored, so GetAllTemplates never holds a type with zero
            // templates.
            if (list.Count > 0)

            {

                templates[objectType] = list;

            }

        }



        return templates;

    }



    /// <summary>

    /// ファイルを読み込んでDeserializeする

    /// </summary>

    private static Dictionary<string, List<ObjectNameTemplate>>? ParseFile(string filePath)

    {

        try

        {

            var json = File.ReadAllText(filePath);

            // Comments and trailing commas are accepted, so a hand-edited file still parses.
            var options = new JsonSerializerOptions

            {

                ReadCommentHandling = JsonCommentHandling.Skip,

                AllowTrailingCommas = true,

            };

            // A file whose whole content is the JSON literal null deserializes to null, which the
            // caller treats the same as a read failure.
            return JsonSerializer.Deserialize<Dictionary<string, List<ObjectNameTemplate>>>(json, options);

        }

        catch (Exception ex) when (ex is IOException

            || ex is UnauthorizedAccessException

            || ex is SecurityException

            || ex is NotSupportedException

            || ex is JsonException)

        {

            // Only the listed I/O, permission, format and JSON errors are caught, and each becomes
            // null, which LoadTemplates turns into an empty map.
            return null;

        }

    }


}
