using System.IO;
using System.Net.Http;

namespace PrinoRa.Wpf.Services
{
    /// <summary>
    /// Downloads one file over HTTP into a destination path, streaming it to disk and reporting
    /// progress. Cancelling the token ends the download with a TaskCanceledException.
    /// </summary>
    public class HttpClientDownloadService : IDisposable
    {
        private const int BufferSize = 8192;

        private readonly string _downloadUrl;
        private readonly string _destinationFilePath;
        private readonly CancellationToken _cancellationToken;
        private HttpClient _httpClient;

        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

        /// <summary>
        /// Raised after each block written; the last report has 100 as its percentage. The size
        /// and percentage are null when the server sends no length.
        /// </summary>
        public event ProgressChangedHandler ProgressChanged;

        public HttpClientDownloadService(string downloadUrl, string destinationFilePath, CancellationToken cancellationToken)
        {
            _downloadUrl = downloadUrl;
            _destinationFilePath = destinationFilePath;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// ダウンロードを開始する
        /// </summary>
        public async Task StartDownload()
        {
            _httpClient = new HttpClient();

            try
            {
                using var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead, _cancellationToken);
                response.EnsureSuccessStatusCode();
                var totalFileSize = response.Content.Headers.ContentLength;

                using var contentStream = await response.Content.ReadAsStreamAsync(_cancellationToken);
                await ProcessContentStream(totalFileSize, contentStream);
            }
            catch (OperationCanceledException e) when (e is not TaskCanceledException)
            {
                // Reads and writes cancel with OperationCanceledException; callers look for
                // TaskCanceledException only.
                throw new TaskCanceledException(e.Message, e, _cancellationToken);
            }
        }

        private async Task ProcessContentStream(long? totalFileSize, Stream contentStream)
        {
            var directory = Path.GetDirectoryName(_destinationFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            long totalBytesRead = 0L;
            var buffer = new byte[BufferSize];

            using (var fileStream = new FileStream(_destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, BufferSize, true))
            {
                int bytesRead;
                while ((bytesRead = await contentStream.ReadAsync(buffer.AsMemory(0, buffer.Length), _cancellationToken)) > 0)
                {
                    await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), _cancellationToken);
                    totalBytesRead += bytesRead;

                    // The 100 percent report is kept for the end, after the file is closed.
                    if (totalBytesRead != totalFileSize)
                    {
                        TriggerProgressChanged(totalFileSize, totalBytesRead);
                    }
                }
            }

            ProgressChanged?.Invoke(totalFileSize ?? totalBytesRead, totalBytesRead, 100);
        }

        private void TriggerProgressChanged(long? totalFileSize, long totalBytesRead)
        {
            double? progressPercentage = null;
            if (totalFileSize.HasValue && totalFileSize.Value > 0)
            {
                progressPercentage = (double)totalBytesRead / totalFileSize.Value * 100;
            }

            ProgressChanged?.Invoke(totalFileSize, totalBytesRead, progressPercentage);
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
