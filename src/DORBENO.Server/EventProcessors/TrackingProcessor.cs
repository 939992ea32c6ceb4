using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.Interfaces;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Tracking event: its tracking record is written by the worker on arrival (as for every event
/// with a tracking definition); the processor moves the work item on to the next event.
/// </summary>
public class TrackingProcessor(ILogger logger, IConfiguration configuration, IWorkItemReferenceRepository workItemReferenceRepository)
    : EventProcessor(logger, configuration)
{
    /// <summary>
    /// Only forwards to NextEventId. Nothing else is read or written here.
    /// </summary>
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting tracking event processing for WorkItemId: {WorkItemId}, EventId: {EventId}",
            eventData.WorkItemId, eventData.CurrentEventId);

        await workItemReferenceRepository.ForwardWorkItemAsync(new ForwardWorkItemServerRequest
            { WorkItemId = eventData.WorkItemId, EventId = eventData.NextEventId, PendEventId = 0, ServerRequest = ServerRequest.ForwardExistingWorkItem });

        Logger.Information("Work item {WorkItemId} moved to EventId: {NextEventId}", eventData.WorkItemId, eventData.NextEventId);
        return true;
    }
}
