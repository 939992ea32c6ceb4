// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlException): the error SQLite reports, under SqlClient's type.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public sealed class SqlException : DbException
{
    internal SqlException(SqliteException inner) : base(inner.Message, inner)
    {
        HResult = inner.HResult;
    }
}
