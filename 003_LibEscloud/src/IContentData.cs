/*
 * Read-only view of one content entry from a content list; every field stays a raw string,
 * including Version and ReleaseDate.
 */
using System;

namespace LibEscloud
{
    public interface IContentData
    {
        string ContentId { get; }
        string DisplayName { get; }
        string ThumbnailUrl { get; }
        string Version { get; }
        string ReleaseDate { get; }
        string PaperId { get; }
        string UsagePicUrl { get; }
        string PaperModelNum { get; }
        string Note { get; }
    }
}
