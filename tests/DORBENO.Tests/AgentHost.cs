/*
 * Builds the process agent's host for tests. It first runs the seed script against the test
 * database, then registers the Worker, its options and the application's dependencies on a
 * configuration that points at that database with host name localhost. The host comes back
 * unstarted, so the caller decides when it starts and must dispose it.
 */
using DORBENO.Server;
using DORBENO.Server.Configuration;
using DORBENO.Server.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SqlServerStandIn;

namespace DORBENO.Tests;

/// <summary>The process agent's host as Program.cs builds it, for HostName localhost, on a test database seeded by a script.</summary>
public static class AgentHost
{
    public static IHost Build(TestDatabase db, string seedScript, Serilog.ILogger logger)
    {
        SqlScript.RunFile(db.ConnectionString, Path.Combine(TestDatabase.RepositoryRoot, "tests", "DORBENO.Tests", seedScript));
        var builder = Host.CreateApplicationBuilder();
        // Added before any registration reads builder.Configuration, so RegisterDependencies and
        // the ProcessAgent binding both see the test connection string and host name.
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ConnectionStrings:GalveVik"] = db.ConnectionString,
            ["ProcessAgent:HostName"] = "localhost"
        });
        builder.Services.AddSingleton(logger);
        builder.Services.Configure<ProcessAgent>(builder.Configuration.GetSection("ProcessAgent"));
        builder.Services.AddHostedService<Worker>();
        builder.Services.RegisterDependencies(builder.Configuration);
        return builder.Build();
    }
}
