/*
 * Handles an inbox workflow event for one work item. It looks up the queue tied to the current
 * event, and if the item already sits in that queue, it moves the item to the next event by
 * clearing its queue and assignee. Otherwise it reads the event's assignment row from ATInboxEvent
 * and resolves an assignee through one of four assignment types: none, a folder field value, a
 * system variable column, or a fixed name. It then writes the queue, event and assignee back to
 * ATWorkItemReference. Every lookup and update uses the one SqlConnection opened in
 * ProcessEventAsync and passed down to the helpers, so they must only be called while it is open.
 */
using System.Data;
using System.Text;
using Microsoft.Data.SqlClient;
using Serilog;
using Microsoft.Extensions.Configuration;
using DORBENO.Core.Models.Processing;
using DORBENO.Server.Models;
using DORBENO.Server.DataAccess;
using DORBENO.Core.Enums;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Each call opens and disposes its own connection, so the instance holds no per-item state between
/// calls.
/// </summary>
public class InboxProcessor : EventProcessor
{
    public InboxProcessor(ILogger logger, IConfiguration configuration) : base(logger, configuration)
    {
    }

    /// <summary>
    /// Returns true when the item was either moved on to NextEventId or placed in the event's queue
    /// with its assignee. Returns false when the assignment row is missing, no assignee can be
    /// resolved, the assignment type is unknown, or any step throws.
    /// </summary>
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting inbox event processing for WorkItemId: {WorkItemId}, EventId: {EventId}, SourceQueueId: {SourceQueueId}", 
            eventData.WorkItemId, eventData.CurrentEventId, eventData.SourceQueueId);
        
        try
        {
            // The using declaration disposes the connection when the try block is left, on every
            // return path and before the catch block runs.
            using var sqlConnection = new SqlConnection(ConnectionString);
            
            sqlConnection.Open();
            Logger.Debug("Database connection opened for inbox processing");
            
            // Get queue ID for current event
            Logger.Debug("Retrieving queue ID for EventId: {EventId}", eventData.CurrentEventId);
            // queueId is used twice: it decides whether reassignment is needed at all, and it is
            // the value later written to ATWorkItemReference.
            var queueId = Repository.GetQueueId(sqlConnection, eventData.CurrentEventId);
            Logger.Debug("Found queue ID: {QueueId} for EventId: {EventId}", queueId, eventData.CurrentEventId);
            
            // This stays null for NoneSelected, so the final update leaves the stored AssignedTo
            // untouched instead of clearing it.
            string? assignedTo = null;
            
            // Check if work item is already in target queue (no need to reassign)
            if (eventData.SourceQueueId == queueId)
            {
                // A null SourceQueueId never compares equal to queueId, so such items always go on
                // to the assignment lookup.
                Logger.Information("Work item already in target queue (SourceQueueId: {SourceQueueId} == QueueId: {QueueId}), moving to next event", 
                    eventData.SourceQueueId, queueId);
                    
                await using var nextEventCommand = new SqlCommand("", sqlConnection);
                
                // This branch clears QueueId and AssignedTo and sets EventID to NextEventId,
                // handing the item to the following event without assigning anyone.
                nextEventCommand.CommandText = "Update ATWorkItemReference SET QueueId = NULL, EventID = @nextEventId, " +
                                               "ServerRequestParam = NULL, LastActionDate = @currentDate, AssignedTo = null " +
                                               "WHERE WorkItemID = @workItemId";
                
                nextEventCommand.Parameters.AddWithValue("@nextEventId", eventData.NextEventId);
                // Timestamps in this file use local server time from DateTime.Now.
                nextEventCommand.Parameters.AddWithValue("@currentDate", DateTime.Now);
                nextEventCommand.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
                
                nextEventCommand.ExecuteNonQuery();
                Logger.Debug("Updated work item reference to move to next event: {NextEventId}", eventData.NextEventId);
                // Returning here skips the ATInboxEvent lookup entirely, so this path succeeds
                // even when the event has no assignment row.
                return true;
            }
            
            // Get inbox assignment configuration
            Logger.Debug("Retrieving inbox assignment configuration for EventId: {EventId}", eventData.CurrentEventId);
            // Returns null when ATInboxEvent has no row for the event, and that is treated as a
            // failure.
            var inboxAssignment = GetInboxAssignment(sqlConnection, eventData.CurrentEventId);
            
            if (inboxAssignment == null)
            {
                Logger.Error("No inbox assignment found for event ID: {EventId}, WorkItemId: {WorkItemId}", 
                    eventData.CurrentEventId, eventData.WorkItemId);
                return false;
            }
            
            Logger.Debug("Found inbox assignment - Type: {AssignmentType}, Value: {AssignmentValue}", 
                inboxAssignment.AssignmentType, inboxAssignment.AssignmentValue ?? "NULL");
            
            // Process assignment based on type
            switch (inboxAssignment.AssignmentType)
            {
                case ATAssignmentType.NoneSelected:
                    Logger.Debug("No assignment type selected, processing as queue event only");
                    // No assignment type selected - only process as queue event
                    // assignedTo remains null - only update QueueId and EventID
                    break;
                    
                // AssignmentValue is read as a field name. CurrentProcessId scopes the field
                // definition lookup and becomes 0 when it is null. A null result is caught by the
                // blank check below.
                case ATAssignmentType.FolderField:
                    Logger.Debug("Processing folder field assignment with field name: {FieldName}", inboxAssignment.AssignmentValue);
                    // Folder/field assignment
                    assignedTo = ProcessFolderFieldAssignment(sqlConnection, eventData.WorkItemId, 
                        inboxAssignment.AssignmentValue!, eventData.CurrentProcessId.GetValueOrDefault());
                    Logger.Information("Folder field assignment result: {AssignedTo}", assignedTo ?? "NULL");
                    break;
                    
                // AssignmentValue must hold the numeric value of an ATUserSystemVariable member.
                // Non-numeric text makes int.Parse throw, which ends in the catch and returns
                // false.
                case ATAssignmentType.SystemVariable:
                    Logger.Debug("Processing system variable assignment with variable: {SystemVariable}", 
                        inboxAssignment.AssignmentValue);
                    // System variable assignment (LastBy, LastAction, LastActionDate, EventCount)
                    assignedTo = ProcessSystemVariableAssignment(sqlConnection, eventData.WorkItemId, 
                        inboxAssignment.AssignmentValue!);
                    Logger.Information("System variable assignment result: {AssignedTo}", assignedTo ?? "NULL");
                    break;
                    
                // The configured value becomes the assignee verbatim, with no lookup.
                case ATAssignmentType.AssignedName:
                    Logger.Debug("Using direct name assignment");
                    // Direct name assignment
                    assignedTo = inboxAssignment.AssignmentValue;
                    Logger.Information("Direct assignment result: {AssignedTo}", assignedTo);
                    break;
                    
                // Reached for any AssignmentTypeId outside the four handled members, because the
                // enum cast in GetInboxAssignment accepts any integer.
                default:
                    Logger.Error("Unknown assignment type: {AssignmentType}, WorkItemId: {WorkItemId}", 
                        inboxAssignment.AssignmentType, eventData.WorkItemId);
                    return false;
            }
            
            // Allow processing without assignment (for ATAssignmentType.NoneSelected)
            if (inboxAssignment.AssignmentType != ATAssignmentType.NoneSelected && string.IsNullOrWhiteSpace(assignedTo))
            {
                // Reached when a field or system variable lookup yields null, empty or whitespace,
                // or when an AssignedName row is blank. For example, a lastAction value with no
                // usable colon becomes empty and lands here.
                Logger.Error("No assigned user determined for inbox assignment. WorkItemId: {WorkItemId}, AssignmentType: {AssignmentType}", 
                    eventData.WorkItemId, inboxAssignment.AssignmentType);
                return false;
            }
            
            // Update work item reference with queue and assignment
            Logger.Debug("Updating work item reference - QueueId: {QueueId}, AssignedTo: {AssignedTo}", queueId, assignedTo);
            // The current event ID is kept here, unlike the early branch that advances to
            // NextEventId. queueId is only written when it is positive, and assignedTo only when
            // it is non-empty.
            UpdateWorkItemReference(sqlConnection, eventData.WorkItemId, eventData.CurrentEventId, queueId, assignedTo);
            
            Logger.Information("Successfully completed inbox processing for WorkItemId: {WorkItemId}, assigned to: {AssignedTo}", 
                eventData.WorkItemId, assignedTo);
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions from SQL, parsing or casting in any helper are logged here and turned
            // into false instead of reaching the caller.
            Logger.Error(ex, "Error in ProcessInbox for WorkItemId: {WorkItemId}, EventId: {EventId}", 
                eventData.WorkItemId, eventData.CurrentEventId);
            return false;
        }
    }

    /// <summary>
    /// Reads the assignment row for an event by column position: EventID, AssignmentTypeId,
    /// InboxAssignment. Returns null when there is no row. If several rows match, each loop pass
    /// overwrites the fields, so the last row returned wins.
    /// </summary>
    private InboxAssignment? GetInboxAssignment(SqlConnection sqlConnection, int eventId)
    {
        Logger.Debug("Querying inbox assignment for EventId: {EventId}", eventId);
        var inboxAssignment = new InboxAssignment();
        
        string sql = $"SELECT [EventID], [AssignmentTypeId], [InboxAssignment] FROM [ATInboxEvent] WHERE [EventID] = {eventId}";
        using var adapter = new SqlDataAdapter(sql, sqlConnection);
        var myDataSet = new DataSet();
        adapter.Fill(myDataSet);
        
        if (myDataSet.Tables[0].Rows.Count == 0)
        {
            Logger.Warning("No inbox assignment configuration found for EventId: {EventId}", eventId);
            return null;
        }
        
        foreach (DataRow row in myDataSet.Tables[0].Rows)
        {
            // These are unboxing casts, so EventID must come back as a SQL int and
            // AssignmentTypeId as the enum's underlying type. Otherwise an InvalidCastException
            // ends in the caller's catch.
            inboxAssignment.EventId = (int)row[0];
            inboxAssignment.AssignmentType = (ATAssignmentType)row[1];
            // A DBNull value becomes an empty string through ToString, not null, so a blank
            // assignment value fails later at the caller's whitespace check.
            inboxAssignment.AssignmentValue = row[2].ToString();
        }
        
        Logger.Debug("Retrieved inbox assignment configuration successfully");
        return inboxAssignment;
    }

    /// <summary>
    /// Resolves an assignee from a field on the work item. It finds the field's ID and data type in
    /// ATFieldDefinition by name and process, then reads the item's value from the string or option
    /// instance table. Returns null when the definition is missing or its type is neither String
    /// nor Option.
    /// </summary>
    private string? ProcessFolderFieldAssignment(SqlConnection connection, int workItemId, string fieldName, int processId)
    {
        Logger.Debug("Processing folder field assignment - FieldName: {FieldName}, ProcessId: {ProcessId}", fieldName, processId);
        
        // The same dictionary is passed to all three queries; the instance query does not refer to
        // these parameters.
        var parameters = new Dictionary<string, object>() { { "@fieldName", fieldName }, { "@processId", processId } };
        
        // Find field ID by field name and process ID
        var sqlQuery = "SELECT [FieldID] FROM [ATFieldDefinition] WHERE [FieldName] = @fieldName AND [ProcessID] = @processId";
        
        var fieldIdValue = Repository.GetRecordValue(connection, sqlQuery, parameters);
        // A null or empty result means no definition matches this name within this process.
        if (string.IsNullOrEmpty(fieldIdValue))
        {
            Logger.Warning("Field definition not found for FieldName: {FieldName}, ProcessId: {ProcessId}", fieldName, processId);
            return null;
        }
        
        // Throws FormatException if the stored ID is not an integer, which ProcessEventAsync turns
        // into false.
        var fieldId = int.Parse(fieldIdValue);
        Logger.Debug("Found field definition with FieldId: {FieldId}", fieldId);
        
        // Get field data type
        sqlQuery = "SELECT [DataType] FROM [ATFieldDefinition] WHERE [FieldName] = @fieldName AND [ProcessID] = @processId";
        
        // The definition row is queried a second time, for DataType. The number is narrowed to a
        // byte before the enum cast, so a stored value above 255 or below 0 makes Convert.ToByte
        // throw OverflowException.
        var dataTypeValue = int.Parse(Repository.GetRecordValue(connection, sqlQuery, parameters));
        var dataType = (FieldInstanceType)Convert.ToByte(dataTypeValue);
        
        // Build field instance query based on data type
        switch (dataType)
        {
            // The data type chooses the instance table: String reads ATFieldInstanceString and
            // Option reads ATFieldInstanceOption, both keyed by WorkItemID and FieldID.
            case FieldInstanceType.String:
                sqlQuery = $"SELECT [FieldValue] FROM [ATFieldInstanceString] WHERE [WorkItemID] = {workItemId} AND [FieldID] = {fieldId}";
                break;
            case FieldInstanceType.Option:
                sqlQuery = $"SELECT [FieldValue] FROM [ATFieldInstanceOption] WHERE [WorkItemID] = {workItemId} AND [FieldID] = {fieldId}";
                break;
            // Other data types cannot supply an assignee, so null is returned and the caller
            // reports a failed assignment.
            default:
                return null;
        }
        
        // The raw field value becomes the assignee as it is; the caller rejects it if it is null
        // or whitespace.
        var fieldValue = Repository.GetRecordValue(connection, sqlQuery, parameters);
        Logger.Debug("Retrieved field value: {FieldValue} for WorkItemId: {WorkItemId}, FieldId: {FieldId}", 
            fieldValue ?? "NULL", workItemId, fieldId);
        
        return fieldValue;
    }

    /// <summary>
    /// Resolves an assignee from a column of the work item. creator and lockedBy are read from
    /// ATWorkItem, and lastAction and sourceUser from ATWorkItemReference. The enum member's name
    /// is used as the column name.
    /// </summary>
    private string? ProcessSystemVariableAssignment(SqlConnection connection, int workItemId, string variableStringId)
    {
        Logger.Debug("Processing system variable assignment - VariableId: {VariableId}, WorkItemId: {WorkItemId}", 
            variableStringId, workItemId);
        
        // Convert the string enum reference to enum type
        var systemVariable = (ATUserSystemVariable)int.Parse(variableStringId);
        Logger.Debug("Parsed system variable: {SystemVariable}", systemVariable);
        
        string sqlQuery = String.Empty;
        
        // Only these four members map to a table; every other value the int cast produces falls to
        // the else branch and returns null.
        if (systemVariable == ATUserSystemVariable.creator || systemVariable == ATUserSystemVariable.lockedBy)
        {
            // Concatenating the enum inserts its member name; for example, creator yields SELECT
            // [creator] FROM [ATWorkItem]. The member names must therefore match the column names.
            sqlQuery = "SELECT [" + systemVariable + "] FROM [ATWorkItem] WHERE [WorkItemID] = @workItemId";
            Logger.Debug("Using ATWorkItem table for system variable lookup");
        }
        else if (systemVariable == ATUserSystemVariable.lastAction || systemVariable == ATUserSystemVariable.sourceUser)
        {
            sqlQuery = "SELECT [" + systemVariable + "] FROM [ATWorkItemReference] WHERE [WorkItemID] = @workItemId";
            Logger.Debug("Using ATWorkItemReference table for system variable lookup");
        }
        else
        {
            Logger.Error("Unsupported system variable for assignment: {SystemVariable}, WorkItemId: {WorkItemId}", 
                systemVariable, workItemId);
            return null;
        }
        
        var parameters = new Dictionary<string, object>() { { "@workItemId", workItemId } };
        // Both tables are filtered on the same WorkItemID parameter.
        var systemValue = Repository.GetRecordValue(connection, sqlQuery, parameters);
        
        Logger.Debug("Retrieved system variable raw value: {RawValue}", systemValue ?? "NULL");
        
        // Special case for LastAction variable: take content before first colon
        if (!string.IsNullOrWhiteSpace(systemValue) && systemVariable == ATUserSystemVariable.lastAction)
        {
            // Keeps the text before the first colon only when the colon is neither first nor last.
            // For example, "user1:Approve" gives "user1". ":Approve", "user1:" and "user1" (no
            // colon) all become empty, which the caller then rejects as no assignee.
            var colonIndex = systemValue.IndexOf(':');
            if (colonIndex > 0 && colonIndex < systemValue.Length - 1)
            {
                var originalValue = systemValue;
                systemValue = systemValue.Substring(0, colonIndex);
                Logger.Debug("Processed lastAction value: {OriginalValue} -> {ProcessedValue}", 
                    originalValue, systemValue);
            }
            else
            {
                Logger.Debug("LastAction value has no valid colon separator, setting to empty");
                systemValue = string.Empty;
            }
        }
        
        return systemValue;
    }

    /// <summary>
    /// Records the inbox arrival on ATWorkItemReference. It sets EventID, ArrivalDate and
    /// LastActionDate, resets ServerRequest to 0 and ServerRequestParam to NULL, and adds QueueId
    /// and AssignedTo only when they are supplied. Each optional column ends with a comma, and the
    /// fixed columns that follow ensure the SET list never ends with one.
    /// </summary>
    private void UpdateWorkItemReference(SqlConnection connection, int workItemId, int eventId, int queueId, string? assignedTo)
    {
        Logger.Debug("Updating work item reference - WorkItemId: {WorkItemId}, EventId: {EventId}, QueueId: {QueueId}, AssignedTo: {AssignedTo}", 
            workItemId, eventId, queueId, assignedTo);
        
        // Build SQL UPDATE query dynamically based on queueId and assignedTo availability
        using var sqlCommand = new SqlCommand("", connection);
        var sql = new StringBuilder();
        sql.Append("UPDATE [ATWorkItemReference] SET ");
        
        // A queueId of 0 or less leaves the stored QueueId unchanged rather than writing it.
        if (queueId > 0)
        {
            sql.Append("[QueueId] = @queueId, ");
            sqlCommand.Parameters.AddWithValue("@queueId", queueId);
            Logger.Debug("Added QueueId parameter: {QueueId}", queueId);
        }
        
        sql.Append($"[EventID] = {eventId}, ");
        
        // Null or empty keeps the stored AssignedTo, which is how NoneSelected leaves the
        // assignment alone.
        if (!string.IsNullOrEmpty(assignedTo))
        {
            sql.Append("[AssignedTo] = @assignedTo, ");
            sqlCommand.Parameters.AddWithValue("@assignedTo", assignedTo);
            Logger.Debug("Added AssignedTo parameter: {AssignedTo}", assignedTo);
        }
        
        sql.Append("[ArrivalDate] = @arrivalDate, ");
        sql.Append("[LastActionDate] = @lastActionDate, ");
        sql.Append("[ServerRequest] = 0, ");
        sql.Append("[ServerRequestParam] = NULL ");
        sql.Append("WHERE [WorkItemID] = @workItemID");
        
        sqlCommand.CommandText = sql.ToString();
        
        // Add parameters
        sqlCommand.Parameters.AddWithValue("@arrivalDate", DateTime.Now);
        // ArrivalDate and LastActionDate each read DateTime.Now separately, so the two values can
        // differ slightly.
        sqlCommand.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
        sqlCommand.Parameters.AddWithValue("@workItemID", workItemId);
        
        Logger.Debug("Executing work item reference update query");
        sqlCommand.ExecuteNonQuery();
        sqlCommand.Parameters.Clear();
        
        Logger.Information("Successfully updated work item reference for WorkItemId: {WorkItemId}", workItemId);
    }
}
