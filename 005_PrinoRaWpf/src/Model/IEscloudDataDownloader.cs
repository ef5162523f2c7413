/*
 * Contract for fetching category and content lists for a market and paper type, and downloading
 * content and its thumbnails or usage images into a given directory. Each download returns its
 * result as a string, and both a requested and a default language ID are exposed for the lists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LibEscloud;

namespace PrinoRa.Wpf.Model;

public interface IEscloudDataDownloader
{
    LangId RequestLangId { get; }

    LangId DefaultLangId { get; }

    Task<List<ICategoryData>> GetCategoryListAsync(Market market, PaperType paperType);

    Task<List<IContentData>> GetContentListAsync(string categoryId, LangId langId, Market market, PaperType paperType);

    Task<string> DownloadContentAsync(string contentId, string dstDirPath);

    Task<string> DownloadCategoryThumbnailAsync(Uri requestUri, string dstDirPath);

    Task<string> DownloadContentThumbnailAsync(Uri requestUri, string dstDirPath);

    Task<string> DownloadContentUsageImageAsync(Uri requestUri, string dstDirPath);
}
