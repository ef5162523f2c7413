/*
 * Saves and loads an EscloudData object as indented JSON under a per-language, content-type,
 * paper-type and market folder below the roaming application-data directory. Load falls back to a
 * default language when the requested language has no file and reports which one it used through
 * `loadedLangId`. Save and Load report I/O or JSON failures as false or null instead of throwing.
 * Both go through GetStorageDirPath, which creates the folder if it is missing, so even a failed
 * lookup leaves empty directories behind.
 */
using LibEscloud;
using System;
using System.IO;
using System.Text.Json;

namespace PrinoRa.Wpf.Model;

public class EscloudDataStorage : IEscloudDataStorage
{
    private const string StorageDirFormat = @"Contoso\P-touchEditor6\DownloadContent\{0}\{1}\{2}\{3}";
    private const string StorageFileName = "EscloudData.json";

    public bool Save(EscloudData escloudData, LangId langId, ContentType contentType, PaperType paperType, Market market)
    {
        try
        {
            string path = GetStorageFilePath(langId, contentType, paperType, market);
            var options = new JsonSerializerOptions() { WriteIndented = true };
            string jsonString = JsonSerializer.Serialize(escloudData, options);
            using StreamWriter writer = new StreamWriter(path, false);
            writer.WriteLine(jsonString);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public EscloudData? Load(LangId langId, LangId defaultLangId, ContentType contentType, PaperType paperType, Market market, out LangId loadedLangId)
    {
        // The requested language is reported by default and is changed only when the fallback path
        // is taken.
        loadedLangId = langId;
        try
        {
            string path = GetStorageFilePath(langId, contentType, paperType, market);
            if (!File.Exists(path))
            {
                // If the fallback file is also missing, the out value stays `defaultLangId` even
                // though null is returned.
                loadedLangId = defaultLangId;
                path = GetStorageFilePath(defaultLangId, contentType, paperType, market);
                if (!File.Exists(path))
                {
                    return null;
                }
            }
            using StreamReader reader = new StreamReader(path);
            string jsonString = reader.ReadToEnd();

            var options = new JsonSerializerOptions() { WriteIndented = true };
            return JsonSerializer.Deserialize<EscloudData>(jsonString, options);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public string GetStorageDirPath(LangId langId, ContentType contentType, PaperType paperType, Market market)
    {
        string path;
        path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        // Underscores after the PT prefix become hyphens in the folder name, so a market value
        // named like PT_X maps to a folder named PT-X.
        path = Path.Combine(path, string.Format(StorageDirFormat, langId, contentType, paperType, market.ToString().Replace("PT_", "PT-") ));
        // Directory creation is a side effect of merely computing the path, and it happens for
        // loads as well as saves.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return path;
    }
    private string GetStorageFilePath(LangId langId, ContentType contentType, PaperType paperType, Market market)
    {
        string path = Path.Combine(GetStorageDirPath(langId, contentType, paperType, market), StorageFileName);
        return path;
    }
}
