// The README's example: does the operator program's part and no more. It makes a fresh JTUser.db,
// builds a GlobalUserManager on the SQLite stand-ins of stubs/ and goes through the main calls.
using Garretor.Repositories;
using Garretor.User;
using Garretor.User.Entities.User;
using Garretor.User.Enums;
using Garretor.User.Extensions;
using Microsoft.Data.Sqlite;
using System;
using System.IO;

// A new temp folder each run, so the schema script always runs on an empty database file.
var folder = Directory.CreateTempSubdirectory("garretor-example").FullName;
var database = Path.Combine(folder, "JTUser.db");
// Pooling is off so that disposing the connection really closes the file before the manager opens
// it.
using (var connection = new SqliteConnection($"Data Source={database};Pooling=False"))
{
    connection.Open();
    using var command = connection.CreateCommand();
    // The schema script is read from beside the executable, and the tables must exist before the
    // manager is built.
    command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "UserSchema.sql"));
    command.ExecuteNonQuery();
}
Console.WriteLine($"database: {database}");

var repository = new SqliteRepository(database);
// The one repository fills both repository parameters, and the SQL layer opens the same file.
var manager = new GlobalUserManager(new UserConfig(), new SqliteFreeSql(database), repository, repository, "M01");
manager.OnUserLoginChanged += (sender, user) => Console.WriteLine($"  OnUserLoginChanged: {user.Username} ({user.Role})");
manager.OnUserLogoutChanged += (status, user) => Console.WriteLine($"  OnUserLogoutChanged: {user.Username} ({status})");
manager.UserLoginedResultCallBack += (sender, result) => Console.WriteLine($"  UserLoginedResultCallBack: {result.LoginResultType}");

// The same time serves as PasswordChange and, formatted as yyyyMMddHHmmss, as the DES key. The
// plain text is role#password#flag, and a final 0 makes the first correct login come back as
// FristTime.
var created = DateTime.Now;
await manager.InsertUser(new UserEntity
{
    Username = "admin", Dicname = "管理员", MachineGroup = "", PasswordChange = created,
    Password = EncryptExtension.DesEncrypt("3#123456#0", created.ToString("yyyyMMddHHmmss"))
});
Console.WriteLine("InsertUser(admin, role 3, first password 123456)");
Console.WriteLine($"UserLoginByPassword(admin, 123456): {(await manager.UserLoginByPassword("admin", "123456")).LoginResultType}");
// A first-time user's old password is not checked here. A successful reset logs the user out,
// which is why the next line logs in again.
Console.WriteLine($"CurrentUserPasswordReset(s3cret): {await manager.CurrentUserPasswordReset(manager.CurrentUserInfo, "s3cret", "123456")}");
Console.WriteLine($"UserLoginByPassword(admin, s3cret): {(await manager.UserLoginByPassword("admin", "s3cret")).LoginResultType}");
Console.WriteLine($"UserCardBind(CARD-01): {await manager.UserCardBind("CARD-01")}");
Console.WriteLine($"UserLogout: {await manager.UserLogout(LogoutStatusType.Manual, manager.CurrentUserInfo)}");
// Card numbers are matched without regard to case, so card-01 finds CARD-01.
Console.WriteLine($"UserLoginByCard(card-01): {(await manager.UserLoginByCard("card-01")).LoginResultType}");
Console.WriteLine("GetVisibleUserList:");
foreach (var user in await manager.GetVisibleUserList())
    Console.WriteLine($"  {user.Username} {user.Dicname} {user.Role} card {user.UserCard}");
// A null filter takes all logs, page 0 of 50. The first-time login wrote none, so only the later
// logins and logouts show.
var (logs, total) = await manager.GetUserOperationLogs(null, 0, 50);
Console.WriteLine($"GetUserOperationLogs: {total}");
foreach (var log in logs)
    Console.WriteLine($"  {log.CreationTime:HH:mm:ss} {log.UserName} {log.OperateMachine} {log.UserOperation}");
Console.WriteLine($"UserLogout: {await manager.UserLogout(LogoutStatusType.Manual, manager.CurrentUserInfo)}");
