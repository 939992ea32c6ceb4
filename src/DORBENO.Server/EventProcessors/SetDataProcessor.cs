/*
 * Runs a set data event. It reads every ATSetData row of the process and event and resolves each
 * value with RuleProcessor.GetValueAsync. It then looks up the field's id, writes the value
 * through AssignFolderFieldValueFromQueryTriggerProcessor, and finally forwards the work item to
 * the event's NextEventId. Rows are handled one after another on one connection with no
 * transaction around them, so a failure partway leaves earlier fields written and the item not
 * forwarded. With no rows, the item is forwarded at once.
 */
using System.Data;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Server.DataAccess;
using DORBENO.Server.Helpers.TriggerProcessors;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Serilog;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Set data event: sets each folder field its ATSetData rows name (Variable) to the value they give
/// (FromType/Value, as RuleProcessor reads values), then moves the work item on to the next event.
/// </summary>
public class SetDataProcessor(ILogger logger, IConfiguration configuration, IMessageProcessor messageProcessor, IWorkItemReferenceRepository workItemReferenceRepository)
    : EventProcessor(logger, configuration)
{
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting set data event processing for WorkItemId: {WorkItemId}, EventId: {EventId}",
            eventData.WorkItemId, eventData.CurrentEventId);

        await using SqlConnection sqlConnection = new(ConnectionString);
        await sqlConnection.OpenAsync();

        await using var cmdSetData = new SqlCommand(
            "SELECT Variable, FromType, Value FROM ATSetData WHERE ProcessID = @processId AND EventName = @eventName", sqlConnection);
        cmdSetData.Parameters.AddWithValue("@processId", processId);
        cmdSetData.Parameters.AddWithValue("@eventName", eventData.CurrentEventName);
        var setData = new DataTable();
        new SqlDataAdapter(cmdSetData).Fill(setData);

        // Rows are handled in the order the query returns them, each fully written before the next
        // one is read.
        foreach (DataRow row in setData.Rows)
        {
            var fieldName = row["Variable"].ToString();
            var value = await RuleProcessor.GetValueAsync(sqlConnection, messageProcessor, eventData, processId, row["FromType"].ToString(), row["Value"].ToString());

            // The field must exist in this process under that name as the database compares it;
            // otherwise the event throws.
            var fieldId = Repository.GetRecordValue(sqlConnection, "SELECT [FieldID] FROM [ATFieldDefinition] WHERE [FieldName] = @fieldName AND [ProcessID] = @processId",
                new Dictionary<string, object> { { "@fieldName", fieldName }, { "@processId", processId } })
                ?? throw new InvalidOperationException($"Folder field '{fieldName}' is not defined in process {processId}");

            // The folder field is written as the assign-from-query trigger writes it, from a query giving the value
            var assignAction = JsonConvert.SerializeObject(new
            {
                SqlQuery = "SELECT N'" + value?.Replace("'", "''") + "'",
                ProcessId = processId,
                FieldId = int.Parse(fieldId)
            });
            // The value becomes a Unicode literal with its single quotes doubled, so it's becomes
            // N'it''s', and a null value gives N''. A false result from the trigger throws, naming
            // the value and field.
            if (!await new AssignFolderFieldValueFromQueryTriggerProcessor().ProcessTrigger(sqlConnection, assignAction, eventData.WorkItemId))
                throw new InvalidOperationException($"Value '{value}' does not suit folder field '{fieldName}'");

            Logger.Debug("Set folder field {FieldName} to '{Value}' for WorkItemId: {WorkItemId}", fieldName, value, eventData.WorkItemId);
        }

        // Unlike RuleProcessor, the target comes from eventData.NextEventId instead of a query.
        await workItemReferenceRepository.ForwardWorkItemAsync(new ForwardWorkItemServerRequest
            { WorkItemId = eventData.WorkItemId, EventId = eventData.NextEventId, PendEventId = 0, ServerRequest = ServerRequest.ForwardExistingWorkItem });

        // The count is of ATSetData rows, which equals the fields set, because any failing row
        // throws before this point.
        Logger.Information("Set {Count} folder field(s) for work item {WorkItemId}, moved to EventId: {NextEventId}",
            setData.Rows.Count, eventData.WorkItemId, eventData.NextEventId);
        return true;
    }
}
