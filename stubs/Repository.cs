// Stand-in for the maker's shared library Garretor.Repositories, not to be had here:
// the repository members GlobalUserManager calls, and one implementation of them on a SQLite file.
using Garretor.Entities;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace Garretor.Repositories
{
    public interface IRepository
    {
        /// <summary>Stores the entity and sets its Id.</summary>
        Task InsertAsync<T>(T entity) where T : Entity;
        Task UpdateAsync<T>(T entity) where T : Entity;
        Task DeleteAsync<T>(long id) where T : Entity;
        /// <summary>The first row that fits; null when none does. The stand-in reads alike either way of readOnly.</summary>
        Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate, bool readOnly) where T : Entity, new();
        /// <summary>One page of the rows that fit (all rows for a null predicate), pageIndex counting from 0, and how many fit.</summary>
        Task<(List<T> items, long total)> GetListAsync<T>(Expression<Func<T, bool>> predicate, int pageIndex = 0, int pageSize = int.MaxValue) where T : Entity, new();
    }

    public class SqliteRepository : IRepository
    {
        private readonly string _databaseFile;

        public SqliteRepository(string databaseFile)
        {
            _databaseFile = databaseFile;
        }

        public async Task InsertAsync<T>(T entity) where T : Entity
        {
            var columns = Columns<T>();
            using var connection = SqliteRows.Open(_databaseFile);
            using var command = Command(connection, entity, columns,
                $"INSERT INTO \"{typeof(T).Name}\" ({string.Join(", ", columns.Select(c => $"\"{c.Name}\""))}) " +
                $"VALUES ({string.Join(", ", columns.Select(c => "@" + c.Name))}); SELECT last_insert_rowid();");
            entity.Id = (long)await command.ExecuteScalarAsync();
        }

        public async Task UpdateAsync<T>(T entity) where T : Entity
        {
            var columns = Columns<T>();
            using var connection = SqliteRows.Open(_databaseFile);
            using var command = Command(connection, entity, columns,
                $"UPDATE \"{typeof(T).Name}\" SET {string.Join(", ", columns.Select(c => $"\"{c.Name}\" = @{c.Name}"))} WHERE \"Id\" = @Id");
            command.Parameters.AddWithValue("@Id", entity.Id);
            await command.ExecuteNonQueryAsync();
        }

        public async Task DeleteAsync<T>(long id) where T : Entity
        {
            using var connection = SqliteRows.Open(_databaseFile);
            using var command = connection.CreateCommand();
            command.CommandText = $"DELETE FROM \"{typeof(T).Name}\" WHERE \"Id\" = @Id";
            command.Parameters.AddWithValue("@Id", id);
            await command.ExecuteNonQueryAsync();
        }

        public Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate, bool readOnly) where T : Entity, new()
        {
            return Task.FromResult(ReadAll<T>().FirstOrDefault(predicate.Compile()));
        }

        public Task<(List<T> items, long total)> GetListAsync<T>(Expression<Func<T, bool>> predicate, int pageIndex = 0, int pageSize = int.MaxValue) where T : Entity, new()
        {
            var rows = predicate == null ? ReadAll<T>() : ReadAll<T>().Where(predicate.Compile()).ToList();
            return Task.FromResult((rows.Skip(pageIndex * pageSize).Take(pageSize).ToList(), (long)rows.Count));
        }

        private List<T> ReadAll<T>() where T : new()
        {
            using var connection = SqliteRows.Open(_databaseFile);
            using var command = connection.CreateCommand();
            command.CommandText = $"SELECT * FROM \"{typeof(T).Name}\"";
            return SqliteRows.Read<T>(command);
        }

        private static List<PropertyInfo> Columns<T>()
        {
            return typeof(T).GetProperties().Where(p => p.Name != nameof(Entity.Id)).ToList();
        }

        private static SqliteCommand Command<T>(SqliteConnection connection, T entity, List<PropertyInfo> columns, string sql)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var column in columns)
                command.Parameters.AddWithValue("@" + column.Name, column.GetValue(entity) ?? DBNull.Value);
            return command;
        }
    }
}
