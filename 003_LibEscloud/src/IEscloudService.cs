/*
 * Contract for listing categories and contents and for downloading content or images; each
 * operation also has a form without a token, which EscloudService forwards with
 * CancellationToken.None. In that implementation every failure, cancellation included, comes back
 * as null rather than as an exception.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LibEscloud
{
    public interface IEscloudService
    {
        Task<List<ICategoryData>> GetCategoryListAsync(GetCategoryListArgs args);
        Task<List<ICategoryData>> GetCategoryListAsync(GetCategoryListArgs args, CancellationToken ct);
        Task<List<IContentData>> GetContentListAsync(GetContentListArgs args);
        Task<List<IContentData>> GetContentListAsync(GetContentListArgs args, CancellationToken ct);
        Task<string> DownloadContentAsync(DownloadContentArgs args);
        Task<string> DownloadContentAsync(DownloadContentArgs args, CancellationToken ct);
        Task<string> DownloadImageAsync(DownloadImageArgs args);
        Task<string> DownloadImageAsync(DownloadImageArgs args, CancellationToken ct);
    }
}
