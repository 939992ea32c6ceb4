/*
 * Checks that every service added by the two registration extension methods can be resolved. For
 * the services, a bare collection lists what RegisterServices adds and each entry is resolved from
 * the container ServiceHost builds. For the agent, RegisterDependencies adds to a collection that
 * already holds configuration and a logger, and that same collection is built and resolved.
 * ResolveEach does the resolving in one scope.
 */
using DORBENO.Server.Extensions;
using DORBENO.Services.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace DORBENO.Tests.Registration;

public class RegistrationTests
{
    [Fact]
    public void EveryServiceRegisteredByRegisterServicesResolves()
    {
        using var db = new TestDatabase();
        var registered = new ServiceCollection();
        // This collection is never built; it only lists the descriptors RegisterServices adds.
        registered.RegisterServices(db.Configuration);
        using var provider = ServiceHost.Build(db);
        ResolveEach(registered, provider);
    }

    [Fact]
    public void EveryEventProcessorRegisteredByRegisterDependenciesResolves()
    {
        using var db = new TestDatabase();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(db.Configuration);
        services.AddSingleton<ILogger>(new LoggerConfiguration().CreateLogger());
        services.RegisterDependencies(db.Configuration);
        using var provider = services.BuildServiceProvider();
        ResolveEach(services, provider);
        // RegisterDependencies must register thirteen IEventProcessor implementations.
        Assert.Equal(13, services.Count(d => d.ServiceType == typeof(DORBENO.Core.IEventProcessor)));
    }

    // each registration of the collection (open generics aside) resolves in a scope of the provider
    private static void ResolveEach(IServiceCollection registered, IServiceProvider provider)
    {
        using var scope = provider.CreateScope();
        // Open generic definitions are skipped because they cannot be resolved without type
        // arguments.
        foreach (var d in registered.Where(d => !d.ServiceType.IsGenericTypeDefinition))
        {
            // Keyed registrations are resolved by their key; the others by service type alone.
            var resolved = d.IsKeyedService
                ? scope.ServiceProvider.GetKeyedServices(d.ServiceType, d.ServiceKey)
                : scope.ServiceProvider.GetServices(d.ServiceType);
            // NotEmpty enumerates the result, so each registration is actually constructed.
            Assert.NotEmpty(resolved);
        }
    }
}
