/*
 * Persists one object of T as JSON at a fixed file path, for subclasses that may override the
 * serializer options. Serialize and Deserialize catch every exception and report failure as false
 * or default instead of throwing.
 */
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace PrinoRa.Wpf.Model;

public abstract class JsonSerializerBase<T> where T : class
{
    private readonly string _filepath;

    protected JsonSerializerBase(string filepath)
    {
        _filepath = filepath;
    }

    protected bool Serialize(T t)
    {

        try
        {
            var jsonData = JsonSerializer.Serialize(t, GetJsonSerializerOption());

            // Replaces the whole file content on each save.
            File.WriteAllText(_filepath, jsonData);
        }
        catch
        {
            return false;
        }

        return true;
    }

    protected T? Deserialize()
    {
        T? result;
        try
        {
            using var reader = new FileStream(_filepath, FileMode.Open);
            // Waits synchronously on the async read; a missing file or bad JSON ends in the catch
            // and returns null.
            result = JsonSerializer.DeserializeAsync<T>(reader, GetJsonSerializerOption()).Result;
        }
        catch
        {
            return default;
        }

        return result;
    }
    protected virtual JsonSerializerOptions GetJsonSerializerOption() =>
        new()
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
        };
}
