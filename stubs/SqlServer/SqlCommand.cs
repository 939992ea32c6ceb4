// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlCommand) and hands the work on to SQLite:
// the T-SQL set as CommandText is rewritten for SQLite (see TSql), rows come back typed as SQL Server gives them
// (see SqlDataReader), and SQLite's errors surface as SqlException. EF Core's commands are SqlCommands too,
// as its connection is a SqlConnection (see UseSqlServer).
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public class SqlCommand : SqliteCommand
{
    private string _commandText;
    private string[] _parameterNames = [];

    public SqlCommand(string cmdText, SqlConnection connection) : base(cmdText, connection)
    {
    }

    public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
        : base(cmdText, connection, transaction?.Inner)
    {
    }

    public override string CommandText
    {
        get => _commandText ?? "";
        set
        {
            _commandText = value;
            base.CommandText = TSql.Rewrite(value);
            _parameterNames = TSql.ParameterNames(base.CommandText);
        }
    }

    public new SqlParameterCollection Parameters => new(base.Parameters);

    public override int ExecuteNonQuery() => Run(base.ExecuteNonQuery);

    public override object ExecuteScalar()
    {
        using var reader = ExecuteReader();
        return reader.Read() ? reader.GetValue(0) : null;
    }

    public new SqlDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

    public new SqlDataReader ExecuteReader(CommandBehavior behavior) => new(Run(() => base.ExecuteReader(behavior)));

    public new Task<SqlDataReader> ExecuteReaderAsync() => ExecuteReaderAsync(CancellationToken.None);

    public new Task<SqlDataReader> ExecuteReaderAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(ExecuteReader());
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

    protected override Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult<DbDataReader>(ExecuteReader(behavior));
    }

    // T-SQL matches parameter names whatever their case (@lastActionid is @lastActionId), SQLite only in the same case
    private void MatchParameterNames()
    {
        foreach (SqliteParameter parameter in base.Parameters)
        {
            var name = parameter.ParameterName.StartsWith('@') ? parameter.ParameterName : "@" + parameter.ParameterName;
            if (Array.IndexOf(_parameterNames, name) >= 0) continue;
            var match = _parameterNames.FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (match != null) parameter.ParameterName = match;
        }
    }

    private T Run<T>(Func<T> execute)
    {
        MatchParameterNames();
        try
        {
            return execute();
        }
        catch (SqliteException e)
        {
            throw new SqlException(e);
        }
    }
}
