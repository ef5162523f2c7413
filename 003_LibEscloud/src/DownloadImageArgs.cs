/*
 * Immutable inputs for an image download: the given address is rewritten for the access mode, and
 * the reply is saved into the directory, which is created if missing.
 */
using System;

namespace LibEscloud
{
    public class DownloadImageArgs
    {
        public Uri RequestUri { get; }
        public string DestinationDirectoryPath { get; }
        public AccessMode AccessMode { get; }
        public DownloadImageArgs(Uri requestUri, string destinationDirectoryPath, AccessMode accessMode = LibEscloud.AccessMode.Normal)
        {
            RequestUri = requestUri;
            DestinationDirectoryPath = destinationDirectoryPath;
            AccessMode = accessMode;
        }
    }
}
