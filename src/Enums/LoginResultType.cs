namespace Garretor.User.Enums
{
    /// <summary>
    /// 用户登录结果类型
    /// </summary>
    public enum LoginResultType : short
    {
        /// <summary>
        /// 操作取消
        /// </summary>
        Cancel = 0,
        /// <summary>
        /// 登录成功
        /// </summary>
        Success=1,
        /// <summary>
        /// 第一次登录需更改密码
        /// </summary>
        FristTime=2,
        /// <summary>
        /// 用户不存在
        /// </summary>
        UserNoExist=3,
        /// <summary>
        /// 密码不匹配
        /// </summary>
        PasswordMismatch=4,
        /// <summary>
        /// 该用户不属于当前机械的机种
        /// </summary>
        MachineGroupMismatch=5
    }
}
