/*
 * Holds the logger's shared strings: the dictionary keys stamped on each entry, the form field
 * names of the upload request, and placeholder text that other classes substitute or build on.
 */
namespace BfLogger
{
    public static class BfConstParam
    {
#region Log Key List
        /// <summary>
        /// Keys are dotted names: common.* entries are filled by SystemValues.AddCommonValue and
        /// common.terminal.* entries by AddTerminalValue.
        /// </summary>
        public const string LOG_KEY_COMMON_APP_ID = "common.appId";
        public const string LOG_KEY_COMMON_APP_VERSION = "common.appVersion";
        public const string LOG_KEY_COMMON_LOGGED_AT = "common.loggedAt";
        public const string LOG_KEY_COMMON_LOG_VERSION = "common.logVersion";
        public const string LOG_KEY_COMMON_TRACK_ID = "common.trackId";
        public const string LOG_KEY_TERMINAL_COUNTRY = "common.terminal.country";
        public const string LOG_KEY_TERMINAL_LANGUAGE = "common.terminal.language";
        public const string LOG_KEY_TERMINAL_IP_ADDRESS = "common.terminal.ipAddress";
        public const string LOG_KEY_TERMINAL_MODEL_NAME = "common.terminal.modelName";
        public const string LOG_KEY_TERMINAL_OS = "common.terminal.os";
        public const string LOG_KEY_TERMINAL_OS_VERSION = "common.terminal.osVersion";
        public const string LOG_KEY_TERMINAL_CLIENT_ID = "common.terminal.clientId";  
#endregion //Log Key List

        // ファイルアップロードインターフェースのパラメータ名
        public const string FILE_UPLOAD_INTERFACE_PARAM_CLIENT_ID = "clientId";
        public const string FILE_UPLOAD_INTERFACE_PARAM_FILE = "file";

        // コード内置き換え用の文字列
        public const string CODE_REPLACEMENT_FOR_BOUNDARY = "BrBFLoggerBoundary";
        /// <summary>
        /// Written into each entry as the IP address, then replaced with the ping response body
        /// when UploadManager compresses the files.
        /// </summary>
        public const string CODE_REPLACEMENT_FOR_IPADDRESS = "___IPADDRESS_FOR_REPLACE___";
        /// <summary>
        /// Substituted for the IP address placeholder when the ping response body was empty.
        /// </summary>
        public const string CODE_REPLACEMENT_FOR_ADD_UNKNOWN_IPADDRESS_WHEN_LOAD = "Unknown";
        /// <summary>
        /// Combined with the Version text to form the default app id and app version in
        /// InternalBfPlatformLibrary.
        /// </summary>
        public const string CODE_REPLACEMENT_FOR_DEFAULT = "Default";
        public const string CODE_REPLACEMENT_FOR_VERSION = "Version";

        // ログ種別
        public static string BFIRST_LOG_VERSION_100 = "B-First_Software_Log_1.00";

        // UAT ベースURL
        public static string BFIRST_SERVER_BASE_URL_FOR_RELEASE = "https://app.analytics.example/Analytics/1.0/";

        // 開発ベースURL
        public static string BFIRST_SERVER_BASE_URL_FOR_DEVELOPMENT = "https://dev.app.analytics.example/Analytics/1.0/";
    }
}
