// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlTransaction) and hands the work on to a SQLite transaction.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public sealed class SqlTransaction : DbTransaction
{
    private readonly SqlConnection _connection;

    internal SqlTransaction(SqlConnection connection, SqliteTransaction transaction)
    {
        _connection = connection;
        Inner = transaction;
    }

    internal SqliteTransaction Inner { get; }

    public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
    /// <summary>
    /// Still gives the connection after Commit or Rollback; SqlClient's Connection is null by then.
    /// </summary>
    protected override DbConnection DbConnection => _connection;
    public override void Commit() => Inner.Commit();
    public override void Rollback() => Inner.Rollback();

    protected override void Dispose(bool disposing)
    {
        if (disposing) Inner.Dispose();
        base.Dispose(disposing);
    }
}
