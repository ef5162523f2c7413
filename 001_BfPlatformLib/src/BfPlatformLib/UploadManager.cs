/*
 * Talks to the log server. IsConnectiveAsync pings the server and keeps the response body in
 * IpAddr. UploadAsync gzips the given files into one archive, substitutes IpAddr for the IP
 * address placeholder in each line, and posts the archive through FileUploadHttpClient. The
 * HttpClient, base URL, file list and address live in static fields that are set on first use.
 * When no ping has returned a body, the address is written as Unknown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BfLogger;
using Newtonsoft.Json;

namespace BfPlatformLib
{
    public class UploadManager
    {
        private static string Url;
        
        private static string[] LogFiles;

        private static string IpAddr;

        private static HttpClient HttpClient;

        private static HttpClient GetHttpClient()
        {
            // Created once with the proxy current at that moment; with UseProxy true and a null
            // Proxy, HttpClientHandler uses the default system proxy.
            HttpClient ??= new HttpClient(new HttpClientHandler
            {
                Proxy = InternalBfPlatformLibrary.Proxy,
                UseProxy = true
            });

            return HttpClient;
        }

        public static async Task<bool> IsConnectiveAsync()
        {
            InitUrl();

            var httpClient = GetHttpClient();

            try
            {
                // The ping URL is the base URL plus ping/; any exception, including a network
                // failure, yields false.
                using var message = new HttpRequestMessage(HttpMethod.Get, Url + "ping/");
                message.Headers.Add("Connection", "Keep-Alive");
                using var httpResponse = await httpClient.SendAsync(message);
                using var sr = new StreamReader(httpResponse.Content.ReadAsStream(), Encoding.UTF8);
                // The body is stored even when the status is not OK.
                IpAddr = sr.ReadToEnd();
                return httpResponse.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void InitUrl()
        {
            // Url is fixed on first use, so a later change to ServerBaseUrl is not picked up.
            Url = string.IsNullOrEmpty(Url) ? InternalBfPlatformLibrary.ServerBaseUrl : Url;
        }

        public static async Task<bool> UploadAsync(string clientId, string[] files)
        {
            string gz = "";

            try
            {
                InitUrl();

                LogFiles = files;

                // Returns null for an empty list, which ends the upload as failed.
                gz = CompressTargetFiles();

                if (string.IsNullOrEmpty(gz)) return false;

                var fileUploadHttpClient = new FileUploadHttpClient(Url + "file/");
                fileUploadHttpClient.AddText(BfConstParam.FILE_UPLOAD_INTERFACE_PARAM_CLIENT_ID, clientId);
                fileUploadHttpClient.SetFile(BfConstParam.FILE_UPLOAD_INTERFACE_PARAM_FILE, gz);
                var statusCode = await fileUploadHttpClient.SendAsync(GetHttpClient()).ConfigureAwait(false);
                // Only 200 counts as success; CurrentLogController then deletes the ready folder.
                if (statusCode.Equals(HttpStatusCode.OK))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The archive is deleted whether or not the upload succeeded.
                if (!string.IsNullOrEmpty(gz)) File.Delete(gz);
            }
        }

        private static string CompressTargetFiles()
        {
            string gzFile;
            if (LogFiles.Length > 0)
            {
                // The archive is named after the first file plus a UTC timestamp and .gz, so it is
                // written inside ready next to the logs.
                gzFile = LogFiles[0] + DateTime.UtcNow.ToString(".yyyyMMddHHmmssfff") +
                         ".gz";
            }
            else
            {
                return null;
            }

            using (Stream destination = new FileStream(gzFile, FileMode.Create))
            using (var gz = new GZipStream(destination, CompressionMode.Compress))
            {
                // All files go into one gzip stream, concatenated in the order given.
                foreach (var file in LogFiles)
                {
                    AddFile(gz, file);
                }

                return gzFile;
            }
        }

        private static void AddFile(GZipStream gz, string file)
        {
            using (var sr = new StreamReader(file, Encoding.UTF8))
            {
                using (var buffer = new MemoryStream())
                using (var sw = new StreamWriter(buffer))
                {
                    // バッファのサイズは可変であるため、1024bytesずつ固定で読み込みながらCompressorに流し込む
                    byte[] lbBuffer = new byte[1024];
                    int liActual = 0;

                    // An empty ping body is replaced with the literal Unknown before substitution.
                    if (string.IsNullOrEmpty(IpAddr))
                    {
                        IpAddr = BfConstParam.CODE_REPLACEMENT_FOR_ADD_UNKNOWN_IPADDRESS_WHEN_LOAD;
                    }

                    string line;
                    // Reading continues to the end of the file; blank lines are kept.
                    while ((line = sr.ReadLine()) != null)
                    {
                        // StreamWriter.WriteLine uses the platform newline, so lines are
                        // re-terminated rather than kept as "\r\n".
                        // The address is escaped, as it is pasted inside a JSON string.
                        sw.WriteLine(line.Replace(BfConstParam.CODE_REPLACEMENT_FOR_IPADDRESS, JsonConvert.ToString(IpAddr)[1..^1]));
                        sw.Flush();
                        // Rewinds so that the line just written can be copied from the start of
                        // the buffer into the gzip stream in 1024-byte chunks.
                        buffer.Position = 0;
                        while ((liActual = buffer.Read(lbBuffer, 0, lbBuffer.Length)) > 0)
                        {
                            // Compress データ
                            gz.Write(lbBuffer, 0, liActual);
                        }

                        // 次行を読むためにバッファを可変長で初期化する
                        ClearBuffer(buffer);
                    }
                }
            }
        }

        private static void ClearBuffer(MemoryStream buffer)
        {
            buffer.Position = 0;
            // Truncating drops the previous line's bytes, so each pass copies only the current
            // line.
            buffer.SetLength(0);
        }
    }
}
