using System.ComponentModel;
namespace Garretor.User.Enums
{
    /// <summary>
    /// 用户修改类型
    /// </summary>
    public enum UserModifyType : ushort
    {
        /// <summary>
        /// 不使用
        /// </summary>
        [Description("无操作")]
        NoUse = 0,
        /// <summary>
        /// 用户创建
        /// </summary>
        [Description("创建")]
        Create=1,
        /// <summary>
        /// 用户更新
        /// </summary>
        [Description("更新")]
        Update =2,
        /// <summary>
        /// 用户删除
        /// </summary>
        [Description("删除")]
        Delete=3,
        /// <summary>
        /// 用户密码重置
        /// </summary>
        [Description("重置")]
        Reset=4,
        /// <summary>
        /// 用户登录
        /// </summary>
        [Description("登录")]
        Login = 5,
        /// <summary>
        /// 用户登出
        /// </summary>
        [Description("登出")]
        Logout = 6
    }
}
