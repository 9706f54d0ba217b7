using System.ComponentModel.Design;

namespace Garretor.User.Enums
{
    /// <summary>
    /// 绑定结果枚举
    /// </summary>
    public enum BindResultType : short
    {
        /// <summary>
        /// 绑定操作被取消
        /// </summary>
        Cancel=0,
        /// <summary>
        /// 绑定成功
        /// </summary>
        Success=1,
        /// <summary>
        /// 用户未登录
        /// </summary>
        UserNotLogin = 2,
        /// <summary>
        ///  卡片ID已使用
        /// </summary>
        CardIDRepeat=3,
        /// <summary>
        /// 请勿更改默认用户
        /// </summary>
        DoNotChangeDefault = 4
    }
}
