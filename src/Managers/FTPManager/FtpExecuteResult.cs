/*
 * Holds the outcome code of an FTP operation; the generic subclass adds a typed result value.
 */
namespace Garretor.User.Managers.FTPManager
{
    public class FtpExecuteResult
    {
        public FtpExecuteResult(FTPExecuteCode code)
        {
            Code = code;
        }
        public FTPExecuteCode Code { get; set; }

    }

    public class FtpExecuteResult<TResult> : FtpExecuteResult
    {

        /// <summary>
        /// Copies only the code, so Result stays at its default.
        /// </summary>
        public FtpExecuteResult(FtpExecuteResult inner) : base(inner.Code)
        { }
        public FtpExecuteResult(FTPExecuteCode code, TResult result = default) : base(code)
        {
            Result = result;
        }
        /// <summary>
        /// 执行结果
        /// </summary>
        public TResult Result { get; }
    }
}
