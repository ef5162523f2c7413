/*
 * Builds the request address for each service call; the image form instead rewrites an existing
 * address for the chosen access mode.
 */
using System;

namespace LibEscloud
{
    public interface IRequestUriGenerator
    {
        Uri GenerateGetCategoryListUri(GetCategoryListArgs args);
        Uri GenerateGetContentListUri(GetContentListArgs args);
        Uri GenerateDownloadContentUri(DownloadContentArgs args);
        Uri GenerateDownloadImageUri(Uri imageUri, AccessMode accessMode);
    }
}
