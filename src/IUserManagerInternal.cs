using Garretor.User.Entities.User;
using Garretor.User.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garretor.User
{
    /// <summary>
    /// 用户管理接口
    /// </summary>
    public interface IUserManagerInternal
    {
        #region 内部用途

        /// <summary>
        /// 用户卡片注册验证
        /// </summary>
        bool UserCardBinding { get; set; }

        /// <summary>
        /// 用户卡片注册结果事件触发
        /// </summary>
        event EventHandler<BindResultType>? UserCardBinded;

        #endregion

        /// <summary>
        /// 查询用户名是否存在
        /// </summary>
        /// <param name="username">用户名</param>
        Task<UserEntity?> UserNameExist(string username);

        /// <summary>
        /// 查询卡的用户是否存在
        /// </summary>
        /// <param name="usercard">卡片唯一性标志</param>
        Task<UserEntity?> UserCardExist(string usercard);

        /// <summary>
        /// 绑定用户
        /// </summary>
        Task<BindResultType> UserCardBind(string usercard);

        /// <summary>
        /// 刷卡实现用户登录
        /// </summary>
        /// <param name="usercard">用户卡片号</param>
        Task<LoginResult> UserLoginByCard(string usercard);

        /// <summary>
        /// 用户名-密码来实现用户登录
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">登录密码</param>
        Task<LoginResult> UserLoginByPassword(string username, string password);

        /// <summary>
        /// 重设密码
        /// </summary>
        /// <param name="userInfo">当前用户信息</param>
        /// <param name="password">新的密码</param>
        /// <param name="oldpassword">旧密码</param>
        Task<ResetResultType> CurrentUserPasswordReset(UserInfo userInfo, string password, string oldpassword);

        /// <summary>
        /// 插入新纪录
        /// </summary>
        /// <param name="user">用户实体对象</param>
        Task InsertUser(UserEntity user);

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="user">用户实体对象</param>
        Task UpdateUser(UserEntity user);

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="user">用户实体对象</param>
        Task DeleteUser(UserEntity user);

        /// <summary>
        /// 根据ID删除指定用户记录
        /// </summary>
        /// <param name="id">ID序号</param>
        Task DeleteUserByID(long id);

        /// <summary>
        /// 插入用户变更日志记录
        /// </summary>
        /// <param name="modifyLog">变更日志实体对象</param>
        Task InsertModifyLog(UserModifyLog modifyLog);

        /// <summary>
        /// 查询用户表中所有记录
        /// </summary>
        Task<List<UserEntity>> GetUserList();

        /// <summary>
        /// 得到所有用户的列表
        /// </summary>
        /// <param name="username">当前用户名</param>
        /// <returns>本地存储的全部用户名列表</returns>
        List<string> GetUserNameList(string username);

        /// <summary>
        /// 本地用户数据同步至远端用户数据库
        /// </summary>
        bool UserDataSynchronize();

        /// <summary>
        /// 服务端用户数据库发布到客户端
        /// </summary>
        bool UserDataPublish();

        /// <summary>
        /// 获取可显示的用户列表
        /// 站在不同的角度看同一个用户的属性可能是不一样的
        /// 这里将景泰用户做特殊处理，不是他自己不能看到他，
        /// 非景泰用户可以看到景泰用户，不能干涉，不能操作
        /// </summary>
        Task<List<UserInfo>> GetAllUserList();
    }

}
