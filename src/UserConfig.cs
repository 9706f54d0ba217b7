/*
 * Holds the user data file settings, starting with a default instance.
 */
using Garretor.User.Managers.FTPManager;

namespace Garretor.User
{
    public class UserConfig
    {
        /// <summary>
        /// 用户数据文件配置
        /// </summary>
        public UserDataFileConfig UserDataFileConfig { get; set; } = new UserDataFileConfig();
    }
}
