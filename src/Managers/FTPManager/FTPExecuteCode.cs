namespace Garretor.User.Managers.FTPManager
{
    /// <summary>
    /// FTP 操作执行结果类型
    /// </summary>
    public enum FTPExecuteCode : int
    {
        /// <summary>
        /// 成功的
        /// </summary>
        Succeed = 0,
        /// <summary>
        /// 失败的
        /// </summary>
        Failed = 1
    }
}
