/*
 * Mutable content record filled by deserializing a content-list reply with case-insensitive names;
 * callers see it only through IContentData's getters.
 */
namespace LibEscloud
{
    internal class ContentData : IContentData
    {
        public string ContentId { get; set; }
        public string DisplayName { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Version { get; set; }
        public string ReleaseDate { get; set; }
        public string PaperId { get; set; }
        public string UsagePicUrl { get; set; }
        public string PaperModelNum { get; set; }
        public string Note { get; set; }
    }
}
