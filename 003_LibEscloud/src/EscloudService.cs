using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace LibEscloud
{
    /// <summary>
    /// Every public method swallows all exceptions, including cancellation, and returns null, so
    /// callers must treat null as the only failure signal.
    /// </summary>
    public class EscloudService : IEscloudService
    {
        private readonly HttpClient _httpClient;
        private readonly IRequestUriGenerator _uriGenerator;

        public EscloudService(HttpClient httpClient, IRequestUriGenerator uriGenerator)
        {
            _httpClient = httpClient;
            _uriGenerator = uriGenerator;
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns a list of all available template categories.
        /// </summary>
        /// <param name="args">The search condition.</param>
        /// <seealso cref="GetCategoryListArgs"/>
        public async Task<List<ICategoryData>> GetCategoryListAsync(GetCategoryListArgs args)
        {
            return await GetCategoryListAsync(args, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns a list of all available template categories.
        /// </summary>
        /// <param name="args">The search condition.</param>
        /// <param name="ct">A cancellation token that can be used to cancel the work.</param>
        /// <seealso cref="GetCategoryListArgs"/>
        public async Task<List<ICategoryData>> GetCategoryListAsync(GetCategoryListArgs args, System.Threading.CancellationToken ct)
        {
            // Any failure here, whether network, HTTP status, JSON or a non-success error code,
            // yields null rather than an exception.
            try
            {
                // The work runs on the thread pool, so URI building and response parsing never run
                // on the caller's context.
                return await Task.Run(async () =>
                {
                    var requestUri = _uriGenerator.GenerateGetCategoryListUri(args);
                    var httpResponse = await _httpClient.GetAsync(requestUri, ct).ConfigureAwait(false);

                    // The cancellation token is not passed on, so reading the response body cannot
                    // be cancelled once headers have arrived.
                    return await HandleGetCategoryListResponseAsync(httpResponse).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns a list of the contents in a template category.
        /// </summary>
        /// <param name="args">The search condition.</param>
        /// <seealso cref="GetContentListArgs"/>
        public async Task<List<IContentData>> GetContentListAsync(GetContentListArgs args)
        {
            return await GetContentListAsync(args, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns a list of the contents in a template category.
        /// </summary>
        /// <param name="args">The search condition.</param>
        /// <param name="ct">A cancellation token that can be used to cancel the work.</param>
        /// <seealso cref="GetContentListArgs"/>
        public async Task<List<IContentData>> GetContentListAsync(GetContentListArgs args, System.Threading.CancellationToken ct)
        {
            // A null return covers both transport failures and a server error code; an empty
            // category gives an empty list, not null.
            try
            {
                return await Task.Run(async () =>
                {
                    var requestUri = _uriGenerator.GenerateGetContentListUri(args);
                    var httpResponse = await _httpClient.GetAsync(requestUri, ct).ConfigureAwait(false);

                    return await HandleGetContentListResponseAsync(httpResponse).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns the actual path where the content is saved.
        /// </summary>
        /// <param name="args">Contents download conditions.</param>
        /// <seealso cref="DownloadContentArgs"/>
        public async Task<string> DownloadContentAsync(DownloadContentArgs args)
        {
            return await DownloadContentAsync(args, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns the actual path where the content is saved.
        /// </summary>
        /// <param name="args">Contents download conditions.</param>
        /// <param name="ct">A cancellation token that can be used to cancel the work.</param>
        /// <seealso cref="DownloadContentArgs"/>
        public async Task<string> DownloadContentAsync(DownloadContentArgs args, System.Threading.CancellationToken ct)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    // An unset ContentId still produces an address, ending in "id=" followed by
                    // any access-mode flag.
                    var requestUri = _uriGenerator.GenerateDownloadContentUri(args);
                    var httpResponse = await _httpClient.GetAsync(requestUri, ct).ConfigureAwait(false);

                    // A null return from the handler means the file was not saved; no exception
                    // reaches the caller.
                    return await HandleDownloadResponseAsync(httpResponse, args.DestinationDirectoryPath).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns the actual path where the image is saved.
        /// </summary>
        /// <param name="args">Image download conditions.</param>
        /// <seealso cref="DownloadImageArgs"/>
        public async Task<string> DownloadImageAsync(DownloadImageArgs args)
        {
            return await DownloadImageAsync(args, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Retrieves an asynchronous operation that returns the actual path where the image is saved.
        /// </summary>
        /// <param name="args">Image download conditions.</param>
        /// <param name="ct">A cancellation token that can be used to cancel the work.</param>
        /// <seealso cref="DownloadImageArgs"/>
        public async Task<string> DownloadImageAsync(DownloadImageArgs args, System.Threading.CancellationToken ct)
        {
            try
            {
                return await Task.Run(async () => {

                    // The image address is rewritten so its access-mode flag matches
                    // args.AccessMode before the request is sent.
                    var httpResponse = await _httpClient.GetAsync(_uriGenerator.GenerateDownloadImageUri(args.RequestUri, args.AccessMode), ct).ConfigureAwait(false);

                    return await HandleDownloadResponseAsync(httpResponse, args.DestinationDirectoryPath).ConfigureAwait(false);
                }).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<ICategoryData>> HandleGetCategoryListResponseAsync(HttpResponseMessage httpResponse)
        {
            // A non-2xx status throws here, and the public caller turns that into null.
            httpResponse.EnsureSuccessStatusCode();

            var resContent = await httpResponse.Content.ReadAsStringAsync();

            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            // Case-insensitive matching lets JSON keys such as "errorCode" and "list" bind to the
            // PascalCase properties.
            var getCategoryListResponse = JsonSerializer.Deserialize<GetCategoryListResponse>(resContent, options);

            // Only "E000000" counts as success; any other code, or a missing one, fails the whole
            // call.
            if (getCategoryListResponse.ErrorCode != "E000000")
            {
                throw new Exception();
            }

            // A response with no "list" key leaves List null, so Select throws and the caller
            // returns null.
            return getCategoryListResponse.List.Select(x => x as ICategoryData).ToList();
        }

        private async Task<List<IContentData>> HandleGetContentListResponseAsync(HttpResponseMessage httpResponse)
        {
            httpResponse.EnsureSuccessStatusCode();

            var resContent = await httpResponse.Content.ReadAsStringAsync();

            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            var getContentListResponse = JsonSerializer.Deserialize<GetContentListResponse>(resContent, options);

            if (getContentListResponse.ErrorCode != "E000000")
            {
                throw new Exception();
            }

            return getContentListResponse.List.Select(x => x as IContentData).ToList();
        }

        private async Task<string> HandleDownloadResponseAsync(HttpResponseMessage httpResponse, string destinationDirectoryPath)
        {
            try
            {
                httpResponse.EnsureSuccessStatusCode();

                // A body without Content-Disposition is read as a JSON error object and always
                // ends in failure.
                if (httpResponse.Content.Headers.ContentDisposition is not ContentDispositionHeaderValue contentDisposition)
                {
                    var rawContent = await httpResponse.Content.ReadAsStringAsync();
                    var errorResponse = JsonSerializer.Deserialize<Dictionary<string, string>>(rawContent);
                    // The error code is read but not carried out of this method; every outcome of
                    // this branch is null.
                    errorResponse.TryGetValue("errorCode", out var errorCode);
                    throw new Exception();
                }

                if (!Directory.Exists(destinationDirectoryPath))
                {
                    Directory.CreateDirectory(destinationDirectoryPath);
                }

                // Quotes are stripped before URL decoding, so "a%20b.pdf" (with quotes) is saved
                // as a b.pdf.
                var rawFileName = contentDisposition.FileName.Replace("\"", "");
                var fileName = HttpUtility.UrlDecode(rawFileName);
                var filePath = Path.Combine(destinationDirectoryPath, fileName);

                // The trailing separator stops a sibling folder such as "dl2" from passing as
                // being inside "dl".
                var baseFullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(destinationDirectoryPath)) + Path.DirectorySeparatorChar;
                // Rejects decoded names such as ..\x or absolute paths that would resolve outside
                // the destination folder.
                if (!Path.GetFullPath(filePath).StartsWith(baseFullPath, StringComparison.Ordinal))
                {
                    throw new Exception();
                }

                // The whole body is copied into the file; an existing file with the same name is
                // overwritten.
                using var stream = await httpResponse.Content.ReadAsStreamAsync();
                return SaveFile(filePath, stream);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the path on success, or null when the file could not be written.
        /// </summary>
        private string SaveFile(string filePath, Stream stream)
        {
            try
            {
                // FileMode.Create truncates any file already at this path.
                using var fileStream = new FileStream(filePath, FileMode.Create);
                stream.CopyTo(fileStream);
                return filePath;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
