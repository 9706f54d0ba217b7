using Garretor.Entities;
using Garretor.User.Enums;


namespace Garretor.User.Entities.User
{
    /// <summary>
    /// 用户修改日志实体类
    /// </summary>
    public class UserModifyLog : Entity
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public string? UserName { get; set; }

        /// <summary>
        /// 中文名
        /// </summary>
        public string? DicName { get; set; }

        /// <summary>
        /// 目标用户编号
        /// </summary>
        public string? TargetUser { get; set; }

        /// <summary>
        /// 修改类型
        /// </summary>
        public ushort UserModify { get; set; }

        /// <summary>
        /// 修改项目
        /// </summary>
        public string? ModifyItems { get; set; }
    }
}
