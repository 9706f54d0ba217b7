namespace Garretor.User.Enums
{
    /// <summary>
    /// 用户角色枚举
    /// </summary>
    public enum RoleType : short
    {
        /// <summary>
        /// 没有登录的来宾
        /// </summary>
        来宾=0,
        /// <summary>
        /// 操作员
        /// </summary>
        操作员=1,
        /// <summary>
        /// 调机员
        /// </summary>
        调机员=2,
        /// <summary>
        /// 管理员
        /// </summary>
        管理员=3,
        /// <summary>
        /// calritix
        /// </summary>
        calritix=4,
        /// <summary>
        /// 厂商
        /// </summary>
        厂商 = 5
    }
}
