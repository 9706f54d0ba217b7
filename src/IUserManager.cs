using Garretor.User.Entities.User;
using Garretor.User.Managers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Garretor.User.Enums;

namespace Garretor.User
{
    /// <summary>
    /// 用户管理接口
    /// </summary>
    public interface IUserManager
    {
        #region 事件

        /// <summary>
        /// 用户登入事件触发
        /// </summary>
        event EventHandler<UserInfo>? OnUserLoginChanged;
        /// <summary>
        /// 用户登出事件触发
        /// </summary>
        event EventHandler<UserInfo>? OnUserLogoutChanged;
        /// <summary>
        /// 用户登入结果事件触发
        /// </summary>
        event EventHandler<LoginResult>? UserLoginedResultCallBack;

        #endregion

        /// <summary>
        /// 当前用户信息
        /// </summary>
        UserInfo CurrentUserInfo { get; }

        /// <summary>
        /// 用户控制管理器
        /// </summary>
        IUserControlManager UserControlManager { get; }

        /// <summary>
        /// 当前用户是否具有管理权限
        /// </summary>
        (bool permit,string permitess)  ManagementFuncPermission();

        /// <summary>
        /// 使用刷卡尝试注册用户或登录
        /// </summary>
        /// <param name="usercard">卡片号</param>
        Task<bool> UserBindOrLoginByCard(string usercard);

        /// <summary>
        /// 用户登出
        /// </summary>
        /// <param name="status">登出状态</param>
        /// <param name="userInfo">登出用户的信息</param>
        Task<bool> UserLogout(LogoutStatusType status, UserInfo userInfo);


        /// <summary>
        /// 获取用户修改的历史记录信息
        /// </summary>
        Task<(List<UserModifyLog> items, long total)> GetUserModifyLogs(Expression<Func<UserModifyLog, bool>>? predicate, int pageIndex, int pageSize);


        /// <summary>
        /// 获取用户操作日志
        /// </summary>
        Task<(List<UserOperationLog> items, long total)> GetUserOperationLogs(Expression<Func<UserOperationLog, bool>>? predicate, int pageIndex, int pageSize);

        /// <summary>
        /// 获取当前可显示的用户列表
        /// </summary>
        Task<List<UserInfo>> GetVisibleUserList();
    }
}
