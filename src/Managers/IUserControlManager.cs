using Garretor.User.Entities.User;
using System;

namespace Garretor.User.Managers
{
    /// <summary>
    /// 用户控制管理
    /// </summary>
    public interface IUserControlManager
    {
        /// <summary>
        /// 用户自动退出时间
        /// </summary>
        Double UserAutoLogoutTimeInterval { get; set; }

        /// <summary>
        /// 用户退出提醒。
        /// 用户退出时将该用户信息作为参数传过来
        /// </summary>
        event EventHandler<UserInfo>? UseLogoutRemind;

        /// <summary>
        /// 设置鼠标全局钩子设置，用于监听鼠标动作
        /// </summary>
        void SettingMouseHook();

        /// <summary>
        /// 设置键盘全局钩子，用于监听键盘动作
        /// </summary>
        void SettingKeyboardHook();


    }
}
