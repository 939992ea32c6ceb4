// Stands in for SQL Server's sqlcmd tool and hands the work on to SQLite through stubs/SqlServer:
//   sqlcmd -S <database file> -i <script.sql> [-i <more.sql>]   runs T-SQL script files (batches split on GO)
//   sqlcmd -S <database file> -Q "<query>"                       runs one query and prints its rows
//   -d <name> names the database: the file <name>.db (in the folder -S names, if -S is a folder)
using Microsoft.Data.SqlClient;
using SqlServerStandIn;

string server = null, database = null, query = null;
var inputs = new List<string>();
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "-S": server = args[i + 1]; break;
        case "-d": database = args[i + 1]; break;
        case "-i": inputs.Add(args[i + 1]); break;
        case "-Q": query = args[i + 1]; break;
        default:
            Console.Error.WriteLine($"sqlcmd: unknown option {args[i]}");
            return 1;
    }
}
if (server == null && database == null || inputs.Count == 0 && query == null)
{
    Console.Error.WriteLine("usage: sqlcmd -S <database file> [-d <name>] (-i <script.sql>)... | -Q \"<query>\"");
    return 1;
}

var file = database == null ? server : Path.Combine(server ?? "", Path.HasExtension(database) ? database : database + ".db");
var connectionString = $"Data Source={file}";
try
{
    foreach (var input in inputs)
        SqlScript.RunFile(connectionString, input);
    if (query != null)
    {
        using var connection = new SqlConnection(connectionString);
        connection.Open();
        using var command = new SqlCommand(query, connection);
        using var reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            Console.WriteLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)));
            var rows = 0;
            while (reader.Read())
            {
                Console.WriteLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(c => reader.IsDBNull(c) ? "NULL" : Convert.ToString(reader.GetValue(c)))));
                rows++;
            }
            Console.WriteLine($"({rows} rows affected)");
        } while (reader.NextResult());
    }
    return 0;
}
catch (Exception e) when (e is SqlException or InvalidOperationException or IOException)
{
    Console.Error.WriteLine($"sqlcmd: {e.Message}");
    return 1;
}
