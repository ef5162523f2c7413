/*
 * Holds a server type as a plain string that can be set after construction.
 */
namespace LibEscloud
{
    internal class EscloudSettings
    {
        public string ServerType { get; set; }
    }
}
