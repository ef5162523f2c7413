using System.Net.Http;
using PrinoRa.Wpf.Util;
using PrinoRa.Wpf.Model.Serialize;
using PrinoRa.Wpf.Resources.Text;
using Microsoft.Extensions.Logging;
using Prism.DryIoc;


namespace PrinoRa.Wpf.Model.AsyncModels
{
    public class PrinterReprintLogDataGetter
    {
        private string _requestId = string.Empty;
        private printerInstructSendReprintLog? _data;

        public async void Get(IProgress<string> progressHandler)
        {
            DateTimeOffset last = new DateTimeOffset(2001, 1, 1, 0, 0, 0, TimeSpan.FromMilliseconds(0));
            int count = 0;
            do
            {
                count++;
                _requestId = "";
                _data = null;
                var client = App.Container.Resolve<HttpClient>();
                if (client is null)
                {
                    return;
                }
                var log = App.Container.Resolve<ILogger<App>>();
                if (log is null)
                {
                    return;
                }

                client.Timeout = Timeout.InfiniteTimeSpan;
                var accessToken = string.Empty;
                var cors = CustomHttpClientHandler.GetRequiredCorsInfo();

                Dictionary<string, string> queryParameters = new Dictionary<string, string>();
                if (!last.IsLocalDateTimeMinValue())
                {
                    queryParameters.Add("f_reportedAt", last.ToUnixTimeMilliseconds().ToString());
                }

#if DEBUG
                var request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri("https://api.reprint.example/test/instructions/v2?cl=PTeyesT"),
                    Content = new StringContent($"{{\"qualifier\":\"xsoftapp:dget\", \"kind\" : 2, \"body\" : {{ \"f_reported\":0{BuildQuery(queryParameters)}}}}}"),
                };
#else
                var request = new HttpRequestMessage()
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri("https://api.reprint.example/test/instructions/v2?cl=PTeyesP"),
                    Content = new StringContent($"{{\"qualifier\":\"xsoftapp:dget\", \"kind\" : 2, \"body\" : {{ \"f_reported\":0{BuildQuery(queryParameters)}}}}}"),
                };
#endif
                CustomHttpClientHandler.UpdateRequestMessageHeader(cors, request, accessToken);

                log.LogTrace("送信前");
                string content;
                try
                {
                    var response = await client.SendAsync(request);
                    log.LogTrace("送信後");
                    content = await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException ex)
                {
                    log.LogError(ex, "送信に失敗しました。");
                    return;
                }
                var arr = PrinterReprintLogGetterParser.Parse(content);
                if (arr is null)
                {
                    log.LogTrace("取得に失敗しました。");
                    return;
                }
                var dataList = arr.OrderBy(x => x.dateTimeOffset).ToList();
                if (dataList.Count > 0)
                {
                    _data = dataList.First();
                    _requestId = _data.RequestId;
                    DateTimeOffset offset = new DateTimeOffset();
                    if (long.TryParse(_data.ReportedDateTimeOffset, out var offsetValue))
                    {
                        offset = DateTimeOffset.FromUnixTimeSeconds(offsetValue);
                    }
                    last = offset;
                }
                else
                {
                    break;
                }
                if (count >= 5)
                {
                    break;
                }
            }
            while (NeedNextData());
        }

        private bool NeedNextData()
        {
            if (_data is null ||
                _data.RequestId == string.Empty ||
                _data.Id == string.Empty)
            {
                return false;
            }
            return true;
        }

        private string BuildQuery(Dictionary<string, string> queryParameters)
        {
            if (queryParameters.Count == 0)
            {
                return "";
            }

            var query = string.Join(", ", queryParameters.Select(kvp => $"\"{Uri.EscapeDataString(kvp.Key)}\": \"{Uri.EscapeDataString(kvp.Value)}\""));
            return ", " + query;
        }

        private string BuildUrlQuery(Dictionary<string, string> queryParameters)
        {
            return string.Concat(queryParameters.Select(kvp => $"&{Uri.EscapeDataString(kvp.Key)}={Uri.EscapeDataString(kvp.Value)}"));
        }

        public async void Set(IProgress<string> progressHandler)
        {
            if (_requestId is null || _requestId == string.Empty)
            {
                return;
            }

            if (_data is null ||
                _data.RequestId == string.Empty ||
                _data.Id == string.Empty)
            {
                return;
            }
            var client = App.Container.Resolve<HttpClient>();
            if (client is null)
            {
                return;
            }

            client.Timeout = Timeout.InfiniteTimeSpan;
            var accessToken = string.Empty;
            var cors = CustomHttpClientHandler.GetRequiredCorsInfo();
#if DEBUG
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Put,
                RequestUri = new Uri("https://api.reprint.example/test/instructions/v2?cl=PTeyesT"),
                Content = new StringContent($"{{\"qualifier\":\"xsoftapp:stat\", \"kind\" : 2, \"body\" : {{\"i_id\":\"{_data.Id}\", \"status\":1}}}}"),
            };
#else
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Put,
                RequestUri = new Uri("https://api.reprint.example/test/instructions/v2?cl=PTeyesP"),
                Content = new StringContent($"{{\"qualifier\":\"xsoftapp:stat\", \"kind\" : 2, \"body\" : {{\"i_id\":\"{_data.Id}\", \"status\":1}}}}"),
            };
#endif
            CustomHttpClientHandler.UpdateRequestMessageHeader(cors, request, accessToken);
                                
            string content;
            try
            {
                var response = await client.SendAsync(request);
                content = await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException)
            {
                return;
            }
            var result = PrinterReprintLogSetterParser.Parse(content);
            if (result is false)
            {
                return;
            }
        }

        public async void Find(Dictionary<string, string> param, IProgress<List<string?>> progressHandler)
        {
            var client = App.Container.Resolve<HttpClient>();
            if (client is null)
            {
                progressHandler.Report(new List<string?>());
                return;
            }

            client.Timeout = Timeout.InfiniteTimeSpan;

            var accessToken = string.Empty;
            var cors = CustomHttpClientHandler.GetRequiredCorsInfo();
#if DEBUG
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(@"https://api.reprint.example/test/instructions/v2?cl=PTeyesT" + BuildUrlQuery(param)),
        };
#else
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(@"https://api.reprint.example/test/instructions/v2?cl=PTeyesP" + BuildUrlQuery(param)),
            };
#endif
            CustomHttpClientHandler.UpdateRequestMessageHeader(cors, request, accessToken);

            string content;
            try
            {
                var response = await client.SendAsync(request);
                content = await response.Content.ReadAsStringAsync();
            }
            catch (HttpRequestException)
            {
                progressHandler.Report(new List<string?>());
                return;
            }
            var dataList = PrinterReprintLogGetterParser.Parse(content);
            if (dataList is null)
            {
                progressHandler.Report(new List<string?>());
                return;
            }
            if (dataList.Count == 0)
            {
                progressHandler.Report(new List<string?>());
                return;
            }
            var data = dataList.First();
            progressHandler.Report(new List<string?>() { data.Id, data.ProductNumber });
        }
    }
}
