// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlParameter, SqlParameterCollection) and hands the work on to SQLite:
// a SqlParameter is a SqliteParameter, so EF Core's raw SQL (SQLite provider) takes it as it is.
using System.Data;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public class SqlParameter : SqliteParameter
{
    public SqlParameter(string parameterName, object value) : base(parameterName, value)
    {
    }

    public SqlParameter(string parameterName, SqlDbType dbType) : base(parameterName, ToSqlite(dbType))
    {
    }

    public SqlParameter(string parameterName, SqlDbType dbType, int size) : base(parameterName, ToSqlite(dbType), size)
    {
    }

    private static SqliteType ToSqlite(SqlDbType type) => type switch
    {
        SqlDbType.Int or SqlDbType.BigInt or SqlDbType.SmallInt or SqlDbType.TinyInt or SqlDbType.Bit => SqliteType.Integer,
        SqlDbType.Float or SqlDbType.Real => SqliteType.Real,
        SqlDbType.Binary or SqlDbType.VarBinary or SqlDbType.Image or SqlDbType.Timestamp => SqliteType.Blob,
        _ => SqliteType.Text
    };
}

/// <summary>The parameters of a <see cref="SqlCommand"/>: the members the code calls, over the SQLite command's own collection.</summary>
public sealed class SqlParameterCollection
{
    private readonly SqliteParameterCollection _parameters;

    internal SqlParameterCollection(SqliteParameterCollection parameters) => _parameters = parameters;

    public SqlParameter AddWithValue(string parameterName, object value) => Add(new SqlParameter(parameterName, value));

    public SqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(new SqlParameter(parameterName, sqlDbType));

    public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size) => Add(new SqlParameter(parameterName, sqlDbType, size));

    private SqlParameter Add(SqlParameter parameter)
    {
        _parameters.Add(parameter);
        return parameter;
    }

    public void Clear() => _parameters.Clear();
}
