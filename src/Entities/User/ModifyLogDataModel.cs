namespace Garretor.User.Entities.User
{
    /// <summary>
    /// 数据模型类
    /// </summary>
    public class ModifyLogDataModel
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
        public string? UserModify { get; set; }

        /// <summary>
        /// 修改项目
        /// </summary>
        public string? ModifyItems { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string? CreationTime { get; set; }
    }
}
