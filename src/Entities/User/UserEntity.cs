using Garretor.Entities;

using System;

namespace Garretor.User.Entities.User
{
    /// <summary>
    /// 用户实体类
    /// </summary>
    public class UserEntity : Entity
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 用户中文名
        /// </summary>
        public string Dicname { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 使用刷卡登录时的卡号
        /// </summary>
        public string? UserCard { get; set; }

        /// <summary>
        /// 用户个性化机种分组
        /// </summary>
        public string? MachineGroup { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark { get; set; }

        /// <summary>
        /// 用户是否可查看本地日志
        /// </summary>
        public int UserLogViewer { get; set; }

        /// <summary>
        /// 密码上次修改时间
        /// </summary>
        public DateTime PasswordChange { get; set; }
        /// <summary>
        /// 用户上次登录时间
        /// </summary>
        public DateTime LastLogin { get; set; }
        /// <summary>
        /// 用户上次登出时间
        /// </summary>
        public DateTime LastLogout { get; set; }
    }
}
