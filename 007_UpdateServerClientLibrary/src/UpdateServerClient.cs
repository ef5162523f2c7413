/*
 * Turns a parameter object into one result per requested firmware, in two stages against the
 * injected service. A single version-check request tells which firmware ids the server knows for
 * the model. Then, one entry at a time in list order, each known id gets a file-update request
 * whose reply decides whether a download URL is returned. Every failure leaves the public methods
 * as a UsclException with an error code.
 */
namespace UpdateServerClientLibrary
{
    /// <summary>LatestInfo 取得時のアップデートサーバークライアント</summary>
    public class UpdateServerClient
    {
        private readonly IUpdateServerService _service;

        /// <summary>コンストラクタ</summary>
        /// <param name="service">サービスインスタンス</param>
        public UpdateServerClient(IUpdateServerService service)
        {
            _service = service;
        }

        /// <summary>LatestInfo 取得</summary>
        /// <param name="param">パラメータ</param>
        public async Task<List<LatestInfo>> GetLatestInfoListAsync(GetLatestInfoParam param)
        {
            using CancellationTokenSource cts = new();
            // This token source is never cancelled, so the call runs with cancellation effectively
            // off.
            return await GetLatestInfoListAsync(param, cts.Token).ConfigureAwait(false);
        }

        /// <summary>LatestInfo 取得</summary>
        /// <param name="param">パラメータ</param>
        /// <param name="ct">キャンセル用トークン</param>
        public async Task<List<LatestInfo>> GetLatestInfoListAsync(GetLatestInfoParam param, CancellationToken ct)
        {
            // A UsclException from the check or the service passes through, keeping codes such as
            // ServerError; cancellation becomes Canceled, and any other exception becomes
            // InternalError with the original kept as inner exception.
            try
            {
                ct.ThrowIfCancellationRequested();

                CheckParam(param);
                // One version-check call serves the whole list; its reply is shared by every
                // per-id lookup.
                Xml.VerCheckResponseXmlBody verCheckResponse = await _service.PostVerCheckAsync(GetVerCheckRequestXmlBody(param.ModelName, param.LangLocale, param.InspectMode), ct).ConfigureAwait(false);
                return await GetLatestInfoListAsync(param.ModelName, param.LangLocale, param.InspectMode, param.SoftInfoList, verCheckResponse, ct).ConfigureAwait(false);
            }
            catch (UsclException) { throw; }
            catch (OperationCanceledException ex) { throw new UsclException(string.Empty, ex, UsclErrorCode.Canceled); }
            catch (Exception ex) { throw new UsclException(string.Empty, ex, UsclErrorCode.InternalError); }
        }

        private void CheckParam(GetLatestInfoParam param)
        {
            // Rejects a null param, an empty model name or locale, or a null or empty list before
            // any request is sent.
            if (param == null || string.IsNullOrEmpty(param.ModelName) || string.IsNullOrEmpty(param.LangLocale) || param.SoftInfoList == null || param.SoftInfoList.Count == 0)
            { throw new UsclException("Invalid Parameter.", UsclErrorCode.InternalError); }
        }

        private async Task<List<LatestInfo>> GetLatestInfoListAsync(string modelName, string langLocale, bool inspectMode, List<GetLatestInfoParam.SoftInfo> infoList, Xml.VerCheckResponseXmlBody xml, CancellationToken ct)
        {
            List<LatestInfo> latestInfoList = [];
            foreach (GetLatestInfoParam.SoftInfo item in infoList)
            {
                // Checked before each entry, so a cancel mid-list throws and partial results are
                // dropped; results follow infoList order, duplicates included.
                ct.ThrowIfCancellationRequested();

                latestInfoList.Add(await GetLatestInfoAsync(modelName, langLocale, inspectMode, item.Id, item.Version, xml, ct).ConfigureAwait(false));
            }

            return latestInfoList;
        }

        private async Task<LatestInfo> GetLatestInfoAsync(string modelName, string langLocale, bool inspectMode, string id, string version, Xml.VerCheckResponseXmlBody xml, CancellationToken ct)
        {
            bool isSupported = false;
            string? url = null;

            // Only the first Model is searched, and ids compare ordinally; a missing RegistInfo,
            // no Model or no matching Firm leaves the id unsupported with no second request.
            Xml.VerCheckResponseXmlBody.FirmXml? firmXml = xml.RegistInfo?.ModelInfo.Models.FirstOrDefault()?.FirmInfo.Firms.FirstOrDefault(m => m.Id == id);
            if (firmXml != null)
            {
                Xml.FileUpdateResponseXmlBody fileUpdateResponse = await _service.PostFileUpdateAsync(GetFileUpdateRequestXmlBody(modelName, langLocale, inspectMode, id, version), ct).ConfigureAwait(false);
                isSupported = true;
                // Example: VersionCheck 0 returns Firm.Path as Url; any other value, say 1,
                // returns supported with a null Url.
                url = fileUpdateResponse.FirmUpdateInfo.VersionCheck == 0 ? fileUpdateResponse.FirmUpdateInfo.Firm.Path : null;
            }

            return new LatestInfo(id, isSupported, url);
        }

        /// <summary>
        /// Category, OS and Area go out as empty strings so their elements are still written; true
        /// becomes InspectMode 1, false becomes 0.
        /// </summary>
        private Xml.VerCheckRequestXmlBody GetVerCheckRequestXmlBody(string modelName, string langLocale, bool inspectMode)
        {
            return new Xml.VerCheckRequestXmlBody()
            {
                FirmUpdateToolInfo = new Xml.VerCheckRequestXmlBody.FirmUpdateToolInfoXml()
                {
                    FirmCategory = string.Empty,
                    Os = string.Empty,
                    Area = string.Empty,
                    InspectMode = inspectMode == true ? 1 : 0,
                },
                ModelInfo = new Xml.VerCheckRequestXmlBody.ModelInfoXml()
                {
                    Model = new Xml.VerCheckRequestXmlBody.ModelXml()
                    {
                        Name = modelName,
                        Spec = langLocale,
                    },
                },
            };
        }

        /// <summary>
        /// Same tool block as the version check, plus the device block: the model name fills both
        /// Name and Driver, Spec takes langLocale, id and version come from the current entry, and
        /// LogNo and NeedResponse are constants.
        /// </summary>
        private Xml.FileUpdateRequestXmlBody GetFileUpdateRequestXmlBody(string modelName, string langLocale, bool inspectMode, string id, string version)
        {
            return new Xml.FileUpdateRequestXmlBody()
            {
                FirmUpdateToolInfo = new Xml.FileUpdateRequestXmlBody.FirmUpdateToolInfoXml()
                {
                    FirmCategory = string.Empty,
                    Os = string.Empty,
                    Area = string.Empty,
                    InspectMode = inspectMode == true ? 1 : 0,
                },
                FirmUpdateInfo = new Xml.FileUpdateRequestXmlBody.FirmUpdateInfoXml()
                {
                    DriverCnt = string.Empty,
                    LogNo = 2,
                    NeedResponse = 1,
                    Model = new Xml.FileUpdateRequestXmlBody.ModelXml()
                    {
                        SelialNo = string.Empty,
                        Name = modelName,
                        Spec = langLocale,
                        Driver = modelName,
                        Firm = new Xml.FileUpdateRequestXmlBody.FirmXml()
                        {
                            Category = string.Empty,
                            Id = id,
                            Version = version,
                        },
                    },
                },
            };
        }
    }
}
