using UpdateServerClientLibrary.Xml;

namespace UpdateServerClientLibrary
{
    /// <summary>アップデートサーバーと通信を行うサービスインターフェイス</summary>
    public interface IUpdateServerService
    {
        /// <summary>ファームウェアの最新バージョン確認</summary>
        /// <param name="requestBody">リクエスト情報</param>
        Task<VerCheckResponseXmlBody> PostVerCheckAsync(VerCheckRequestXmlBody requestBody);

        /// <summary>ファームウェアの最新バージョン確認</summary>
        /// <param name="requestBody">リクエスト情報</param>
        /// <param name="ct">キャンセル用トークン</param>
        Task<VerCheckResponseXmlBody> PostVerCheckAsync(VerCheckRequestXmlBody requestBody, CancellationToken ct);

        /// <summary>最新ファームウェアの取得</summary>
        /// <param name="requestBody">リクエスト情報</param>
        Task<FileUpdateResponseXmlBody> PostFileUpdateAsync(FileUpdateRequestXmlBody requestBody);

        /// <summary>最新ファームウェアの取得</summary>
        /// <param name="requestBody">リクエスト情報</param>
        /// <param name="ct">キャンセル用トークン</param>
        Task<FileUpdateResponseXmlBody> PostFileUpdateAsync(FileUpdateRequestXmlBody requestBody, CancellationToken ct);
    }
}
