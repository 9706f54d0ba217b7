// Part of the stand-ins for FreeSql and Garretor.Repositories: opens the SQLite file anew for each call
// (no pooling, so a file replaced under them is read afresh) and maps rows to entities, one column a
// property, the table named after the entity class.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;

internal static class SqliteRows
{
    internal static SqliteConnection Open(string databaseFile)
    {
        var connection = new SqliteConnection($"Data Source={databaseFile};Pooling=False");
        connection.Open();
        return connection;
    }

    internal static List<T> Read<T>(SqliteCommand command) where T : new()
    {
        var rows = new List<T>();
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var row = new T();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var property = typeof(T).GetProperty(reader.GetName(i));
                if (property == null || reader.IsDBNull(i))
                    continue;
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(row, type == typeof(DateTime)
                    ? reader.GetDateTime(i)
                    : Convert.ChangeType(reader.GetValue(i), type, CultureInfo.InvariantCulture));
            }
            rows.Add(row);
        }
        return rows;
    }
}
