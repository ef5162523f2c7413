/*
 * Sends each request body to the update server as an XML POST and turns the reply into the
 * matching response type. The four public methods differ only in target path and in whether a
 * token is passed. All of them funnel into one generic PostAsync that serializes, posts, checks
 * the status and deserializes. Failures come out as UsclException, with a code chosen by exception
 * kind.
 */
using System.Net;
using System.Text;

namespace UpdateServerClientLibrary
{
    /// <summary>アップデートサーバーと通信を行うサービス</summary>
    public class UpdateServerService : IUpdateServerService
    {
        private static readonly string baseUrl = "https://firmverup.vendor.example/KNE_ES_UPDATE_SSL/es_update.asmx";
        /// <summary>
        /// Static initializers run in source order, so baseUrl must stay above these two; if it
        /// were moved below, it would still be null here and both paths would lose their prefix.
        /// </summary>
        private static readonly string verCheckUrl = $"{baseUrl}/verCheck";
        private static readonly string fileUpdateUrl = $"{baseUrl}/fileUpdate";

        /// <summary>
        /// Supplied by the caller and never disposed here; its BaseAddress, if set, changes where
        /// requests go.
        /// </summary>
        private readonly HttpClient _client;

        /// <summary>コンストラクタ</summary>
        /// <param name="client">HTTP クライアントインスタンス</param>
        public UpdateServerService(HttpClient client)
        {
            _client = client;
        }

        /// <inheritdoc />
        public async Task<Xml.VerCheckResponseXmlBody> PostVerCheckAsync(Xml.VerCheckRequestXmlBody requestBody)
        {
            return await PostAsync<Xml.VerCheckResponseXmlBody, Xml.VerCheckRequestXmlBody>(requestBody, verCheckUrl).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<Xml.VerCheckResponseXmlBody> PostVerCheckAsync(Xml.VerCheckRequestXmlBody requestBody, CancellationToken ct)
        {
            return await PostAsync<Xml.VerCheckResponseXmlBody, Xml.VerCheckRequestXmlBody>(requestBody, verCheckUrl, ct).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<Xml.FileUpdateResponseXmlBody> PostFileUpdateAsync(Xml.FileUpdateRequestXmlBody requestBody)
        {
            return await PostAsync<Xml.FileUpdateResponseXmlBody, Xml.FileUpdateRequestXmlBody>(requestBody, fileUpdateUrl).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<Xml.FileUpdateResponseXmlBody> PostFileUpdateAsync(Xml.FileUpdateRequestXmlBody requestBody, CancellationToken ct)
        {
            return await PostAsync<Xml.FileUpdateResponseXmlBody, Xml.FileUpdateRequestXmlBody>(requestBody, fileUpdateUrl, ct).ConfigureAwait(false);
        }

        private async Task<ResponseBody> PostAsync<ResponseBody, RequestBody>(RequestBody requestBody, string url)
            where ResponseBody : Xml.XmlBodyBase
            where RequestBody : Xml.XmlBodyBase
        {
            using CancellationTokenSource cts = new();
            // This token source is never cancelled, so the call ends only by completion, failure
            // or the HttpClient's own timeout.
            return await PostAsync<ResponseBody, RequestBody>(requestBody, url, cts.Token).ConfigureAwait(false);
        }

        private async Task<ResponseBody> PostAsync<ResponseBody, RequestBody>(RequestBody requestBody, string url, CancellationToken ct)
            where ResponseBody : Xml.XmlBodyBase
            where RequestBody : Xml.XmlBodyBase
        {
            // The ServerError thrown inside is rethrown as is; HttpRequestException maps to
            // NetworkUnconnected, OperationCanceledException (which HttpClient also raises on
            // timeout) maps to Canceled, and XML parse errors fall to InternalError.
            try
            {
                ct.ThrowIfCancellationRequested();

                using StringContent content = new(Xml.XmlBodyBase.Serialize(requestBody), Encoding.UTF8, "text/xml");
                // A BaseAddress the caller's configuration sets on the client takes the place of the
                // scheme, host and port of baseUrl; the path stays.
                Uri uri = _client.BaseAddress == null ? new Uri(url) : new Uri(_client.BaseAddress, new Uri(url).AbsolutePath);
                using HttpResponseMessage response = await _client.PostAsync(uri, content, ct).ConfigureAwait(false);
                // Only 200 counts as success; any other status, including other 2xx codes, becomes
                // ServerError with the status name in the message, e.g. "HttpStatusCode is
                // NotFound.".
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return Xml.XmlBodyBase.Deserialize<ResponseBody>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
                else
                {
                    throw new UsclException($"HttpStatusCode is {response.StatusCode.ToString()}.", UsclErrorCode.ServerError);
                }
            }
            catch (UsclException) { throw; }
            catch (HttpRequestException ex) { throw new UsclException(string.Empty, ex, UsclErrorCode.NetworkUnconnected); }
            catch (OperationCanceledException ex) { throw new UsclException(string.Empty, ex, UsclErrorCode.Canceled); }
            catch (Exception ex) { throw new UsclException(string.Empty, ex, UsclErrorCode.InternalError); }
        }
    }
}
