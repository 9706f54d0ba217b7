using System;

namespace Garretor.CIM.Managers.DataFiles
{
    /// <summary>
    /// 网络链接(共享)
    /// </summary>
    public class NetLinkConfig
    {
        /// <summary>
        /// 网络链接地址
        /// </summary>
        public String LinkHost { get; set; } = "127.0.0.1";
        /// <summary>
        /// 链接用户
        /// </summary>
        public String LinkUser { get; set; } = "cifs";
        /// <summary>
        /// 链接密码
        /// </summary>
        public String LinkPass { get; set; } = "test";
        /// <summary>
        /// 链接端口
        /// </summary>
        public Int32 LinkPort { get; set; } = 445;
    }
}
