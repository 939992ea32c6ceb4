// Stands in for SQL Server's sqlcmd tool (the part that runs a script): runs a T-SQL script on a SQLite database file through
// SqlConnection/SqlCommand. Batches are split on GO lines and statements on ';'; FOREIGN KEY constraints added by ALTER TABLE are
// moved into their CREATE TABLE, as SQLite takes them only there; an index name met twice gets its table's name before it. Used by the sqlcmd stand-in (Sqlcmd/) and by the tests.
using Microsoft.Data.SqlClient;

namespace SqlServerStandIn;

public static class SqlScript
{
    /// <summary>Runs the T-SQL script file on the database the connection string names (a new file is created).</summary>
    public static void RunFile(string connectionString, string scriptPath) => Run(connectionString, File.ReadAllText(scriptPath));

    /// <summary>Runs T-SQL script text on the database the connection string names, in one transaction; stops at the first error.</summary>
    public static void Run(string connectionString, string script)
    {
        var statements = TSql.RenameRepeatedIndexes(TSql.MoveForeignKeysIntoCreateTable(TSql.SplitBatches(script).SelectMany(TSql.SplitOnSemicolons).ToList()));

        using var connection = new SqlConnection(connectionString);
        connection.Open();
        using (var wal = new SqlCommand("PRAGMA journal_mode = WAL", connection))
            wal.ExecuteNonQuery(); // readers and a writer on separate connections, as the agent runs them, don't block each other

        using var transaction = connection.BeginTransaction();
        foreach (var statement in statements)
        {
            using var command = new SqlCommand(statement, connection, transaction);
            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new InvalidOperationException($"{e.Message}\nin statement:\n{statement}\nas run on SQLite:\n{TSql.Rewrite(statement)}", e);
            }
        }
        transaction.Commit();
    }
}
