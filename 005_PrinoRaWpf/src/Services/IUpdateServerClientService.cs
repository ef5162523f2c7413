/*
 * Contract that fetches LatestInfo entries from the update server client library asynchronously,
 * taking a cancellation token.
 */
using UpdateServerClientLibrary;

namespace PrinoRa.Wpf.Services;

public interface IUpdateServerClientService
{
    /// <summary>
    /// ラベル等の最新情報をすべて取得する
    /// </summary>
    Task<List<LatestInfo>> GetLatestInfoListAsync(CancellationToken ct);
}
