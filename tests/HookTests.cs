/*
 * Tests card login, card binding and automatic logout. Card login is tried with blank, unknown,
 * other-machine and differently cased cards. UserBindOrLoginByCard binds while UserCardBinding is
 * set and logs in otherwise. The idle tests shorten UserAutoLogoutTimeInterval, log a user in, and
 * feed mouse messages or keys through the user32 imports. They then wait for OnUserLogoutChanged
 * with LogoutStatusType.Auto, a cleared current user and a 用户登出【自动】 log.
 */
using Garretor.User.Entities.User;
using Garretor.User.Enums;
using Garretor.User.Extensions;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

namespace Garretor.User.Tests
{
    /// <summary>
    /// Card login, auto logout and the keyboard hook, on the user32 stand-in of stubs/.
    /// </summary>
    [Collection("manager")]
    public class HookTests
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SendMouseMessage(IntPtr message);
        [DllImport("user32.dll")]
        private static extern IntPtr SendKey(int vkCode);
        [DllImport("user32.dll")]
        private static extern void SetKeyState(int keyCode, short state);

        /// <summary>
        /// The shortened auto-logout interval in milliseconds; every wait below is a multiple of
        /// it.
        /// </summary>
        private const double Interval = 300;

        [Fact]
        public async Task Card_login_finds_the_card_without_regard_to_case_logs_and_raises()
        {
            var users = new Users();
            users.Add("mia", "2#pw#1", "", "AbC1");
            users.Add("ned", "2#pw#1", "M07", "N1");
            object sender = null;
            users.Manager.OnUserLoginChanged += (s, e) => sender = s;

            // A blank card gives UserNoExist, just like an unknown one.
            Assert.Equal(LoginResultType.UserNoExist, (await users.Manager.UserLoginByCard(" ")).LoginResultType);
            Assert.Equal(LoginResultType.UserNoExist, (await users.Manager.UserLoginByCard("X9")).LoginResultType);
            // N1 belongs to ned, whose group M07 leaves out this manager's machine, while mia's
            // empty group admits it.
            Assert.Equal(LoginResultType.MachineGroupMismatch, (await users.Manager.UserLoginByCard("N1")).LoginResultType);
            var result = await users.Manager.UserLoginByCard("abc1");

            Assert.Equal(LoginResultType.Success, result.LoginResultType);
            Assert.Equal("mia", users.Manager.CurrentUserInfo.Username);
            // A card login raises OnUserLoginChanged with an empty string as sender.
            Assert.Equal(string.Empty, sender);
            // Only the successful card login writes a log; the three refused ones write none.
            Assert.Equal("用户登录【卡号】", Assert.Single((await users.Manager.GetUserOperationLogs(null, 0, 50)).items).UserOperation);
        }

        [Fact]
        public async Task Bind_or_login_binds_while_binding_and_logs_in_otherwise()
        {
            var users = new Users();
            users.Add("ola", "2#pw#1");
            var manager = users.Manager;
            BindResultType? bound = null;
            LoginResult login = null;
            manager.UserCardBinded += (s, e) => bound = e;
            manager.UserLoginedResultCallBack += (s, e) => login = e;
            await manager.UserLoginByPassword("ola", "pw");
            // Cleared so that only a login raised by the card calls below is seen.
            login = null;

            manager.UserCardBinding = true;
            // While binding is on, the card goes to the logged-in user: UserCardBinded gets
            // Success and no login result is raised.
            Assert.True(await manager.UserBindOrLoginByCard("K1"));
            Assert.Equal(BindResultType.Success, bound);
            Assert.Null(login);

            await manager.UserLogout(LogoutStatusType.Manual, manager.CurrentUserInfo);
            manager.UserCardBinding = false;
            bound = null;
            // With binding off and nobody logged in, the same card in lower case logs ola in
            // instead.
            Assert.True(await manager.UserBindOrLoginByCard("k1"));
            Assert.Equal(LoginResultType.Success, login.LoginResultType);
            Assert.Null(bound);
            Assert.Equal("ola", manager.CurrentUserInfo.Username);
        }

