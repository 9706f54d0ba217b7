/*
 * Logs the user out after a period with no mouse or keyboard input. Each hooked input stops a
 * single-shot timer and restarts it only while GlobalUserManager.Instance has a logged-in user.
 * When the timer elapses with a user still logged in, UseLogoutRemind is raised with a copy of
 * that user, and GlobalUserManager handles it by logging the user out automatically. This class
 * starts the timer only from the interval setter and the hook handlers.
 */
using Garretor.User.Entities.User;
using Garretor.User.Extensions;
using System;
using System.Timers;

namespace Garretor.User.Managers
{
    public class UserControlManager : IUserControlManager
    {
        private WindowsHookExtension _hookExtension;
        private ISingleExecutionTimer _timer;
        /// <summary>
        /// Default of 15 minutes in milliseconds: 15 × 60 × 1000 = 900000.
        /// </summary>
        private double _userAutoLogoutTimeInterval = 15*60*1000;
        /// <summary>
        /// 回调登出
        /// </summary>
        public event EventHandler<UserInfo> UseLogoutRemind;
        /// <summary>
        /// 自动登出时间间隔
        /// </summary>
        public double UserAutoLogoutTimeInterval
        {
            get
            {
                return _userAutoLogoutTimeInterval;
            }
            set
            {
                // The timer is always stopped, and restarted only for a positive value, so 0 or a
                // negative value turns automatic logout off.
                _userAutoLogoutTimeInterval = value;
                //强制停止
                if (_timer != null)
                {
                    _timer.Stop();
                    if (_userAutoLogoutTimeInterval > 0)
                    {
                        // The timer is restarted here even when no user is logged in; the elapsed
                        // handler then does nothing.
                        _timer.Interval = _userAutoLogoutTimeInterval;
                        _timer.Start();
                    }
                }
            }
        }

        public UserControlManager()
        {
            // Only creates the hook object and the timer and subscribes to their events; no hook
            // is installed yet.
            SettingManager();
        }

        /// <summary>
        /// 系统设置<br />
        /// 1. 操作鼠标和键盘之后自动消除自动退出功能
        /// </summary>
        private void SettingManager()
        {
            // The null check keeps the hooks and timer from being created or subscribed twice.
            if (_hookExtension == null)
            {
                _hookExtension = new WindowsHookExtension();
                _hookExtension.MouseHooked += _hookExtension_MouseHooked;
                _hookExtension.KeyboardHooked += _hookExtension_KeyboardHooked;
                _timer = new SingleExecutionTimer(_userAutoLogoutTimeInterval);
                _timer.Elapsed += _timer_Elapsed;
            }
        }

        /// <summary>
        /// 设置鼠标Hook
        /// </summary>
        public void SettingMouseHook()
        {
            if (_hookExtension != null)
            {
                // The mouse hook is not installed while a debugger is attached, so automatic
                // logout is not re-armed by mouse use during debugging.
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    _hookExtension.SetMouseHooked();
                }
                
            }
        }
        /// <summary>
        /// 设置键盘Hook
        /// </summary>
        public void SettingKeyboardHook()
        {
            if (_hookExtension != null)
            {
                _hookExtension.SetKeyboardHooked();
            }
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The user may have logged out before the timer fired; nothing is raised then.
            if (GlobalUserManager.Instance.CurrentUserInfo != null)
            {
                // A copy with LastLogout set to now; UserLogout matches it to the session by
                // Username.
                var logoutinfo = new UserInfo { Username = GlobalUserManager.Instance.CurrentUserInfo.Username, 
                    Dicname = GlobalUserManager.Instance.CurrentUserInfo.Dicname,
                    Remark = GlobalUserManager.Instance.CurrentUserInfo.Remark,
                    UserCard = GlobalUserManager.Instance.CurrentUserInfo.UserCard,
                    Role = GlobalUserManager.Instance.CurrentUserInfo.Role,
                    LastLogin = GlobalUserManager.Instance.CurrentUserInfo.LastLogin,
                    LastLogout = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    UserCreateTime = GlobalUserManager.Instance.CurrentUserInfo.UserCreateTime,
                    UserLogViewer = GlobalUserManager.Instance.CurrentUserInfo.UserLogViewer
                };
                UseLogoutRemind?.Invoke(this, logoutinfo);
            }
        }

        private void _hookExtension_KeyboardHooked(object sender, EventArgs e)
        {
            // Each input cancels the pending logout, then restarts the full interval only when it
            // is positive and a user is logged in.
            _timer.Stop();
            if (_userAutoLogoutTimeInterval > 0)
            {
                if (GlobalUserManager.Instance.CurrentUserInfo != null)
                {
                    _timer.Interval = _userAutoLogoutTimeInterval;
                    _timer.Start();
                }
            }
        }

        private void _hookExtension_MouseHooked(object sender, EventArgs e)
        {
            // Same restart rule as keyboard input.
            _timer.Stop();
            if (_userAutoLogoutTimeInterval > 0)
            {
                if (GlobalUserManager.Instance.CurrentUserInfo != null)
                {
                    _timer.Interval = _userAutoLogoutTimeInterval;
                    _timer.Start();
                }
            }
        }
    }
}
