/*
 * Tests that write a small tree of category and content files to a temporary folder, serve it with
 * TemplateServer, and drive EscloudService through an HttpClient whose handler points every
 * request at that server. xUnit builds a new instance for each test, so each test gets its own
 * data folder, server and destination path, and Dispose removes them. The tests check parsed
 * category and content lists, downloaded images and templates, and that each failure case returns
 * null.
 */
using LibEscloud;
using Servers;
using Xunit;

// 003 as 005's EscloudDataDownloader calls it, against the template server on 127.0.0.1. The request
// URIs keep the generator's host; the HttpClient's handler sends them to the local server.
public class TemplateCloudTests : IDisposable
{
    private readonly string _data = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Only a path: nothing creates this folder here, which is why Dispose checks that it exists
    /// first.
    /// </summary>
    private readonly string _dest = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly TemplateServer _server;
    private readonly EscloudService _service;

    public TemplateCloudTests()
    {
        // The tests expect the folder names C1, X1 and X2 to come back as the category and content
        // ids.
        Write("C1/category.json", """{"contentType":"Template","langId":"JPN","paperType":"Label","market":"PT-HomeOffice","categoryName":"office","displayName":"Office"}""");
        Write("C1/thumbnail.png", "png-c1");
        Write("C1/t.png", "png-t");
        Write("C1/X1/content.json", """{"displayName":"Name tag","version":"2","paperId":"261","paperModelNum":"Roll-62x29","note":"n"}""");
        Write("C1/X1/thumbnail.png", "png-x1");
        Write("C1/X1/tmpl one.lbx", "lbx-x1");
        // This fileName holds a slash, which the last test relies on to make the save fail.
        Write("C1/X2/content.json", """{"fileName":"a/b.lbx"}""");
        Write("C1/X2/b.lbx", "lbx-x2");
        _server = new TemplateServer(_data);
        // The service gets this handler, so every request reaches the local server whatever host
        // its URI names.
        _service = new EscloudService(new HttpClient(new ToServer(_server.BaseAddress)), new RequestUriGenerator());
    }

    public void Dispose()
    {
        // The server is disposed before the data folder is deleted.
        _server.Dispose();
        Directory.Delete(_data, true);
        if (Directory.Exists(_dest)) Directory.Delete(_dest, true);
    }

    private void Write(string path, string text)
    {
        // Needed for nested paths such as C1/X1/content.json; an existing folder is left as it is.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_data, path)));
        File.WriteAllText(Path.Combine(_data, path), text);
    }

    /// <summary>
    /// Returns the path of the saved file, which the tests read back; AccessMode.Normal unless a
    /// test passes another mode.
    /// </summary>
    private Task<string> Image(string url, AccessMode mode = AccessMode.Normal) => _service.DownloadImageAsync(new DownloadImageArgs(new Uri(url), _dest, mode));

    [Fact]
    public async Task CategoriesContentsAndThumbnails()
    {
        var categories = await _service.GetCategoryListAsync(new GetCategoryListArgs(ContentType.Template, LangId.JPN, LangId.ENG, PaperType.Label, Market.PT_HomeOffice, ServerType.Public));
        var category = Assert.Single(categories);
        Assert.Equal(("C1", "office", "JPN"), (category.CategoryId, category.CategoryName, category.LangId));

        var contents = await _service.GetContentListAsync(new GetContentListArgs("C1", ContentType.Template, LangId.JPN, PaperType.Label, Market.PT_HomeOffice, ServerType.Public));
        Assert.Equal(new[] { "X1", "X2" }, contents.Select(c => c.ContentId));
        // X1's content.json has no field for UsagePicUrl, and the test expects null for it.
        Assert.Equal(("Name tag", "2", "261", "Roll-62x29", null), (contents[0].DisplayName, contents[0].Version, contents[0].PaperId, contents[0].PaperModelNum, contents[0].UsagePicUrl));

        // The thumbnail URLs come from the lists above and are sent through the same handler.
        Assert.Equal("png-c1", File.ReadAllText(await Image(category.ThumbnailUrl)));
        Assert.Equal("png-x1", File.ReadAllText(await Image(contents[0].ThumbnailUrl)));
    }

    [Fact]
    public async Task DownloadContent_SavesUnderDecodedFileName()
    {
        var path = await _service.DownloadContentAsync(new DownloadContentArgs("X1", _dest, ServerType.Public));
        // The file name on the server has a space, and the saved path must keep it.
        Assert.Equal(Path.Combine(_dest, "tmpl one.lbx"), path);
        Assert.Equal("lbx-x1", File.ReadAllText(path));
    }

    [Fact]
    public async Task Failures_GiveNull()
    {
        // errorCode other than E000000: a category the server does not have.
        Assert.Null(await _service.GetContentListAsync(new GetContentListArgs("C9", ContentType.Template, LangId.JPN, PaperType.Label, Market.PT_HomeOffice, ServerType.Public)));
        // non-2xx: a missing image.
        Assert.Null(await Image(new Uri(_server.BaseAddress, "C1/none.png").ToString()));
        // A download with no file name: the error body of an unknown content.
        Assert.Null(await _service.DownloadContentAsync(new DownloadContentArgs("X9", _dest, ServerType.Public)));
    }

    [Fact]
    public async Task ImageUrls_WithAccessFlagOrShort_AreDownloaded()
    {
        // A flag on a URL with no query starts the query; it must not become part of the path.
        Assert.Equal("png-c1", File.ReadAllText(await Image(new Uri(_server.BaseAddress, "C1/thumbnail.png").ToString(), AccessMode.Limited)));
        // Shorter than the flag text.
        Assert.Equal("png-t", File.ReadAllText(await Image("http://h/C1/t.png", AccessMode.Limited)));
    }

    [Fact]
    public async Task DownloadContent_FileNotWritten_GivesNull()
    {
        // "a%2Fb.lbx" decodes to a path in a folder that does not exist.
        Assert.Null(await _service.DownloadContentAsync(new DownloadContentArgs("X2", _dest, ServerType.Public)));
    }

    private sealed class ToServer(Uri server) : DelegatingHandler(new HttpClientHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
            return base.SendAsync(request, ct);
        }
    }
}