        private static async Task<(Users, TaskCompletionSource<(object, UserInfo)>)> LoggedInWithShortInterval(bool byCard)
        {
            var users = new Users();
            users.Add("pat", "2#pw#1", "", "P1");
            // Continuations run off the thread that raises the event, so the awaiting test does
            // not run inside the manager's logout.
            var logout = new TaskCompletionSource<(object, UserInfo)>(TaskCreationOptions.RunContinuationsAsynchronously);
            users.Manager.OnUserLogoutChanged += (s, e) => logout.TrySetResult((s, e));
            users.Manager.UserControlManager.UserAutoLogoutTimeInterval = Interval;
            await Task.Delay(TimeSpan.FromMilliseconds(Interval * 3));
            if (byCard)
                await users.Manager.UserLoginByCard("P1");
            else
                await users.Manager.UserLoginByPassword("pat", "pw");
            return (users, logout);
        }

        private static async Task AssertLoggedOutAutomatically(Users users, TaskCompletionSource<(object, UserInfo)> logout)
        {
            // Waits up to five seconds for the logout event, far longer than the interval.
            Assert.Same(logout.Task, await Task.WhenAny(logout.Task, Task.Delay(5000)));
            // The sender of OnUserLogoutChanged is the LogoutStatusType, here Auto.
            Assert.Equal((LogoutStatusType.Auto, "pat"), (logout.Task.Result.Item1, logout.Task.Result.Item2.Username));
            // Polls for up to two seconds, so the check holds whether the current user is cleared
            // before or after the event.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => users.Manager.CurrentUserInfo == null, 2000));
            Assert.Equal("用户登出【自动】", (await users.Manager.GetUserOperationLogs(null, 0, 50)).items.Last().UserOperation);
        }

        [Fact]
        public async Task Mouse_input_after_a_card_login_starts_the_wait_and_idle_logs_out_automatically()
        {
            var (users, logout) = await LoggedInWithShortInterval(byCard: true);

            SendMouseMessage(new IntPtr(0x0204));
            // After this first message, no logout may come within two intervals.
            await Task.Delay(TimeSpan.FromMilliseconds(Interval * 2));
            Assert.False(logout.Task.IsCompleted);

            // After this second message, the automatic logout must follow.
            SendMouseMessage(new IntPtr(0x0200));
            await AssertLoggedOutAutomatically(users, logout);
        }

        [Fact]
        public async Task Keyboard_hook_swallows_blocked_keys_and_counts_the_others_as_activity()
        {
            var (users, logout) = await LoggedInWithShortInterval(byCard: false);
            users.Manager.UserControlManager.SettingKeyboardHook();
            // IsKeyboardIntercept is static and shared with other tests, so it is switched back
            // off in finally even when an assertion fails.
            WindowsHookExtension.IsKeyboardIntercept = true;
            try
            {
                // SendKey gives back what the hook returns: 1 for a swallowed key, 0 for one
                // passed on. Key 91 is swallowed.
                Assert.Equal(1, (int)SendKey(91));
                // With the high bit of key 17's state set, key 27 is swallowed too, and no logout
                // comes within two intervals.
                SetKeyState(17, unchecked((short)0x8000));
                Assert.Equal(1, (int)SendKey(27));
                await Task.Delay(TimeSpan.FromMilliseconds(Interval * 2));
                Assert.False(logout.Task.IsCompleted);

                // Once key 17 is released, key 27 passes and, counted as activity, must be
                // followed by the automatic logout.
                SetKeyState(17, 0);
                Assert.Equal(0, (int)SendKey(27));
                await AssertLoggedOutAutomatically(users, logout);
            }
            finally
            {
                WindowsHookExtension.IsKeyboardIntercept = false;
            }
        }
    }
}
