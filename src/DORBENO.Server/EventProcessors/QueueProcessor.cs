/*
 * Handles a queue workflow event for a work item whose server request is ForwardExistingWorkItem;
 * any other request returns false before any update runs. It compares the event that owns the
 * item's source queue with the current event. If they differ, the item is placed in the queue
 * whose EventId is the current event. If they match, the queue is cleared and the item moves to
 * NextEventId. A single UPDATE on ATWorkItemReference does either, and the method returns true
 * even when no row was changed.
 */
using Microsoft.Data.SqlClient;
using Serilog;
using Microsoft.Extensions.Configuration;
using DORBENO.Core.Models.Processing;
using DORBENO.Server.DataAccess;
using DORBENO.Core.Enums;

namespace DORBENO.Server.EventProcessors;

public class QueueProcessor : EventProcessor
{
    public QueueProcessor(ILogger logger, IConfiguration configuration) : base(logger, configuration)
    {
    }

    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting queue event processing for WorkItemId: {WorkItemId}, EventId: {EventId}, ProcessId: {ProcessId}, SourceQueueId: {SourceQueueId}, ServerRequest: {ServerRequest}", 
            eventData.WorkItemId, eventData.CurrentEventId, processId, eventData.SourceQueueId, eventData.ServerRequest);
        
        // Declared outside the try, so the connection is disposed when the method returns, after
        // any catch has run.
        await using var sqlConnection = new SqlConnection(ConnectionString);

        try
        {
            // Open connection
            await sqlConnection.OpenAsync();
            
            // Get source queue event ID
            Logger.Debug("Retrieving source queue event ID for SourceQueueId: {SourceQueueId}", eventData.SourceQueueId);
            // A null SourceQueueId gives 0, which selects the move branch whenever CurrentEventId
            // is nonzero.
            var sourceQueueEventId = eventData.SourceQueueId != null ? 
                Repository.GetQueueEventId(sqlConnection, eventData.SourceQueueId.Value) : 0;
            Logger.Debug("Source queue event ID: {SourceQueueEventId}", sourceQueueEventId);
            
            var sqlCommand = new SqlCommand("", sqlConnection);
            string sql;
            
            // Build type-specific SQL
            if (eventData.ServerRequest == ServerRequest.ForwardExistingWorkItem)
            {
                Logger.Debug("Processing ForwardExistingWorkItem request");
                
                if (sourceQueueEventId != eventData.CurrentEventId)
                {
                    Logger.Debug("Moving work item to new queue (SourceQueueEventId: {SourceQueueEventId} != CurrentEventId: {CurrentEventId})", 
                        sourceQueueEventId, eventData.CurrentEventId);
                    // Moving to new queue
                    sql = "Update ATWorkItemReference SET QueueId = (SELECT Id FROM ATQueue WHERE EventId = @currentEventId), " +
                          "ServerRequest = 0, ServerRequestParam = NULL, LastActionDate = @currentDate WHERE WorkItemID = @workItemId";
                    // EventID is left unchanged here. If no ATQueue row has this EventId, the
                    // subquery sets QueueId to NULL. If several rows match, SQL Server raises an
                    // error that ends in the catch.
                    sqlCommand.CommandText = sql;
                    sqlCommand.Parameters.AddWithValue("@currentEventId", eventData.CurrentEventId);
                    sqlCommand.Parameters.AddWithValue("@currentDate", DateTime.Now);
                    sqlCommand.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
                    Logger.Information("Work item will be moved to queue for EventId: {CurrentEventId}", eventData.CurrentEventId);
                }
                else
                {
                    Logger.Debug("Queue unchanged (SourceQueueEventId: {SourceQueueEventId} == CurrentEventId: {CurrentEventId}), moving to next event", 
                        sourceQueueEventId, eventData.CurrentEventId);
                    // Same queue, move to next event
                    sql = "Update ATWorkItemReference SET QueueId = NULL, EventID = @nextEventId, " +
                          "ServerRequestParam = NULL, LastActionDate = @currentDate WHERE WorkItemID = @workItemId";
                    // This is the same update InboxProcessor makes when an item is already in its
                    // target queue, except that AssignedTo is not reset.
                    sqlCommand.CommandText = sql;
                    sqlCommand.Parameters.AddWithValue("@nextEventId", eventData.NextEventId);
                    sqlCommand.Parameters.AddWithValue("@currentDate", DateTime.Now);
                    sqlCommand.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
                    Logger.Information("Work item will move to next event: {NextEventId}", eventData.NextEventId);
                }
            }
            else
            {
                Logger.Warning("Unexpected ServerRequest type: {ServerRequest} for WorkItemId: {WorkItemId}", 
                    eventData.ServerRequest, eventData.WorkItemId);
                return false;
            }
            
            Logger.Debug("Executing queue update query: {SqlQuery}", sql);
            var rowsAffected = await sqlCommand.ExecuteNonQueryAsync();
            
            // Zero rows means no ATWorkItemReference row matched the WorkItemID. This only
            // produces a warning, and the method still returns true.
            if (rowsAffected == 0)
            {
                Logger.Warning("No rows affected when updating work item reference for WorkItemId: {WorkItemId}", 
                    eventData.WorkItemId);
            }
            else
            {
                Logger.Debug("Successfully updated {RowsAffected} work item reference(s)", rowsAffected);
            }
            
            Logger.Information("Successfully completed queue processing for WorkItemId: {WorkItemId}", eventData.WorkItemId);
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error in queue processing for WorkItemId: {WorkItemId}, EventId: {EventId}", 
                eventData.WorkItemId, eventData.CurrentEventId);
            return false;
        }
    }
}
