/*
 * xUnit facts that drive GlobalUserManager through the Users helper, each on its own new database.
 * Each fact adds users, logs one in with UserLoginByPassword and checks what the manager returns.
 * Card binding, lookups, user lists, logs and permissions all depend on who is logged in at that
 * moment, so the order of calls inside a fact matters.
 */
using Garretor.User.Entities.User;
using Garretor.User.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Garretor.User.Tests
{
    /// <summary>
    /// Facts in the same xUnit collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection("manager")]
    public class UserDataTests
    {
        [Fact]
        public async Task Card_bind_stores_and_logs_the_card_of_the_current_user_only()
        {
            var users = new Users();
            users.Add("gus", "2#pw#1", card: "OLD");
            users.Add("hal", "2#pw#1", card: "TAKEN");
            users.Add("garretor", "5#pw#1", card: "garretor");
            var manager = users.Manager;
            // With nobody logged in, binding is refused before the card itself is checked.
            Assert.Equal(BindResultType.UserNotLogin, await manager.UserCardBind("C1"));

            await manager.UserLoginByPassword("garretor", "pw");
            // The expectation is that the user stored with role 5 and a card equal to its own name
            // cannot rebind.
            Assert.Equal(BindResultType.DoNotChangeDefault, await manager.UserCardBind("C1"));

            // Logging in as gus replaces garretor as the current user.
            await manager.UserLoginByPassword("gus", "pw");
            // A card already held by hal is refused, but the next bind with a free card still
            // succeeds.
            Assert.Equal(BindResultType.CardIDRepeat, await manager.UserCardBind("TAKEN"));
            Assert.Equal(BindResultType.Success, await manager.UserCardBind("C1"));
            Assert.Equal("C1", manager.CurrentUserInfo.UserCard);
            // A null filter with page 0 and size 50 returns every operation log, and the bind must
            // be the last one written.
            Assert.Equal("用户绑定卡号", (await manager.GetUserOperationLogs(null, 0, 50)).items.Last().UserOperation);
            // The card was bound as "C1", so finding it by "c1" shows that card lookup ignores
            // case.
            Assert.Equal("gus", (await manager.UserCardExist("c1")).Username);
        }

        [Fact]
        public async Task A_card_refused_as_taken_is_not_stored_at_logout()
        {
            var users = new Users();
            users.Add("gus", "2#pw#1", card: "OLD");
            users.Add("hal", "2#pw#1", card: "TAKEN");
            var manager = users.Manager;
            await manager.UserLoginByPassword("gus", "pw");
            Assert.Equal(BindResultType.CardIDRepeat, await manager.UserCardBind("TAKEN"));

            // Logging out right after the refused bind must not write "TAKEN" back, so gus keeps
            // "OLD".
            await manager.UserLogout(LogoutStatusType.Manual, manager.CurrentUserInfo);

            Assert.Equal("OLD", (await manager.UserNameExist("gus")).UserCard);
        }

        [Fact]
        public async Task Users_are_inserted_updated_deleted_and_found_by_name_and_card_without_regard_to_case()
        {
            var users = new Users();
            var manager = users.Manager;
            var ivy = users.Add("Ivy", "1#pw#1", card: "CardA");
            var jon = users.Add("Jonas", "1#pw#1");
            users.Add("Kim", "1#pw#1");
            // Add returns the same entity it inserted, so a nonzero Id means InsertUser filled it
            // in.
            Assert.NotEqual(0, ivy.Id);

            ivy.Remark = "changed";
            await manager.UpdateUser(ivy);
            Assert.Equal("changed", (await manager.UserNameExist("iVY")).Remark);
            Assert.Equal("Ivy", (await manager.UserCardExist("carda")).Username);
            Assert.Null(await manager.UserCardExist("cardb"));
            // Ivy and Kim both contain an i in some case and Jonas does not; the result is sorted
            // because its order is not asserted.
            Assert.Equal(new[] { "Ivy", "Kim" }, manager.GetUserNameList("I").OrderBy(n => n));

            await manager.DeleteUser(ivy);
            await manager.DeleteUserByID(jon.Id);
            Assert.Null(await manager.UserNameExist("ivy"));
            // One user is deleted by entity and one by id, so only Kim is left.
            Assert.Equal("Kim", Assert.Single(await manager.GetUserList()).Username);
        }

        [Fact]
        public async Task User_lists_hold_roles_one_to_five_and_the_visible_one_lower_roles_plus_the_current_user()
        {
            var users = new Users();
            var manager = users.Manager;
            users.Add("guest", "0#pw#1");
            users.Add("op", "1#pw#1");
            users.Add("tech", "2#pw#1");
            users.Add("admin", "3#pw#1");
            users.Add("peer", "3#pw#1");
            users.Add("maker", "5#pw#1");
            // With nobody logged in, the visible list is empty.
            Assert.Empty(await manager.GetVisibleUserList());

            var all = await manager.GetAllUserList();
            // The guest with role 0 is left out, and Index numbers the rest 1 to 5 in insertion
            // order.
            Assert.Equal(new[] { "op", "tech", "admin", "peer", "maker" }, all.Select(u => u.Username));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, all.Select(u => u.Index));
            Assert.Equal(RoleType.厂商, all.Last().Role);

            await manager.UserLoginByPassword("admin", "pw");
            var visible = await manager.GetVisibleUserList();
            // Admin, with role 3, sees the lower roles and itself, but not peer, which shares its
            // role, nor maker.
            Assert.Equal(new[] { "op", "tech", "admin" }, visible.Select(u => u.Username));
            // Index starts again at 1 in the visible list.
            Assert.Equal(new[] { 1, 2 }, visible.Take(2).Select(u => u.Index));
        }

        [Fact]
        public async Task Logs_are_filtered_and_paged_with_the_total()
        {
            var users = new Users();
            var manager = users.Manager;
            // For i = 0, 2 and 4 the logs are "even" (t0, t2, t4); for i = 1 and 3 they are "odd".
            for (int i = 0; i < 5; i++)
                await manager.InsertModifyLog(new UserModifyLog { UserName = i % 2 == 0 ? "even" : "odd", TargetUser = "t" + i, UserModify = (ushort)UserModifyType.Update });
            users.Add("lou", "1#pw#1");
            await manager.UserLoginByPassword("lou", "pw");
            await manager.UserLogout(LogoutStatusType.Manual, manager.CurrentUserInfo);

            // Page 1 of size 2 over the three "even" logs skips two, which leaves only t4, while
            // total still counts all three.
            var (items, total) = await manager.GetUserModifyLogs(l => l.UserName == "even", 1, 2);
            Assert.Equal(3, total);
            Assert.Equal("t4", Assert.Single(items).TargetUser);
            Assert.Equal((ushort)UserModifyType.Update, items[0].UserModify);
            // Logging in and out adds no modify logs, so the total stays 5.
            Assert.Equal(5, (await manager.GetUserModifyLogs(null, 0, 50)).total);

            // The logout above must have written exactly one operation log for lou.
            var operations = await manager.GetUserOperationLogs(l => l.UserOperation.StartsWith("用户登出"), 0, 50);
            Assert.Equal(1, operations.total);
            Assert.Equal("lou", operations.items[0].UserName);
        }

        [Fact]
        public void Management_functions_are_permitted_when_user_data_files_are_off()
        {
            // With a default config the expected result is true, with the terminal name echoed
            // back.
            var config = new UserConfig();
            config.UserDataFileConfig.ManagementTerminalName = "HQ";
            Assert.Equal((true, "HQ"), new Users(config).Manager.ManagementFuncPermission());
        }
    }
}
