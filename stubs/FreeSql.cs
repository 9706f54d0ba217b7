// Stand-in for FreeSql's IFreeSql, which NuGet does not serve here: Select<T>() with the members
// GlobalUserManager calls, on a SQLite file. ToSql puts no value into the SQL text: it names
// parameters whose values this IFreeSql keeps, and WithSql on a later Select binds them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public interface IFreeSql
{
    SqliteSelect<T> Select<T>() where T : class, new();
}

public class SqliteFreeSql : IFreeSql
{
    private readonly string _databaseFile;
    private readonly ConcurrentDictionary<string, object> _parameters = new ConcurrentDictionary<string, object>();
    private int _parameterCount;

    public SqliteFreeSql(string databaseFile)
    {
        _databaseFile = databaseFile;
    }

    public SqliteSelect<T> Select<T>() where T : class, new()
    {
        return new SqliteSelect<T>(this);
    }

    internal string AddParameter(object value)
    {
        var name = "@p" + Interlocked.Increment(ref _parameterCount);
        _parameters[name] = value ?? DBNull.Value;
        return name;
    }

    internal List<T> Query<T>(string sql) where T : new()
    {
        using var connection = SqliteRows.Open(_databaseFile);
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (Match name in Regex.Matches(sql, @"@p\d+"))
        {
            if (_parameters.TryRemove(name.Value, out var value))
                command.Parameters.AddWithValue(name.Value, value);
        }
        return SqliteRows.Read<T>(command);
    }
}

public class SqliteSelect<T> where T : class, new()
{
    private readonly SqliteFreeSql _freeSql;
    private string _where;
    private string _sql;

    internal SqliteSelect(SqliteFreeSql freeSql)
    {
        _freeSql = freeSql;
    }

    /// <summary>Takes u => u.Member == value and u => u.Member.Contains(value).</summary>
    public SqliteSelect<T> Where(Expression<Func<T, bool>> predicate)
    {
        // Each call replaces the earlier condition, unlike FreeSql, where chained Where calls are
        // joined with AND. Only equality or Contains on a member is taken here, while FreeSql
        // translates far more expressions.
        _where = predicate.Body switch
        {
            BinaryExpression { NodeType: ExpressionType.Equal, Left: MemberExpression member } equal
                => $"a.\"{member.Member.Name}\" = {_freeSql.AddParameter(Value(equal.Right))}",
            MethodCallExpression { Method.Name: "Contains", Object: MemberExpression member } contains
                => $"a.\"{member.Member.Name}\" LIKE {_freeSql.AddParameter($"%{Value(contains.Arguments[0])}%")}",
            _ => throw new NotSupportedException(predicate.ToString())
        };
        return this;
    }

    public string ToSql()
    {
        return $"SELECT a.* FROM \"{typeof(T).Name}\" a WHERE ({_where})";
    }

    public SqliteSelect<T> WithSql(string sql)
    {
        _sql = sql;
        return this;
    }

    public Task<T> FirstAsync()
    {
        // Runs the query at once and hands back a finished task, where FreeSql reads
        // asynchronously.
        return Task.FromResult(_freeSql.Query<T>($"SELECT * FROM ({_sql ?? ToSql()}) LIMIT 1").FirstOrDefault());
    }

    public List<T> ToList(string field)
    {
        return _freeSql.Query<T>($"SELECT a.\"{field}\" FROM ({_sql ?? ToSql()}) a");
    }

    private static object Value(Expression expression)
    {
        return Expression.Lambda(expression).Compile().DynamicInvoke();
    }
}
