// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlConnection) and hands the work on to SQLite:
// the connection string names a database file ("Data Source=GalveVik.db"); a SQL Server one is taken too,
// its Initial Catalog/Database naming the file (GalveVik -> GalveVik.db).
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient;

public class SqlConnection : SqliteConnection
{
    public SqlConnection(string connectionString) : base(ToSqlite(connectionString))
    {
        // T-SQL functions that SQLite lacks; dates in the text form EF Core's SQLite provider writes
        CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF"), isDeterministic: false);
        CreateFunction("getutcdate", () => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF"), isDeterministic: false);
        CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), isDeterministic: false);
    }

    public new SqlCommand CreateCommand() => new SqlCommand(null, this) { CommandTimeout = DefaultTimeout, Transaction = Transaction };

    protected override DbCommand CreateDbCommand() => CreateCommand();

    public new SqlTransaction BeginTransaction() => new SqlTransaction(this, base.BeginTransaction());

    internal static string ToSqlite(string connectionString)
    {
        var given = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
        string Get(params string[] keys) =>
            keys.Where(given.ContainsKey).Select(k => given[k]?.ToString()).FirstOrDefault(v => !string.IsNullOrEmpty(v));

        var catalog = Get("Initial Catalog", "Database");
        var sqlite = new SqliteConnectionStringBuilder
        {
            DataSource = catalog != null ? (Path.HasExtension(catalog) ? catalog : catalog + ".db") : Get("Data Source", "DataSource", "Filename", "Server"),
            ForeignKeys = true
        };
        foreach (var key in new[] { "Mode", "Cache", "Foreign Keys", "Recursive Triggers", "Default Timeout", "Pooling" })
            if (given.ContainsKey(key)) sqlite[key] = given[key];
        return sqlite.ConnectionString;
    }
}
