/*
 * Content-list reply; any ErrorCode but "E000000" yields null from the service.
 */
using System.Collections.Generic;

namespace LibEscloud
{
    internal class GetContentListResponse
    {
        public string ErrorCode { get; set; }
        public List<ContentData> List { get; set; }
    }
}
