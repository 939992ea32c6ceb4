/*
 * Shared base for event processors: it checks the logger and configuration for null and resolves
 * the database connection string once. Subclasses read it through ConnectionString when they
 * implement ProcessEventAsync.
 */
using DORBENO.Core;
using DORBENO.Core.Models.Processing;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace DORBENO.Server.EventProcessors;

public abstract class EventProcessor : IEventProcessor
{
    protected readonly ILogger Logger;
    protected readonly string ConnectionString;
    private readonly IConfiguration Configuration;

    protected EventProcessor(ILogger logger, IConfiguration configuration)
    {
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        // A missing "GalveVik" connection string fails construction rather than the first
        // processed event.
        ConnectionString = Configuration.GetConnectionString("GalveVik") ?? throw new InvalidOperationException("Connection string 'GalveVik' not found.");
    }

    public abstract Task<bool> ProcessEventAsync(EventModel eventData, int processId);
}
