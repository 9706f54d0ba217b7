/*
 * Tests user data shared over FTP between a management terminal and a client, each a Users helper
 * on its own temp folder with data files enabled. A password reset on the management terminal must
 * put one database file on the server. The client must pick it up for a card login, keep a copy in
 * its cache folder, and keep a user added locally through UserDataSynchronize.
 */
using Garretor.CIM.Managers.DataFiles;
using Garretor.User.Entities.User;
using Garretor.User.Enums;
using Garretor.User.Managers.FTPManager;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Garretor.User.Tests
{
    /// <summary>
    /// User data shared over FTP, against the vsftpd that .ci/ftp-server starts on 127.0.0.1:2121.
    /// </summary>
    [Collection("manager")]
    public class FtpTests
    {
        private static Users Terminal(bool management)
        {
            var folder = Directory.CreateTempSubdirectory("garretor-terminal").FullName;
            var config = new UserConfig();
            config.UserDataFileConfig = new UserDataFileConfig
            {
                DataFileEnable = true, ManagementTerminal = management, ManagementTerminalName = "HQ",
                FTPUserDBLink = new NetLinkConfig { LinkPort = 2121 }, RemoteDirectory = "/users",
                LocalDirectory = folder, LocalCacheDirectory = Path.Combine(folder, "cache")
            };
            return new Users(config, "m01", folder);
        }

        [Fact]
        public async Task The_management_terminal_publishes_after_a_password_reset_and_a_client_syncs_before_a_card_login()
        {
            var client = Terminal(management: false);
            var management = Terminal(management: true);
            management.Add("quinn", "2#old#1", "", "Q1");
            // Both terminals name HQ as the management terminal, and only the one configured as
            // management gets true.
            Assert.Equal((false, "HQ"), client.Manager.ManagementFuncPermission());
            Assert.Equal((true, "HQ"), management.Manager.ManagementFuncPermission());
            Assert.False(client.Manager.UserDataPublish());

            await management.Manager.UserLoginByPassword("quinn", "old");
            Assert.Equal(ResetResultType.Success, await management.Manager.CurrentUserPasswordReset(management.Manager.CurrentUserInfo, "new", "old"));
            // Assert.Single demands exactly one file under /users after the reset.
            var published = Assert.Single(FluentFTPHelper.GetRemoteDirectoryAllFiles(FluentFTPHelper.ftpClient, "/users"));
            Assert.Matches(@"^/users/JTUser-\d{14}\.db$", published);

            // quinn was added only on the management terminal, so this card login, with the card
            // in lower case, succeeds only through the published data.
            Assert.Equal(LoginResultType.Success, (await client.Manager.UserLoginByCard("q1")).LoginResultType);
            Assert.Equal(LoginResultType.Success, (await client.Manager.UserLoginByPassword("quinn", "new")).LoginResultType);
            Assert.True(File.Exists(Path.Combine(client.Folder, "cache", Path.GetFileName(published))));

            // A user added locally after the download must still be there after
            // UserDataSynchronize.
            client.Add("local", "1#pw#1");
            Assert.True(client.Manager.UserDataSynchronize());
            Assert.NotNull(await client.Manager.UserNameExist("local"));
        }
    }
}
