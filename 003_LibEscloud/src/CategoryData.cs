/*
 * Mutable category record that JSON deserialization fills from a category-list reply, matching
 * names case-insensitively, then hands out as ICategoryData.
 */
using System.Text.Json.Serialization;

namespace LibEscloud
{
    internal class CategoryData : ICategoryData
    {
        public string CategoryId { get; set; }
        public string LangId { get; set; }
        public string CategoryName { get; set; }
        public string DisplayName { get; set; }
        public string ThumbnailUrl { get; set; }
        public string ReleaseDate { get; set; }
        public string ContentReleaseDate { get; set; }
    }
}
