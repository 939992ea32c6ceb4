using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Server.DataAccess;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Start event: moves a new work item on from the start event (of the latest process version) to its next event.
/// </summary>
public class StartProcessor(ILogger logger, IConfiguration configuration, IWorkItemReferenceRepository workItemReferenceRepository)
    : EventProcessor(logger, configuration)
{
    /// <summary>
    /// The next event is read by CurrentEventId rather than taken from eventData.NextEventId. A
    /// missing row throws, and the value is parsed with int.Parse.
    /// </summary>
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting start event processing for WorkItemId: {WorkItemId}, EventId: {EventId}",
            eventData.WorkItemId, eventData.CurrentEventId);

        await using SqlConnection sqlConnection = new(ConnectionString);
        await sqlConnection.OpenAsync();

        // The worker may have set the start event of a later process version: take that event's next event
        var nextEventId = Repository.GetRecordValue(sqlConnection, "SELECT NextEventID FROM ATEventDefinition WHERE EventID = @eventId",
            new Dictionary<string, object> { { "@eventId", eventData.CurrentEventId } })
            ?? throw new InvalidOperationException($"No next event defined for start event {eventData.CurrentEventId}");

        await workItemReferenceRepository.ForwardWorkItemAsync(new ForwardWorkItemServerRequest
            { WorkItemId = eventData.WorkItemId, EventId = int.Parse(nextEventId), PendEventId = 0, ServerRequest = ServerRequest.ForwardExistingWorkItem });

        Logger.Information("Work item {WorkItemId} started, moved to EventId: {NextEventId}", eventData.WorkItemId, nextEventId);
        return true;
    }
}
