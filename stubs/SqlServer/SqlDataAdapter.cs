// Stands in for SQL Server (Microsoft.Data.SqlClient.SqlDataAdapter): fills DataSets through a SqlCommand on SQLite.
using System.Data.Common;

namespace Microsoft.Data.SqlClient;

public sealed class SqlDataAdapter : DbDataAdapter
{
    public SqlDataAdapter()
    {
    }

    public SqlDataAdapter(SqlCommand selectCommand) => SelectCommand = selectCommand;

    public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        : this(new SqlCommand(selectCommandText, selectConnection))
    {
    }

    public new SqlCommand SelectCommand
    {
        get => (SqlCommand)base.SelectCommand;
        set => base.SelectCommand = value;
    }
}
