// Stands in for the template-cloud server that 003_LibEscloud calls (categoryList, contentList,
// content, and the thumbnail/usage images the lists name). It answers on http://127.0.0.1:{free port}/
// from a folder it is given:
//   {root}/{categoryId}/category.json             {"contentType","langId","paperType","market",
//                                                  "categoryName","displayName","releaseDate","contentReleaseDate"}
//   {root}/{categoryId}/thumbnail.png             optional, named as the category's thumbnailUrl
//   {root}/{categoryId}/{contentId}/content.json  {"displayName","version","releaseDate","paperId",
//                                                  "paperModelNum","note"}, optional "fileName" (download name)
//   {root}/{categoryId}/{contentId}/thumbnail.png, usage.png   optional: thumbnailUrl, usagePicUrl
//   {root}/{categoryId}/{contentId}/<any other file>           the content itself
// Lists answer {"errorCode":"E000000","list":[...]} with string values only. The other error codes are
// this stand-in's own: E000001 a query parameter is missing, E000002 no such category or content.
// The access-mode flags (limitedMode, testMode) are accepted and not acted on.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Servers;

public sealed class TemplateServer : IDisposable
{
    private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
    private readonly HttpListener _listener = new();
    private readonly string _root;

    /// <summary>http://127.0.0.1:{port}/ — the image URLs in the lists start with it.</summary>
    public Uri BaseAddress { get; }

    public TemplateServer(string root)
    {
        _root = Path.GetFullPath(root);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        _listener.Prefixes.Add(BaseAddress.ToString());
        _listener.Start();
        _ = Task.Run(ListenAsync);
    }

    public void Dispose() => _listener.Close();

