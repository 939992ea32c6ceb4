/*
 * Advances a work item past a decision step. It reads the decision from the text after the colon
 * in LastAction, then finds the matching decision-type row in ATEventDefinition for the current
 * process and event name. It writes that row's NextEventId into ATWorkItemReference. A missing
 * separator or a missing definition throws, and the catch wraps every exception in an
 * InvalidOperationException, so the method either returns true or throws and never returns false.
 */
using DORBENO.Core.Models.Processing;
using DORBENO.Server.DataAccess;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using static DORBENO.Server.StoreTypes;

namespace DORBENO.Server.EventProcessors;

public class DecisionProcessor(ILogger logger, IConfiguration configuration)
    : EventProcessor(logger, configuration)
{
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting decision event processing for WorkItemId: {WorkItemId}, EventId: {EventId}, Action: {LastAction}", 
            eventData.WorkItemId, eventData.CurrentEventId, eventData.LastAction);
            
        // The connection is opened before the try block, so a failure to open reaches the caller
        // unwrapped and is not logged by the catch below; the connection is disposed when the
        // method ends.
        await using SqlConnection sqlConnection = new(ConnectionString);
        
            await sqlConnection.OpenAsync();
            Logger.Debug("Database connection opened for decision processing");
            
            try
            {
                // Get the decision value by itself
                var indexOf = eventData.LastAction.IndexOf(":");
                // A null LastAction already fails on the IndexOf call with a
                // NullReferenceException, which the catch wraps; without a colon there is no
                // decision to route on, so the step fails instead of picking a branch.
                if (indexOf == -1)
                {
                    Logger.Warning("Invalid LastAction format, no ':' separator found: {LastAction}", eventData.LastAction);
                    throw new InvalidOperationException($"Invalid LastAction format: {eventData.LastAction}");
                }
                
                // Everything after the first colon is the decision, so "Review:Approve" gives
                // "approve" and "Review:Yes:No" gives "yes:no"; lowering it pairs with
                // LOWER(Action) in the query, so the match ignores case on both sides.
                var decision = eventData.LastAction[(indexOf + 1)..].ToLower(); // lowercase to remove case sensitiveness
                Logger.Debug("Extracted decision from LastAction: '{Decision}'", decision);

                Logger.Debug("Looking up next event for ProcessId: {ProcessId}, EventName: {EventName}, Decision: {Decision}", 
                    processId, eventData.CurrentEventName, decision);
                    
                var queryEventName =
                    """
                    SELECT NextEventId FROM ATEventDefinition With (NoWait)
                    where ProcessId = @currentProcessID
                      AND EventName = @currentEventName
                      And EventTypeId = @eventTypeId
                      And LOWER(Action) = @lastActionDecision
                    """;
                
                // The lookup is narrowed to this process, the current event name, the decision
                // event type and the lowered action text.
                var decisionEventId = Repository.GetRecordValue(sqlConnection, queryEventName, new Dictionary<string, object>()
                {
                    {"@currentProcessID", processId },
                    {"@currentEventName", eventData.CurrentEventName },
                    {"@eventTypeId", (int)eventTypeId.DecisionEvent },
                    {"@lastActionDecision", decision }
                });
                
                // A null from GetRecordValue is treated as an unconfigured branch, and the step
                // fails without touching the work item reference row.
                if (decisionEventId == null)
                {
                    Logger.Warning("No next event found for decision. ProcessId: {ProcessId}, EventName: {EventName}, Decision: {Decision}", 
                        processId, eventData.CurrentEventName, decision);
                    throw new InvalidOperationException($"No next event defined for decision '{decision}' in event '{eventData.CurrentEventName}'");
                }

                Logger.Information("Found next event: {NextEventId} for decision: {Decision}", decisionEventId, decision);

                // This Updates the work item Reference table to move to the next event
                Logger.Debug("Updating work item reference to EventId: {NextEventId} for WorkItemId: {WorkItemId}", 
                    decisionEventId, eventData.WorkItemId);
                    
                // Moving to the next event also clears the pending-event fields, the server
                // request parameter and SourceQueueId, and marks the request as decision complete,
                // so nothing pending from the old event stays on the row.
                const string queryUpdateNextEvent =
                    
                    """
                                UPDATE ATWorkItemReference
                                SET EventID = @nextEventId,
                                    PendEventId = 0,
                                    PendQueueId = null,
                                    PendExpirationTime = NULL,
                                    ServerRequest = @serverRequest,
                                    ServerRequestParam = NULL,
                                    LastActionDate = @lastActionDate,
                                    SourceQueueId = NULL
                                WHERE WorkItemID = @workItemId
                    """;

                await using SqlCommand cmd = new(queryUpdateNextEvent, sqlConnection);
                cmd.Parameters.AddWithValue("@nextEventId", decisionEventId);
                cmd.Parameters.AddWithValue("@serverRequest", (int)serverRequestTypes.ServerRequestDecisionComplete);
                // DateTime.Now records local server time, not UTC.
                cmd.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
                cmd.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);

                var rowsAffected = await cmd.ExecuteNonQueryAsync();
                // Zero rows means no reference row exists for this WorkItemId; it is only logged,
                // and the method still returns true.
                if (rowsAffected == 0)
                {
                    Logger.Warning("No rows affected when updating work item reference for WorkItemId: {WorkItemId}", eventData.WorkItemId);
                }
                else
                {
                    Logger.Debug("Successfully updated {RowsAffected} work item reference(s)", rowsAffected);
                }

                Logger.Information("Successfully completed decision event processing for WorkItemId: {WorkItemId}, moved to EventId: {NextEventId}", 
                    eventData.WorkItemId, decisionEventId);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error processing decision event for WorkItemId: {WorkItemId}, EventId: {EventId}, LastAction: {LastAction}",
                    eventData.WorkItemId, eventData.CurrentEventId, eventData.LastAction);
                // Every failure, including the two InvalidOperationExceptions thrown above, is
                // logged with the work item and action, then rethrown with the original kept as
                // the inner exception.
                throw new InvalidOperationException($"Error processing decision event: {ex.Message}", ex);
            }
      
        return true;
    }
}
