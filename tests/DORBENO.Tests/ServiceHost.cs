/*
 * Builds the Services' dependency container over a test database: configuration, a plain Serilog
 * logger and the bound JWT options are added before RegisterServices, and the caller disposes the
 * returned provider.
 */
using DORBENO.Core.Models.Configuration;
using DORBENO.Services.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace DORBENO.Tests;

/// <summary>The Services' container as the web host builds it, on a test database.</summary>
public static class ServiceHost
{
    public static ServiceProvider Build(TestDatabase db)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(db.Configuration);
        services.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        // JWT options are bound from their configuration section.
        services.Configure<JwtOptions>(db.Configuration.GetSection(JwtOptions.SectionName));
        services.RegisterServices(db.Configuration);
        return services.BuildServiceProvider();
    }
}
