/*
 * Finishes a work item that has reached a stop event by asking the work item reference repository
 * to finish it at its current event. It reports success once that call returns.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.Interfaces;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Stop event: finishes the work item; it stays on the stop event and is no longer picked up.
/// </summary>
public class StopProcessor(ILogger logger, IConfiguration configuration, IWorkItemReferenceRepository workItemReferenceRepository)
    : EventProcessor(logger, configuration)
{
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting stop event processing for WorkItemId: {WorkItemId}, EventId: {EventId}",
            eventData.WorkItemId, eventData.CurrentEventId);

        // EventId is the current event rather than NextEventId, so the finish request names the
        // stop event itself, with PendEventId 0 as in the forwarding calls.
        await workItemReferenceRepository.ForwardWorkItemAsync(new ForwardWorkItemServerRequest
            { WorkItemId = eventData.WorkItemId, EventId = eventData.CurrentEventId, PendEventId = 0, ServerRequest = ServerRequest.FinishWorkItem });

        Logger.Information("Work item {WorkItemId} finished", eventData.WorkItemId);
        // There is no failure result of its own: an exception from the repository goes to the
        // caller instead of a false.
        return true;
    }
}
