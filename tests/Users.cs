/*
 * Test fixture that creates a new temporary folder, runs the schema script into a new SQLite file
 * there, and builds the manager over that file. Add then stores users through that manager.
 */
using Garretor.Repositories;
using Garretor.User.Entities.User;
using Garretor.User.Extensions;
using Microsoft.Data.Sqlite;
using System;
using System.IO;

namespace Garretor.User.Tests
{
    /// <summary>
    /// Builds a GlobalUserManager as its caller does, on a fresh SQLite file with the schema.
    /// </summary>
    public class Users
    {
        public string Folder { get; }
        public string DatabaseFile => Path.Combine(Folder, "JTUser.db");
        public SqliteRepository Repository { get; }
        public GlobalUserManager Manager { get; }

        public Users(UserConfig config = null, string deviceNo = "m01", string folder = null)
        {
            // Each instance gets its own new directory unless a folder is passed in.
            Folder = folder ?? Directory.CreateTempSubdirectory("garretor-user").FullName;
            // With Pooling=False, disposing the connection actually closes the file before the
            // repository opens it.
            using (var connection = new SqliteConnection($"Data Source={DatabaseFile};Pooling=False"))
            {
                connection.Open();
                using var command = connection.CreateCommand();
                // UserSchema.sql is read from the test output directory, so it must be copied
                // there.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "UserSchema.sql"));
                command.ExecuteNonQuery();
            }
            Repository = new SqliteRepository(DatabaseFile);
            // The same repository instance is passed as both repository arguments.
            Manager = new GlobalUserManager(config ?? new UserConfig(), new SqliteFreeSql(DatabaseFile), Repository, Repository, deviceNo);
        }

        /// <summary>
        /// Stores a user as the caller's user screen does: Password holds "role#password#flag".
        /// </summary>
        public UserEntity Add(string username, string rolePasswordFlag, string machineGroup = "", string card = null)
        {
            // The password text is encrypted with the change time formatted as yyyyMMddHHmmss, and
            // PasswordChange stores that same moment.
            var changed = DateTime.Now.AddDays(-1);
            var user = new UserEntity
            {
                Username = username, Dicname = username + "-dic", UserCard = card, MachineGroup = machineGroup,
                Password = EncryptExtension.DesEncrypt(rolePasswordFlag, changed.ToString("yyyyMMddHHmmss")), PasswordChange = changed
            };
            // Wait blocks until the insert finishes, so the returned entity already has its Id.
            Manager.InsertUser(user).Wait();
            return user;
        }
    }
}
