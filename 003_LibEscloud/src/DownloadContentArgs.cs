/*
 * Immutable inputs for one content download: the id fills the id query value, the server type
 * picks the base address, and the directory receives the saved file; access mode defaults to
 * Normal, which adds no flag.
 */
namespace LibEscloud
{
    public class DownloadContentArgs
    {
        public string ContentId { get; }
        public string DestinationDirectoryPath { get; }
        public ServerType ServerType { get; }
        public AccessMode AccessMode { get; }
        public DownloadContentArgs(string contentId, string destinationDirectoryPath, ServerType serverType, AccessMode accessMode = LibEscloud.AccessMode.Normal)
        {
            ContentId = contentId;
            DestinationDirectoryPath = destinationDirectoryPath;
            ServerType = serverType;
            AccessMode = accessMode;
        }
    }
}
