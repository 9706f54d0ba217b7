using Garretor.User.Enums;
using System;

namespace Garretor.User.Entities.User
{
    /// <summary>
    /// 用户实体
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// 在界面列表上使用
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 用户编号
        /// </summary>
        public string Username { get; set; } = string.Empty;

        /// <summary>
        /// 用户中文名
        /// </summary>
        public string Dicname { get; set; } = string.Empty;
        
        /// <summary>
        /// 卡片编号
        /// </summary>
        public string UserCard { get; set; } = string.Empty;

        /// <summary>
        /// 角色类型
        /// </summary>
        public RoleType Role { get; set; } = RoleType.操作员;

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; } = string.Empty;

        /// <summary>
        /// 创建时间
        /// </summary>
        public string UserCreateTime { get; set; } = string.Empty;

        /// <summary>
        /// 用户可查看本地日志的权限
        /// </summary>
        public int UserLogViewer { get; set; }

        /// <summary>
        /// 上次登录时间
        /// </summary>
        public string LastLogin { get; set; } = string.Empty;

        /// <summary>
        /// 上次登出时间
        /// </summary>
        public string LastLogout { get; set; } = string.Empty;
    }
}
