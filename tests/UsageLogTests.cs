/*
 * Drives the usage-log library end to end against a local LogServer. Records go in through
 * IBfPlatformLib and are read back from the server's store, where each upload is a gzip file of
 * one JSON object per line, filed under the client id. The tests check the common and terminal
 * fields added to every record, that a staged record waits in the ready folder until the next
 * upload, that nothing is written or sent without permission, and that a record which could not be
 * sent stays encrypted in ready and goes out with the next write.
 */
using System.Globalization;
using System.IO.Compression;
using BfLogger;
using BfPlatformLib;
using Newtonsoft.Json;
using Servers;
using Xunit;

// 001 keeps its state in statics and fixes the log file and server address at first use, so these tests
// share one log folder and one log server, and each sends under its own client id.
public class UsageLogTests : IClassFixture<UsageLogTests.Host>
{
    /// <summary>
    /// Created once and shared by every test in the class. Its temp folder holds both the library's
    /// data folder and the server's store, under "server".
    /// </summary>
    public sealed class Host : IDisposable
    {
        public readonly string Dir = Directory.CreateTempSubdirectory().FullName;
        public readonly LogServer Server;

        public Host() => Server = new LogServer(Path.Combine(Dir, "server"));

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    private readonly Host _host;
    private readonly IBfPlatformLib _lib = new BfPlatformLibrary();
    /// <summary>
    /// A fresh id per test keeps each test's uploads in its own store folder, which is the only
    /// folder Uploaded reads.
    /// </summary>
    private readonly string _clientId = Guid.NewGuid().ToString();

    public UsageLogTests(Host host)
    {
        _host = host;
        // What a failed test left unsent would go out with the next test's upload.
        if (Directory.Exists(ReadyDir)) Directory.Delete(ReadyDir, true);
        // As LoggerService (005) sets it up: rotate after every line, keep unsent files 72 hours.
        _lib.Initialize(_clientId, 1, 72, "LMWinApp_PTE6", "6.1.0", "1.00", host.Server.BaseUrl, host.Dir);
        // Permission is set again for every test because one test turns it off and the library's
        // state outlives each test instance.
        _lib.SetPermission(true);
    }

    /// <summary>
    /// This is where the library keeps files waiting to be sent, under the data folder given to
    /// Initialize.
    /// </summary>
    private string ReadyDir => Path.Combine(_host.Dir, "VendorApps", "BfLog", "ready");

    private string[] Unsent => Directory.Exists(ReadyDir) ? Directory.GetFiles(ReadyDir) : [];

    /// <summary>
    /// Each .gz file is decompressed and split into lines, and each non-empty line is parsed as a
    /// flat string-to-string object. A missing folder means nothing has arrived yet.
    /// </summary>
    private List<Dictionary<string, string>> Uploaded()
    {
        var dir = Path.Combine(_host.Server.StoreDir, _clientId);
        if (!Directory.Exists(dir)) return new();
        return Directory.GetFiles(dir, "*.gz").SelectMany(f =>
        {
            using var reader = new StreamReader(new GZipStream(File.OpenRead(f), CompressionMode.Decompress));
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(JsonConvert.DeserializeObject<Dictionary<string, string>>).ToList();
        }).ToList();
    }

