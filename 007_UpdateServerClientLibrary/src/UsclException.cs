/*
 * Single exception type through which the service and the client report failures; ErrCode tells
 * the kind of failure, and the wrapped original exception, when given, is kept as InnerException.
 */
namespace UpdateServerClientLibrary
{
    /// <summary>Service または Client から通知される例外</summary>
    public class UsclException : Exception
    {
        /// <inheritdoc />
        public UsclException(UsclErrorCode errCode) : base()
        {
            ErrCode = errCode;
        }

        /// <inheritdoc />
        public UsclException(string message, UsclErrorCode errCode) : base(message)
        {
            ErrCode = errCode;
        }

        /// <inheritdoc />
        public UsclException(string message, Exception innerException, UsclErrorCode errCode) : base(message, innerException)
        {
            ErrCode = errCode;
        }

        /// <summary>エラーコード</summary>
        public UsclErrorCode ErrCode { get; private set; }
    }
}
