namespace Garretor.User.Enums
{
    /// <summary>
    /// 登出状态类型
    /// </summary>
    public enum LogoutStatusType : short
    {
        /// <summary>
        /// 手动登出
        /// </summary>
        Manual=0,
        /// <summary>
        /// 自动登出
        /// </summary>
        Auto=1
    }
}
