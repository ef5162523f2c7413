/*
 * Builds service request addresses by formatting a base template, chosen by server type and filled
 * with "dlc", then appending a query template filled from the argument object and ending in an
 * access-mode flag or nothing. Image addresses take another route: a flag already at the very end
 * is cut off and the requested one is reattached. Each access mode maps to at most one flag, so a
 * built address carries one flag or none.
 */
using System;

namespace LibEscloud
{
    public class RequestUriGenerator : IRequestUriGenerator
    {
        /// <summary>
        /// {0} takes the service segment, and every method here fills it with "dlc".
        /// </summary>
        private static readonly string BaseUriPublic = "https://contents.example/es-contents/{0}/v11/bilsvc/";
        private static readonly string BaseUriPrivate = "https://qas-contents.example/es-contents/{0}/v11/bilsvc/";
        /// <summary>
        /// {5} is the access-mode flag, placed after market because it begins with "&amp;".
        /// </summary>
        private static readonly string GetCategoryListUriBody = "categoryList?contentType={0}&langId={1}&defaultLangId={2}&paperType={3}&market={4}{5}";
        private static readonly string GetContentListUriBody = "contentList?categoryId={0}&contentType={1}&langId={2}&paperType={3}&market={4}{5}";
        private static readonly string DownloadContentUriBody = "content?id={0}{1}";
        /// <summary>
        /// Both flags begin with "&amp;", so they assume a query already exists.
        /// </summary>
        private static readonly string LimitedModeUriBody = "&limitedMode=biladmin";
        private static readonly string TestModeUriBody = "&testMode=biladmin";

        public Uri GenerateGetCategoryListUri(GetCategoryListArgs args)
        {
            var baseUri = string.Format(GetBaseUri(args.ServerType), "dlc");
            var uriBody = GetCategoryListUriBody;
            // Order must match placeholders {0} to {5}; e.g. Template with Limited yields
            // "categoryList?contentType=Template&...&market=EU&limitedMode=biladmin".
            var parameters = new [] {
                args.ContentType.ToString(),
                args.LangId.ToString(),
                args.DefaultLangId.ToString(),
                args.PaperType.ToString(),
                args.Market.ToString().Replace("PT_", "PT-"),
                GetAccessModeUriBody(args.AccessMode),
            };

            return new Uri(baseUri + string.Format(uriBody, parameters));
        }

        public Uri GenerateGetContentListUri(GetContentListArgs args)
        {
            var baseUri = string.Format(GetBaseUri(args.ServerType), "dlc");
            var uriBody = GetContentListUriBody;
            var parameters = new [] {
                args.CategoryId.ToString(),
                args.ContentType.ToString(),
                args.LangId.ToString(),
                args.PaperType.ToString(),
                args.Market.ToString().Replace("PT_", "PT-"),
                GetAccessModeUriBody(args.AccessMode),
            };
 
            return new Uri(baseUri + string.Format(uriBody, parameters));
        }

        public Uri GenerateDownloadContentUri(DownloadContentArgs args)
        {
            // E.g. id "A1" with Normal yields a path ending in "content?id=A1" with no flag.
            return new Uri(string.Format(GetBaseUri(args.ServerType), "dlc") + string.Format(DownloadContentUriBody, args.ContentId, GetAccessModeUriBody(args.AccessMode)));
        }

        public Uri GenerateDownloadImageUri(Uri imageUri, AccessMode accessMode)
        {
            // Strips a trailing limited flag first, then a trailing test flag, so the address
            // holds neither before the requested flag is added.
            var (baseUri, accessModeStr) = SeparateAccessMode(imageUri.OriginalString, LimitedModeUriBody);

            if (accessModeStr == null)
            {
                (baseUri, accessModeStr) = SeparateAccessMode(imageUri.OriginalString, TestModeUriBody);
            }

            // A URL without a query takes the flag as its query ("?" in place of the leading "&").
            var separator = baseUri.Contains('?') ? "" : "?";
            // E.g. "img.png?x=1&testMode=biladmin" with Limited loses its test flag, keeps the
            // empty separator, and becomes "img.png?x=1&limitedMode=biladmin"; "img.png" with Test
            // becomes "img.png?testMode=biladmin". An undefined mode returns the input address
            // unchanged.
            return accessMode switch
            {
                AccessMode.Limited => new Uri(baseUri + separator + LimitedModeUriBody.Substring(separator.Length)),
                AccessMode.Test => new Uri(baseUri + separator + TestModeUriBody.Substring(separator.Length)),
                AccessMode.Normal => new Uri(baseUri),
                _ => imageUri,
            };
        }

        /// <summary>
        /// Any value other than Private falls back to the public template.
        /// </summary>
        private string GetBaseUri(ServerType serverType)
        {
            return serverType switch
            {
                ServerType.Public => BaseUriPublic,
                ServerType.Private => BaseUriPrivate,
                _ => BaseUriPublic,
            };
        }

        /// <summary>
        /// Normal and any undefined value add nothing.
        /// </summary>
        private string GetAccessModeUriBody(AccessMode accessMode)
        {
            return accessMode switch
            {
                AccessMode.Limited => LimitedModeUriBody,
                AccessMode.Test => TestModeUriBody,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Returns the address minus the suffix and the suffix, or the address and null.
        /// </summary>
        private (string, string) SeparateAccessMode(string targetUrl, string targetUriBody)
        {
            // Matches only the exact tail; e.g. "a?b&testMode=biladmin" with the test flag gives
            // ("a?b", the flag).
            var targetUrlBodyLength = targetUriBody.Length;
            // An address shorter than the suffix cannot end with it, and Substring would throw on
            // a negative length.
            if (targetUrl.Length < targetUrlBodyLength)
            {
                return (targetUrl, null);
            }
            var urlWithoutAccessMode = targetUrl.Substring(0, targetUrl.Length - targetUrlBodyLength);
            // URLの後方から、BodyのLength文字数分を取得
            var urlTail = targetUrl.Substring(targetUrl.Length - targetUriBody.Length, targetUriBody.Length);
            
            // String inequality is ordinal and case-sensitive, so "&TestMode=biladmin" is not
            // stripped.
            if (urlTail != targetUriBody)
            {
                return (targetUrl, null);
            }
            
            return (urlWithoutAccessMode, urlTail);
        }
    }
}
