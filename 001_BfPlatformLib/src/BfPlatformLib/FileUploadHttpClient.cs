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
    /// <summary>
    /// Builds one multipart POST holding text fields plus a single file part.
    /// </summary>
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

        internal void AddText(string name, string value) => _texts[name] = value;

        internal void SetFile(string key, string filePath)
        {
            _fileKey = key;
            _filePath = filePath;
        }

        internal async Task<HttpStatusCode> SendAsync(HttpClient httpClient)
        {
            // マルチパートnボーダリング文字列(半角英数 1-70文字)
            var boundary = $"{BfConstParam.CODE_REPLACEMENT_FOR_BOUNDARY}" + System.Environment.TickCount;
            HttpContent content = CreateMultipartContent(boundary);
            HttpStatusCode statusCode;
            try
            {
                var message = new HttpRequestMessage(HttpMethod.Post, _url)
                {
                    Content = content
                };

                // "Connection: close" so each upload uses its own connection.
                message.Headers.Add("Connection", "close");
                var httpResp = await httpClient.SendAsync(message).ConfigureAwait(false);
                statusCode = httpResp.StatusCode;
            }
            finally
            {
                // Content is disposed even when SendAsync throws; the exception still propagates
                // to the caller.
                content?.Dispose();
            }

            return statusCode;
        }

        private HttpContent CreateMultipartContent(string boundary)
        {
            var content = new MultipartFormDataContent(boundary);

            foreach (var (item1, item2) in CreateTextContent())
            {
                // Cleared so text parts carry no Content-Type header, only Content-Disposition.
                item1.Headers.ContentType = null;
                // The name is quoted explicitly because MultipartFormDataContent writes it as
                // given.
                content.Add(item1, $"\"{item2}\"");
            }

            var fileContent = CreateFileContent(boundary);
            content.Add(fileContent);
            return content;
        }

        private IEnumerable<(HttpContent, string)> CreateTextContent() =>
            _texts.Select(e => (new StringContent(e.Value ?? "") as HttpContent, e.Key));

        private HttpContent CreateFileContent(string boundary)
        {
            var builder = new List<byte>();
            // The file part is built by hand with its own boundary line and headers inside the
            // body, then added as a further part.
            builder.AddRange(Encoding.UTF8.GetBytes($"--{boundary}\r\n" +
                                $"Content-Disposition: form-data; name=\"{_fileKey}\"; filename=\"{System.IO.Path.GetFileName(_filePath)}\"\r\n" +
                                $"Content-Type: application/gzip\r\n\r\n"));
            builder.AddRange(System.IO.File.ReadAllBytes(_filePath));
            return new ByteArrayContent(builder.ToArray());
        }
    }
}
