/*
 * Builds and sends one multipart/form-data POST. The request holds text fields gathered with
 * AddText and a single file set with SetFile, which is sent as a gzip part. UploadManager fills it
 * in, calls SendAsync with its shared HttpClient and reads only the returned status code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BfLogger;

namespace BfPlatformLib
{
    public class FileUploadHttpClient
    {
        private string _fileKey;
        private string _filePath;
        private readonly string _url;

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        internal FileUploadHttpClient(string url)
        {
            _url = url;
        }

        /// <summary>
        /// Setting the same name twice keeps the last value.
        /// </summary>
        internal void AddText(string name, string value) => _texts[name] = value;

        /// <summary>
        /// Only one file is sent; a second call replaces the first.
        /// </summary>
        internal void SetFile(string key, string filePath)
        {
            _fileKey = key;
            _filePath = filePath;
        }

        internal async Task<HttpStatusCode> SendAsync(HttpClient httpClient)
        {
            // マルチパートnボーダリング文字列(半角英数 1-70文字)
            var boundary = $"{BfConstParam.CODE_REPLACEMENT_FOR_BOUNDARY}" + System.Environment.TickCount;
            // Built before the try, so a failure to read the file throws to the caller before
            // anything is sent.
            HttpContent content = CreateMultipartContent(boundary);
            HttpStatusCode statusCode;
            try
            {
                var message = new HttpRequestMessage(HttpMethod.Post, _url)
                {
                    Content = content
                };

                // Asks the server to close the connection after this request.
                message.Headers.Add("Connection", "close");
                var httpResp = await httpClient.SendAsync(message).ConfigureAwait(false);
                statusCode = httpResp.StatusCode;
            }
            finally
            {
                // Disposing the content frees the file bytes; exceptions from SendAsync still
                // propagate to the caller.
                content?.Dispose();
            }

            return statusCode;
        }

        private HttpContent CreateMultipartContent(string boundary)
        {
            var content = new MultipartFormDataContent(boundary);

            foreach (var (textContent, name) in CreateTextContent())
            {
                // Removes the default text/plain content type, so each text part carries only its
                // Content-Disposition.
                textContent.Headers.ContentType = null;
                content.Add(textContent, $"\"{name}\"");
            }

            content.Add(CreateFileContent());
            return content;
        }

        private IEnumerable<(HttpContent, string)> CreateTextContent() =>
            _texts.Select(e => (new StringContent(e.Value ?? "") as HttpContent, e.Key));

        private HttpContent CreateFileContent()
        {
            // The part's headers are set here; MultipartFormDataContent writes them after its
            // boundary line.
            var fileContent = new ByteArrayContent(System.IO.File.ReadAllBytes(_filePath));
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = $"\"{_fileKey}\"",
                FileName = $"\"{System.IO.Path.GetFileName(_filePath)}\""
            };
            // The part is labelled gzip; UploadManager passes an archive it built with GZipStream.
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/gzip");
            return fileContent;
        }
    }
}
