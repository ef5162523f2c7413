/*
 * Runs the update client against a local UpdateServer and checks how each queried id and version
 * maps to a result. An older version gets an installer URL resolved against the server's base
 * address, the current version is supported with no URL, and an id the server does not list is
 * unsupported. It also checks that a server with no data, a cancelled token and a stopped server
 * each surface as UsclException, each with its own error code.
 */
using Servers;
using UpdateServerClientLibrary;
using Xunit;

public class UpdateCheckTests
{
    // As UpdateAppService calls it, with the client's BaseAddress pointing at the local server.
    private static Task<List<LatestInfo>> Check(Uri server, CancellationToken ct, params List<GetLatestInfoParam.SoftInfo> soft) =>
        new UpdateServerClient(new UpdateServerService(new HttpClient { BaseAddress = server }))
            .GetLatestInfoListAsync(new GetLatestInfoParam("Brother PT-E560BT", "ALL_ALL", false, soft), ct);

    [Fact]
    public async Task NewerVersionGivesInstallerUrl_UnlistedIdIsUnsupported()
    {
        using var server = new UpdateServer();
        var ret = await Check(server.BaseAddress, default, new("PP-PTEDIT6", "6.1.0.0"), new("PP-OTHER", "1.0.0.0"));

        // Comparing tuples checks all three fields in one assertion; results are read by index in
        // the order the ids were sent.
        Assert.Equal(("PP-PTEDIT6", true, new Uri(server.BaseAddress, "download/setup.exe").ToString()), (ret[0].Id, ret[0].IsSupported, ret[0].Url));
        Assert.Equal(("PP-OTHER", false, (string)null), (ret[1].Id, ret[1].IsSupported, ret[1].Url));
    }

    [Fact]
    public async Task LatestVersionIsSupportedWithoutUrl()
    {
        using var server = new UpdateServer();
        var ret = await Check(server.BaseAddress, default, new GetLatestInfoParam.SoftInfo("PP-PTEDIT6", "6.2.0.0"));

        Assert.True(ret[0].IsSupported);
        Assert.Null(ret[0].Url);
    }

    [Fact]
    public async Task FailuresMapToErrorCodes()
    {
        var soft = new GetLatestInfoParam.SoftInfo("PP-PTEDIT6", "6.1.0.0");
        // The data folder is a fresh GUID path that does not exist, so the server has nothing to
        // answer from, and the check must report ServerError.
        using var noData = new UpdateServer(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        Assert.Equal(UsclErrorCode.ServerError, (await Assert.ThrowsAsync<UsclException>(() => Check(noData.BaseAddress, default, soft))).ErrCode);

        using var cts = new CancellationTokenSource();
        // The token is cancelled before the call, so Canceled is expected here instead of the
        // ServerError the same server gives above.
        cts.Cancel();
        Assert.Equal(UsclErrorCode.Canceled, (await Assert.ThrowsAsync<UsclException>(() => Check(noData.BaseAddress, cts.Token, soft))).ErrCode);

        // Disposing stops the server while its address is still known, so the next request cannot
        // connect and must map to NetworkUnconnected.
        noData.Dispose();
        Assert.Equal(UsclErrorCode.NetworkUnconnected, (await Assert.ThrowsAsync<UsclException>(() => Check(noData.BaseAddress, default, soft))).ErrCode);
    }
}
