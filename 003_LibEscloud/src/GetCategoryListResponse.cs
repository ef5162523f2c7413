/*
 * Category-list reply; an ErrorCode other than "E000000" makes the service return null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LibEscloud
{
    internal class GetCategoryListResponse
    {
        public string ErrorCode { get; set; }
        public List<CategoryData> List { get; set; }
    }
}
