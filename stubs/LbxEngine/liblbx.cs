// Stands in for the native label engine's liblbx layer: the engine start-up and shut-down with its
// four named locks (Initialization), and the transfer service type 002's TransferService wraps.
namespace liblbx
{
    public class ITransferService { }

    public static class Initialization
    {
        /// <summary>Language, application name and font folder the engine was started with.</summary>
        public static string Language { get; private set; }
        public static string Application { get; private set; }
        public static string FontDirectory { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static object Ipc { get; private set; }
        public static object PrintSdk { get; private set; }
        public static object ModelInfo { get; private set; }
        public static object DataMigration { get; private set; }

        public static bool Initialize(string language, string application, string fontDirectory)
        {
            Language = language;
            Application = application;
            FontDirectory = fontDirectory;
            IsInitialized = true;
            return IsInitialized;
        }

        public static void Uninitialize()
        {
            IsInitialized = false;
        }

        public static void InitializeCriticalSection_Ipc() { Ipc = new object(); }
        public static void InitializeCriticalSection_PrintSdk() { PrintSdk = new object(); }
        public static void InitializeCriticalSection_ModelInfo() { ModelInfo = new object(); }
        public static void InitializeCriticalSection_DataMigration() { DataMigration = new object(); }
        public static void DestroyCriticalSection_Ipc() { Ipc = null; }
        public static void DestroyCriticalSection_PrintSdk() { PrintSdk = null; }
        public static void DestroyCriticalSection_ModelInfo() { ModelInfo = null; }
        public static void DestroyCriticalSection_DataMigration() { DataMigration = null; }
    }
}
