/*
 * Settings for syncing the user database over FTP: an enable switch, terminal options, the FTP
 * connection, and remote, cache and target directory paths.
 */
using Garretor.CIM.Managers.DataFiles;

namespace Garretor.User.Managers.FTPManager
{
    public class UserDataFileConfig
    {
        /// <summary>
        /// When false, UserDataManager does not create the FTP client.
        /// </summary>
        public bool DataFileEnable { get; set; } = false;
        public bool ManagementTerminal { get; set; } = false;
        public string ManagementTerminalName { get; set; } = string.Empty;
        public NetLinkConfig FTPUserDBLink { get; set; }
        public string RemoteDirectory { get; set; } = string.Empty;
        public string LocalCacheDirectory { get; set; } = string.Empty;
        public string LocalDirectory { get; set; } = string.Empty;

    }
}
