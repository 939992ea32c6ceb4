/*
 * Registers the server's services: database access, the message processor, and one event processor
 * for each ATEventType listed. Each processor is a keyed scoped service. A consumer gets the
 * processor for an event by passing that event's type as the key, and each scope gets its own
 * instance.
 */
using DORBENO.Core;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.DatabaseAccess.Extensions;
using DORBENO.Server.EventProcessors;
using DORBENO.Services.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;

namespace DORBENO.Server.Extensions;

internal static class ServiceCollectionExtensions
{
    /// <summary>
    /// Returns the same collection, so further registrations can be chained onto it.
    /// </summary>
    internal static IServiceCollection RegisterDependencies(this IServiceCollection services, IConfiguration configuration)
    {
        // database
        services.RegisterDatabaseAccess(configuration);

        // add helpers
        services.AddTransient<IMessageProcessor, MessageProcessor>();

        // register processors
        services.AddKeyedScoped<IEventProcessor, StartProcessor>(ATEventType.Start);
        services.AddKeyedScoped<IEventProcessor, StopProcessor>(ATEventType.Stop);
        services.AddKeyedScoped<IEventProcessor, QueueProcessor>(ATEventType.Queue);
        // The User event type is served by InboxProcessor. The key, not the class name, decides
        // which processor handles an event.
        services.AddKeyedScoped<IEventProcessor, InboxProcessor>(ATEventType.User);
        services.AddKeyedScoped<IEventProcessor, TrackingProcessor>(ATEventType.Tracking);
        services.AddKeyedScoped<IEventProcessor, MailProcessor>(ATEventType.Mail);
        services.AddKeyedScoped<IEventProcessor, DecisionProcessor>(ATEventType.Decision);
        // Code events are handled by CodeProcessor, which runs an external program.
        services.AddKeyedScoped<IEventProcessor, CodeProcessor>(ATEventType.Code);
        services.AddKeyedScoped<IEventProcessor, TimerProcessor>(ATEventType.Timer);
        services.AddKeyedScoped<IEventProcessor, SetDataProcessor>(ATEventType.SetData);
        services.AddKeyedScoped<IEventProcessor, RuleProcessor>(ATEventType.Rule);
        services.AddKeyedScoped<IEventProcessor, ExportProcessor>(ATEventType.Export);
        services.AddKeyedScoped<IEventProcessor, ConvertProcessor>(ATEventType.Convert);

        return services;
    }
}
