namespace UpdateServerClientLibrary
{
    /// <summary>エラー理由</summary>
    public enum UsclErrorCode
    {
        /// <summary>サーバエラー</summary>
        ServerError = 0,

        /// <summary>ネットワーク未接続</summary>
        NetworkUnconnected = 1,

        /// <summary>キャンセル</summary>
        Canceled = 2,

        /// <summary>内部エラー</summary>
        InternalError = 3,
    }
}
