using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using System.Runtime.CompilerServices;
using SqlServerStandIn;

namespace DORBENO.Tests;

/// <summary>
/// A fresh GalveVik database for one test: a temporary database file built from src/DORBENO.DatabaseAccess/schema.sql
/// through the SQL Server stand-in (the way `sqlcmd -i schema.sql` builds it), with its connection string and an
/// IConfiguration holding it as ConnectionStrings:GalveVik.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    /// <summary>
    /// Lazy builds the schema file once per test run, even when tests run in parallel.
    /// </summary>
    private static readonly Lazy<string> Template = new(BuildTemplate);

    public TestDatabase()
    {
        // A unique name per test, so parallel tests never share a file.
        FilePath = Path.Combine(Path.GetTempPath(), $"GalveVik-{Guid.NewGuid():N}.db");
        File.Copy(Template.Value, FilePath);
        ConnectionString = $"Data Source={FilePath}";
        Configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:GalveVik"] = ConnectionString })
            .Build();
    }

    public static string RepositoryRoot { get; } = FindRepositoryRoot();

    public string FilePath { get; }

    public string ConnectionString { get; }

    public IConfiguration Configuration { get; }

    public void Dispose()
    {
        SqliteConnection.ClearPool(new SqlConnection(ConnectionString));
        // File.Delete does not throw for a missing file, so the -wal and -shm files need not
        // exist.
        foreach (var file in new[] { FilePath, FilePath + "-wal", FilePath + "-shm" })
            File.Delete(file);
    }

    // the schema is run once; each test gets a copy of the file (no pooling, so the file is whole once the script ends)
    private static string BuildTemplate()
    {
        var path = Path.Combine(Path.GetTempPath(), $"GalveVik-schema-{Guid.NewGuid():N}.db");
        SqlScript.RunFile($"Data Source={path};Pooling=False", Path.Combine(RepositoryRoot, "src", "DORBENO.DatabaseAccess", "schema.sql"));
        // The template is removed when the test process exits.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => File.Delete(path);
        return path;
    }

    // the folder holding Backend.sln: two above this file's source, else above the test binaries
    private static string FindRepositoryRoot([CallerFilePath] string source = "")
    {
        // The walk up from the test binaries comes first. The fallback uses CallerFilePath, the
        // compile-time path of this file, two folders up.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "Backend.sln")))
                return dir.FullName;
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source)!, "..", ".."));
    }
}
