/*
 * Tests GlobalUserManager's password login, logout and password reset, each on a fresh Users
 * helper given a name, a role#password#flag text and optionally a machine group. They check the
 * result types returned, the events raised, CurrentUserInfo, the stored LastLogin and LastLogout,
 * and the operation log written.
 */
using Garretor.User.Entities.User;
using Garretor.User.Enums;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Garretor.User.Tests
{
    /// <summary>
    /// GlobalUserManager.Instance is static: every test that builds a manager stays in this collection.
    /// </summary>
    [CollectionDefinition("manager", DisableParallelization = true)]
    public class ManagerCollection { }

    [Collection("manager")]
    public class LoginTests
    {
        [Fact]
        public async Task Password_login_succeeds_without_regard_to_case_logs_and_raises_both_events()
        {
            var users = new Users();
            // Role 2 in the text is expected back as RoleType.调机员, and M01|M02 lists two machines
            // separated by |.
            users.Add("Alice", "2#secret#1", "M01|M02");
            object loginSender = null;
            UserInfo loggedIn = null;
            LoginResult callback = null;
            users.Manager.OnUserLoginChanged += (s, e) => { loginSender = s; loggedIn = e; };
            users.Manager.UserLoginedResultCallBack += (s, e) => callback = e;

            // The name differs in case from the stored one, and the login must still succeed.
            var result = await users.Manager.UserLoginByPassword("ALICE", "secret");

            Assert.Equal(LoginResultType.Success, result.LoginResultType);
            // The returned result and the one passed to UserLoginedResultCallBack must be the same
            // object.
            Assert.Same(result, callback);
            Assert.Equal("Alice", loggedIn.Username);
            Assert.Equal(RoleType.调机员, loggedIn.Role);
            // For a password login, the sender of OnUserLoginChanged is the password's UTF-8 bytes
            // in Base64.
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("secret")), loginSender);
            Assert.Same(loggedIn, users.Manager.CurrentUserInfo);
            var log = Assert.Single((await users.Manager.GetUserOperationLogs(null, 0, 50)).items);
            // The login log records user, machine, role name and 用户登录【密码】.
            Assert.Equal(("Alice", "M01", "调机员", "用户登录【密码】"), (log.UserName, log.OperateMachine, log.Role, log.UserOperation));
            // LastLogin is stored on the row and read back with a lowercase name.
            Assert.NotEqual(default, (await users.Manager.UserNameExist("alice")).LastLogin);
        }

        [Fact]
        public async Task Password_login_refuses_unknown_users_wrong_passwords_and_other_machines_and_lets_a_new_user_in_once()
        {
            var users = new Users();
            users.Add("new", "1#123456#0");
            users.Add("bob", "1#pw#1", "M02|m03");
            users.Add("far", "1#123456#0", "M02");
            var manager = users.Manager;
            LoginResult callback = null;
            manager.UserLoginedResultCallBack += (s, e) => callback = e;

            Assert.Equal(LoginResultType.UserNoExist, (await manager.UserLoginByPassword("nobody", "pw")).LoginResultType);
            Assert.Equal(LoginResultType.UserNoExist, callback.LoginResultType);
            // PW against pw fails, so passwords match only with case. bob's group lacks M01 as
            // well, yet the password is reported, so it is checked first.
            Assert.Equal(LoginResultType.PasswordMismatch, (await manager.UserLoginByPassword("bob", "PW")).LoginResultType);
            // With the right password, bob's group M02|m03 without M01 gives MachineGroupMismatch.
            Assert.Equal(LoginResultType.MachineGroupMismatch, (await manager.UserLoginByPassword("bob", "pw")).LoginResultType);
            // A user whose text ends in 0 still needs the right password, and its machine group is
            // checked too.
            Assert.Equal(LoginResultType.PasswordMismatch, (await manager.UserLoginByPassword("new", "654321")).LoginResultType);
            Assert.Equal(LoginResultType.MachineGroupMismatch, (await manager.UserLoginByPassword("far", "123456")).LoginResultType);
            // No refused login sets a current user.
            Assert.Null(manager.CurrentUserInfo);

            var first = await manager.UserLoginByPassword("new", "123456");
            // A final 0 makes a correct login come back as FristTime. It sets the current user but
            // writes no operation log.
            Assert.Equal(LoginResultType.FristTime, first.LoginResultType);
            Assert.Equal("new", manager.CurrentUserInfo.Username);
            Assert.Empty((await manager.GetUserOperationLogs(null, 0, 50)).items);
        }

        [Fact]
        public async Task Logout_stores_the_time_logs_raises_and_clears_the_current_user_but_only_for_that_user()
        {
            var users = new Users();
            users.Add("carol", "3#pw#1");
            var manager = users.Manager;
            await manager.UserLoginByPassword("carol", "pw");
            object status = null;
            UserInfo loggedOut = null;
            manager.OnUserLogoutChanged += (s, e) => { status = s; loggedOut = e; };

            // Logging out someone other than the current user, or null, returns false and raises
            // nothing.
            Assert.False(await manager.UserLogout(LogoutStatusType.Manual, new UserInfo { Username = "dave" }));
            Assert.False(await manager.UserLogout(LogoutStatusType.Manual, null));
            Assert.Null(loggedOut);

            // Taken a second back, so a LastLogout stored at about this moment still counts as
            // later.
            var before = DateTime.Now.AddSeconds(-1);
            Assert.True(await manager.UserLogout(LogoutStatusType.Manual, manager.CurrentUserInfo));

            Assert.Equal(LogoutStatusType.Manual, status);
            Assert.Equal("carol", loggedOut.Username);
            Assert.Null(manager.CurrentUserInfo);
            Assert.True((await manager.UserNameExist("carol")).LastLogout > before);
            Assert.Equal("用户登出【手动】", (await manager.GetUserOperationLogs(null, 0, 50)).items.Last().UserOperation);
        }

        [Fact]
        public async Task Password_reset_checks_the_old_password_and_the_new_one_logs_in()
        {
            var users = new Users();
            users.Add("erin", "2#old#1");
            var manager = users.Manager;
            // A new UserInfo with nobody logged in gives UserNotLogin before any password is
            // checked.
            Assert.Equal(ResetResultType.UserNotLogin, await manager.CurrentUserPasswordReset(new UserInfo(), "new", "old"));

            await manager.UserLoginByPassword("erin", "old");
            Assert.Equal(ResetResultType.OriginPasswordMismatch, await manager.CurrentUserPasswordReset(manager.CurrentUserInfo, "new", "wrong"));
            Assert.Equal(ResetResultType.Success, await manager.CurrentUserPasswordReset(manager.CurrentUserInfo, "new", "old"));

            // A successful reset clears the current user, so the new password needs a new login.
            Assert.Null(manager.CurrentUserInfo);
            Assert.Equal(LoginResultType.PasswordMismatch, (await manager.UserLoginByPassword("erin", "old")).LoginResultType);
            var login = await manager.UserLoginByPassword("erin", "new");
            Assert.Equal(LoginResultType.Success, login.LoginResultType);
            // The role survives the reset.
            Assert.Equal(RoleType.调机员, login.UserInfo.Role);
        }

        [Fact]
        public async Task A_new_user_sets_a_password_without_the_old_one()
        {
            var users = new Users();
            users.Add("fay", "1#123456#0");
            var manager = users.Manager;
            await manager.UserLoginByPassword("fay", "123456");

            // For a first-time user the old password is not checked, so any text passes.
            Assert.Equal(ResetResultType.Success, await manager.CurrentUserPasswordReset(manager.CurrentUserInfo, "mine", "anything"));
            Assert.Equal(LoginResultType.Success, (await manager.UserLoginByPassword("fay", "mine")).LoginResultType);
        }
    }
}
