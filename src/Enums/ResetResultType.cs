namespace Garretor.User.Enums
{
    /// <summary>
    /// 密码重置结果枚举
    /// </summary>
    public enum ResetResultType : short
    {
        /// <summary>
        /// 取消操作
        /// </summary>
        Cancel=0,
        /// <summary>
        /// 成功
        /// </summary>
        Success=1,
        /// <summary>
        /// 用户未登录
        /// </summary>
        UserNotLogin=2,
        /// <summary>
        /// 原始密码不匹配
        /// </summary>
        OriginPasswordMismatch=3
    }
}