    private async Task ListenAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var query = context.Request.QueryString;
            var path = context.Request.Url!.AbsolutePath;
            if (context.Request.HttpMethod != "GET") response.StatusCode = 405;
            else if (path.EndsWith("/categoryList")) WriteJson(response, CategoryList(query));
            else if (path.EndsWith("/contentList")) WriteJson(response, ContentList(query));
            else if (path.EndsWith("/content")) Content(response, query["id"]);
            else Image(response, Uri.UnescapeDataString(path.TrimStart('/')));
        }
        catch (Exception)
        {
            response.StatusCode = 500;
        }
        response.Close();
    }

    private object CategoryList(System.Collections.Specialized.NameValueCollection query)
    {
        if (Missing(query, "contentType", "langId", "paperType", "market")) return Error("E000001");
        // Categories in the asked language, or else in the default language.
        var found = Categories(query).Where(c => c.Info.GetValueOrDefault("langId") == query["langId"]).ToList();
        if (found.Count == 0 && query["defaultLangId"] != null)
            found = Categories(query).Where(c => c.Info.GetValueOrDefault("langId") == query["defaultLangId"]).ToList();
        return Ok(found.Select(c => new Dictionary<string, string>
        {
            ["categoryId"] = c.Id, ["langId"] = c.Info.GetValueOrDefault("langId"),
            ["categoryName"] = c.Info.GetValueOrDefault("categoryName"), ["displayName"] = c.Info.GetValueOrDefault("displayName"),
            ["thumbnailUrl"] = ImageUrl(c.Id, "thumbnail.png"), ["releaseDate"] = c.Info.GetValueOrDefault("releaseDate"),
            ["contentReleaseDate"] = c.Info.GetValueOrDefault("contentReleaseDate"),
        }));
    }

    private object ContentList(System.Collections.Specialized.NameValueCollection query)
    {
        if (Missing(query, "categoryId", "contentType", "langId", "paperType", "market")) return Error("E000001");
        var category = Categories(query).FirstOrDefault(c => c.Id == query["categoryId"]);
        if (category.Id == null) return Error("E000002");
        return Ok(Directory.GetDirectories(Path.Combine(_root, category.Id)).Order()
            .Where(dir => File.Exists(Path.Combine(dir, "content.json")))
            .Select(dir =>
            {
                var id = Path.GetFileName(dir);
                var info = ReadInfo(Path.Combine(dir, "content.json"));
                return new Dictionary<string, string>
                {
                    ["contentId"] = id, ["displayName"] = info.GetValueOrDefault("displayName"),
                    ["thumbnailUrl"] = ImageUrl(category.Id + "/" + id, "thumbnail.png"), ["version"] = info.GetValueOrDefault("version"),
                    ["releaseDate"] = info.GetValueOrDefault("releaseDate"), ["paperId"] = info.GetValueOrDefault("paperId"),
                    ["usagePicUrl"] = ImageUrl(category.Id + "/" + id, "usage.png"),
                    ["paperModelNum"] = info.GetValueOrDefault("paperModelNum"), ["note"] = info.GetValueOrDefault("note"),
                };
            }));
    }

    private void Content(HttpListenerResponse response, string id)
    {
        var dir = id == null || id.IndexOfAny(new[] { '/', '\\' }) >= 0 || id.Contains("..") ? null
            : Directory.GetDirectories(_root).Select(c => Path.Combine(c, id)).FirstOrDefault(Directory.Exists);
        var file = dir == null ? null : Directory.GetFiles(dir).Order().FirstOrDefault(f =>
            Path.GetFileName(f) != "content.json" && !ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
        if (file == null)
        {
            // A failed download answers 200 with an error body and no Content-Disposition.
            WriteJson(response, Error(id == null ? "E000001" : "E000002"));
            return;
        }
        var name = ReadInfo(Path.Combine(dir, "content.json")).GetValueOrDefault("fileName") ?? Path.GetFileName(file);
        WriteFile(response, file, name, "application/octet-stream");
    }

    private void Image(HttpListenerResponse response, string relativePath)
    {
        var file = Path.GetFullPath(Path.Combine(_root, relativePath));
        if (!file.StartsWith(_root + Path.DirectorySeparatorChar) || !File.Exists(file)
            || !ImageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
        {
            response.StatusCode = 404;
            return;
        }
        // Named by its path ("C1/X1/thumbnail.png" as "C1_X1_thumbnail.png"): 005 keeps a category's
        // images and its contents' in one folder.
        WriteFile(response, file, relativePath.Replace('/', '_'), "image/" + Path.GetExtension(file).TrimStart('.'));
    }

    private IEnumerable<(string Id, Dictionary<string, string> Info)> Categories(System.Collections.Specialized.NameValueCollection query)
    {
        return Directory.GetDirectories(_root).Order()
            .Where(dir => File.Exists(Path.Combine(dir, "category.json")))
            .Select(dir => (Path.GetFileName(dir), ReadInfo(Path.Combine(dir, "category.json"))))
            .Where(c => new[] { "contentType", "paperType", "market" }.All(key => c.Item2.GetValueOrDefault(key) == query[key]));
    }

    private string ImageUrl(string folder, string fileName)
    {
        return File.Exists(Path.Combine(_root, folder, fileName)) ? new Uri(BaseAddress, folder + "/" + fileName).ToString() : null;
    }

    private static Dictionary<string, string> ReadInfo(string path) => JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));

    private static bool Missing(System.Collections.Specialized.NameValueCollection query, params string[] keys) => keys.Any(key => string.IsNullOrEmpty(query[key]));

    private static object Ok(IEnumerable<Dictionary<string, string>> list) => new Dictionary<string, object> { ["errorCode"] = "E000000", ["list"] = list.ToList() };

    private static object Error(string errorCode) => new Dictionary<string, object> { ["errorCode"] = errorCode };

    private static void WriteJson(HttpListenerResponse response, object body)
    {
        var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
        response.ContentType = "application/json; charset=utf-8";
        response.OutputStream.Write(bytes);
    }

    private static void WriteFile(HttpListenerResponse response, string file, string downloadName, string contentType)
    {
        // The name goes out URL-encoded in a quoted filename=, as the client decodes it.
        response.ContentType = contentType;
        response.AddHeader("Content-Disposition", $"attachment; filename=\"{Uri.EscapeDataString(downloadName)}\"");
        response.OutputStream.Write(File.ReadAllBytes(file));
    }
}