    [Fact]
    public async Task WriteLog_UploadsTheRecordWithCommonAndTerminalValues()
    {
        await _lib.WriteLog(new Dictionary<string, string> { ["print.copies"] = "2" });

        var record = Assert.Single(Uploaded());
        Assert.Equal("2", record["print.copies"]);
        Assert.Equal("LMWinApp_PTE6", record["common.appId"]);
        Assert.Equal("1.00", record["common.logVersion"]);
        var loggedAt = DateTime.ParseExact(record["common.loggedAt"], "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        // loggedAt is written in UTC; the one-minute window allows for the time between the write
        // and this check.
        Assert.InRange(loggedAt, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        // trackId must parse as a GUID and, apart from letter case, equal its standard hyphenated
        // form.
        Assert.Equal(record["common.trackId"].ToUpperInvariant(), Guid.Parse(record["common.trackId"]).ToString().ToUpperInvariant());
        Assert.Equal("127.0.0.1", record["common.terminal.ipAddress"]);
        Assert.Equal(_clientId, record["common.terminal.clientId"]);
        Assert.Equal("Windows", record["common.terminal.os"]);
        // The version is three dot-separated numbers, like the major, minor and build that
        // RtlGetVersion fills in.
        Assert.Matches(@"^\d+\.\d+\.\d+$", record["common.terminal.osVersion"]);
        Assert.Empty(Unsent);
    }

    [Fact]
    public async Task StageLog_WaitsInReadyAndGoesWithTheNextRotation()
    {
        await _lib.StageLog(new Dictionary<string, string> { ["db.edit"] = "import" }, "database");
        Assert.Empty(Uploaded());
        // Staging files the record in ready under the given category as a name prefix, without
        // sending it.
        Assert.Single(Unsent, f => Path.GetFileName(f).StartsWith("database."));

        // The firmware log's call: the override replaces the common app id.
        await _lib.WriteLog(new Dictionary<string, string> { ["firm.version"] = "1.2" },
            new Dictionary<string, string> { ["common.appId"] = "ES_Firm" });

        var records = Uploaded();
        Assert.Equal("import", Assert.Single(records, r => r.ContainsKey("db.edit"))["db.edit"]);
        Assert.Equal("ES_Firm", Assert.Single(records, r => r.ContainsKey("firm.version"))["common.appId"]);
        Assert.Empty(Unsent);
    }

    [Fact]
    public async Task WithoutPermission_NothingIsWrittenOrSent()
    {
        _lib.SetPermission(false);
        await _lib.WriteLog(new Dictionary<string, string> { ["print.copies"] = "1" });
        await _lib.StageLog(new Dictionary<string, string> { ["db.edit"] = "edit" }, "database");
        // ForceUpload also sends nothing while permission is off.
        await _lib.ForceUpload();

        Assert.Empty(Uploaded());
        Assert.Empty(Unsent);
    }

    [Fact]
    public async Task UnreachableServer_LeavesTheRecordEncryptedInReadyForTheNextRotation()
    {
        // Stop and Start keep the same base address, so the library's fixed server address stays
        // valid. The finally restarts it for the tests that share the server, even if the write
        // throws.
        _host.Server.Stop();
        try
        {
            await _lib.WriteLog(new Dictionary<string, string> { ["print.copies"] = "3" });
        }
        finally
        {
            _host.Server.Start();
        }
        await AssertKeptEncryptedThenSentWithTheNext("3");
    }

    [Fact]
    public async Task FailedUpload_LeavesTheRecordEncryptedInReadyForTheNextRotation()
    {
        // The server cannot store under this client id while a file takes the place of its folder.
        var blocker = Path.Combine(_host.Server.StoreDir, _clientId);
        // The store folder may not exist yet, and it must exist before the blocking file can be
        // placed in it.
        Directory.CreateDirectory(_host.Server.StoreDir);
        File.WriteAllText(blocker, "");
        await _lib.WriteLog(new Dictionary<string, string> { ["print.copies"] = "4" });
        File.Delete(blocker);
        await AssertKeptEncryptedThenSentWithTheNext("4");
    }

    private async Task AssertKeptEncryptedThenSentWithTheNext(string copies)
    {
        Assert.Empty(Uploaded());
        var kept = Assert.Single(Unsent);
        // The raw key name is absent from the kept file, so its content is not plain JSON.
        Assert.DoesNotContain("print.copies", File.ReadAllText(kept));

        await _lib.WriteLog(new Dictionary<string, string> { ["print.copies"] = "5" });

        // Sorting makes the check independent of the order in which the two records were uploaded.
        Assert.Equal(new[] { copies, "5" }, Uploaded().Select(r => r["print.copies"]).Order());
        Assert.Empty(Unsent);
    }
}
