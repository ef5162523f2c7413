/*
 * Read-only view of one category entry, with every value kept as a deserialized string.
 */
namespace LibEscloud
{
    public interface ICategoryData
    {
        string CategoryId { get; }
        string LangId { get; }
        string CategoryName { get; }
        string DisplayName { get; }
        string ThumbnailUrl { get; }
        string ReleaseDate { get; }
        string ContentReleaseDate { get; }
    }
}
