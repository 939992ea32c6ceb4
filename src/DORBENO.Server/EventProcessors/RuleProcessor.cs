/*
 * Runs a rule event for one work item. It reads the event's ATRule row, resolves both sides
 * through GetValueAsync, compares them with Compare, and forwards the item to the event whose
 * action matches the outcome. GetValueAsync is also used by SetDataProcessor. All database work
 * goes over one connection opened per call. A missing rule, an unknown operator or a missing next
 * event throws before anything is forwarded.
 */
using System.Data;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Server.DataAccess;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Rule event: compares its ATRule values (Value1 Compare Value2) and, as the decision event does with
/// the chosen action, moves the work item to the event of the same name whose Action is the result (true/false).
/// </summary>
public class RuleProcessor(ILogger logger, IConfiguration configuration, IMessageProcessor messageProcessor, IWorkItemReferenceRepository workItemReferenceRepository)
    : EventProcessor(logger, configuration)
{
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting rule event processing for WorkItemId: {WorkItemId}, EventId: {EventId}",
            eventData.WorkItemId, eventData.CurrentEventId);

        await using SqlConnection sqlConnection = new(ConnectionString);
        await sqlConnection.OpenAsync();

        // TOP (1) reads at most one rule row for the process and event name.
        await using var cmdRule = new SqlCommand(
            "SELECT TOP (1) Type1, Value1, Compare, Type2, Value2 FROM ATRule WHERE ProcessID = @processId AND EventName = @eventName", sqlConnection);
        cmdRule.Parameters.AddWithValue("@processId", processId);
        cmdRule.Parameters.AddWithValue("@eventName", eventData.CurrentEventName);
        var rules = new DataTable();
        new SqlDataAdapter(cmdRule).Fill(rules);
        if (rules.Rows.Count == 0)
            throw new InvalidOperationException($"No rule defined for event '{eventData.CurrentEventName}'");

        var rule = rules.Rows[0];
        // Both sides are resolved in turn on the same open connection, left side first.
        var value1 = await GetValueAsync(sqlConnection, messageProcessor, eventData, processId, rule["Type1"].ToString(), rule["Value1"].ToString());
        var value2 = await GetValueAsync(sqlConnection, messageProcessor, eventData, processId, rule["Type2"].ToString(), rule["Value2"].ToString());
        // The outcome is kept as the lowercase text "true" or "false" because the next-event query
        // matches it against LOWER(Action).
        var result = Compare(value1, rule["Compare"].ToString(), value2) ? "true" : "false";

        Logger.Debug("Rule '{Value1}' {Compare} '{Value2}' is {Result}", value1, rule["Compare"], value2, result);

        // Picks the rule-type definition of this event whose lowercased Action equals the result.
        // With actions True and False, the result "false" selects the second row's NextEventId.
        // When no row matches, GetRecordValue gives null, and that throws.
        var nextEventId = Repository.GetRecordValue(sqlConnection,
            """
            SELECT NextEventId FROM ATEventDefinition
            WHERE ProcessId = @currentProcessID
              AND EventName = @currentEventName
              AND EventTypeId = @eventTypeId
              AND LOWER(Action) = @result
            """,
            new Dictionary<string, object>
            {
                { "@currentProcessID", processId },
                { "@currentEventName", eventData.CurrentEventName },
                { "@eventTypeId", (int)ATEventType.Rule },
                { "@result", result }
            }) ?? throw new InvalidOperationException($"No next event defined for rule result '{result}' in event '{eventData.CurrentEventName}'");

        // The item is forwarded as an existing work item with no pending event. int.Parse relies
        // on NextEventId coming back as numeric text.
        await workItemReferenceRepository.ForwardWorkItemAsync(new ForwardWorkItemServerRequest
            { WorkItemId = eventData.WorkItemId, EventId = int.Parse(nextEventId), PendEventId = 0, ServerRequest = ServerRequest.ForwardExistingWorkItem });

        Logger.Information("Rule of work item {WorkItemId} is {Result}, moved to EventId: {NextEventId}", eventData.WorkItemId, result, nextEventId);
        // True is the only value returned; every failure above surfaces as an exception instead.
        return true;
    }

    /// <summary>
    /// Gets a value as its type says: a folder field's value, a system variable (as messages fill it) or the text itself.
    /// </summary>
    internal static async Task<string> GetValueAsync(SqlConnection connection, IMessageProcessor messageProcessor,
        EventModel eventData, int processId, string type, string value)
    {
        // The type is parsed ignoring case, and the parse result is not checked. Any type that
        // does not come out as FolderField or PDSystemValue returns the value text unchanged.
        Enum.TryParse(type, true, out ATExternalTrackingSourceType sourceType);

        // A folder field is looked up by name, ignoring case, and gives an empty string when it is
        // absent. A system value is sent to the message processor as a {{name}} placeholder to
        // fill, with a null source queue sent as 0.
        return sourceType switch
        {
            ATExternalTrackingSourceType.FolderField => FolderFieldRepository.GetFolderFieldInstanceValue(connection, eventData.WorkItemId, value, processId),
            ATExternalTrackingSourceType.PDSystemValue => await messageProcessor.ProcessMessage(new MessageModel
            {
                Message = "{{" + value + "}}",
                WorkItemId = eventData.WorkItemId,
                SourceUser = eventData.SourceUser,
                SourceQueueId = eventData.SourceQueueId ?? 0,
                EventId = eventData.CurrentEventId,
                LastAction = eventData.LastAction
            }),
            _ => value
        };
    }

    /// <summary>
    /// Works out how the two texts order, then applies the operator to that order.
    /// </summary>
    private static bool Compare(string value1, string compare, string value2)
    {
        // Numbers are tried first, then dates, then text, and each is used only when both sides
        // parse. So "10" against "9" compares as 10 > 9, though as text "10" would sort first.
        // Text is compared ordinally ignoring case, so "abc" equals "ABC".
        var order = decimal.TryParse(value1, out var number1) && decimal.TryParse(value2, out var number2) ? number1.CompareTo(number2)
            : DateTime.TryParse(value1, out var date1) && DateTime.TryParse(value2, out var date2) ? date1.CompareTo(date2)
            : string.Compare(value1, value2, StringComparison.OrdinalIgnoreCase);

        // Spaces around the operator are ignored. = and == both mean equal, and <> and != both
        // mean unequal. Any other operator throws, which fails the rule event.
        return compare.Trim() switch
        {
            "=" or "==" => order == 0,
            "<>" or "!=" => order != 0,
            "<" => order < 0,
            "<=" => order <= 0,
            ">" => order > 0,
            ">=" => order >= 0,
            _ => throw new InvalidOperationException($"Unknown rule comparison '{compare}'")
        };
    }
}
