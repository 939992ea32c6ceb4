/*
 * Holds a work item at a timer event for the time defined for that event, then forwards it. The
 * first call for an event reads the timer's value and unit and computes a release time from the
 * local clock. It stores that time with the event as the item's pending state. Later calls for the
 * same event return early until the release time has passed. After that, the repository moves the
 * item to the next event. The processor relies on being called again, since a single call either
 * holds, waits or forwards.
 */
using System.Data;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Processing;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Server.DataAccess;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace DORBENO.Server.EventProcessors;

/// <summary>
/// Timer event: on arrival the work item is held (PendEventId/PendExpirationTime) for the ATTimer time
/// of the event; once that time has passed it is moved on to the next event.
/// </summary>
public class TimerProcessor(ILogger logger, IConfiguration configuration, IWorkItemReferenceRepository workItemReferenceRepository)
    : EventProcessor(logger, configuration)
{
    public override async Task<bool> ProcessEventAsync(EventModel eventData, int processId)
    {
        Logger.Information("Starting timer event processing for WorkItemId: {WorkItemId}, EventId: {EventId}",
            eventData.WorkItemId, eventData.CurrentEventId);

        // One connection serves the pending-state read, the timer read and the hold update, and is
        // disposed when the method returns.
        await using SqlConnection sqlConnection = new(ConnectionString);
        await sqlConnection.OpenAsync();

        await using var cmdPending = new SqlCommand("SELECT PendEventId, PendExpirationTime FROM ATWorkItemReference WHERE WorkItemID = @workItemId", sqlConnection);
        cmdPending.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
        var pending = new DataTable();
        new SqlDataAdapter(cmdPending).Fill(pending);
        // The work item must have a reference row: an empty result makes Rows[0] throw.
        var row = pending.Rows[0];

        // A missing release time or pending event, or a pending event other than the current one,
        // marks a fresh arrival. For example, pending event 12 while the current event is 15 is
        // left over from an earlier event, so a new hold is set for 15.
        if (row["PendExpirationTime"] == DBNull.Value || row["PendEventId"] == DBNull.Value
            || Convert.ToInt32(row["PendEventId"]) != eventData.CurrentEventId)
        {
            // Arrival: hold the work item until the timer's time
            await using var cmdTimer = new SqlCommand("SELECT TOP (1) TimeValue, ValueType FROM ATTimer WHERE EventID = @eventId", sqlConnection);
            cmdTimer.Parameters.AddWithValue("@eventId", eventData.CurrentEventId);
            var timer = new DataTable();
            new SqlDataAdapter(cmdTimer).Fill(timer);
            // A timer event without an ATTimer row fails here instead of being held or forwarded.
            if (timer.Rows.Count == 0)
                throw new InvalidOperationException($"No timer defined for event {eventData.CurrentEventId}");

            // Only the first ATTimer row counts. For example, TimeValue 2 with ValueType "Hours"
            // at 09:30 gives a hold until 11:30.
            var holdUntil = AddTime(DateTime.Now, Convert.ToInt32(timer.Rows[0]["TimeValue"]), timer.Rows[0]["ValueType"].ToString());

            await using var cmdHold = new SqlCommand(
                "UPDATE ATWorkItemReference SET PendEventId = @eventId, PendExpirationTime = @holdUntil, LastActionDate = @lastActionDate WHERE WorkItemID = @workItemId",
                sqlConnection);
            cmdHold.Parameters.AddWithValue("@eventId", eventData.CurrentEventId);
            cmdHold.Parameters.AddWithValue("@holdUntil", holdUntil);
            cmdHold.Parameters.AddWithValue("@lastActionDate", DateTime.Now);
            cmdHold.Parameters.AddWithValue("@workItemId", eventData.WorkItemId);
            await cmdHold.ExecuteNonQueryAsync();

            Logger.Information("Work item {WorkItemId} held by timer until {HoldUntil}", eventData.WorkItemId, holdUntil);
            return true;
        }

        // The stored time was computed from local time, so it is compared with local time. Before
        // it, nothing is written and the item stays pending.
        if (DateTime.Now < Convert.ToDateTime(row["PendExpirationTime"]))
        {
            Logger.Debug("Work item {WorkItemId} still held by timer until {HoldUntil}", eventData.WorkItemId, row["PendExpirationTime"]);
            return true;
        }

        // Forwarding goes to NextEventId with PendEventId 0, the same request the tracking
        // processor sends.
        await workItemReferenceRepository.ForwardWorkItemAsync(new ForwardWorkItemServerRequest
            { WorkItemId = eventData.WorkItemId, EventId = eventData.NextEventId, PendEventId = 0, ServerRequest = ServerRequest.ForwardExistingWorkItem });

        Logger.Information("Timer elapsed for work item {WorkItemId}, moved to EventId: {NextEventId}", eventData.WorkItemId, eventData.NextEventId);
        return true;
    }

    /// <summary>
    /// The unit is trimmed, lower-cased and stripped of trailing "s" characters, so "Days", " day "
    /// and "DAYS" all mean day. A week is seven days, and a month is a calendar month, so January
    /// 31 plus one month gives the last day of February. A null ValueType arrives as an empty
    /// string from DBNull and throws as an unknown unit.
    /// </summary>
    private static DateTime AddTime(DateTime from, int timeValue, string valueType)
    {
        return valueType.Trim().ToLowerInvariant().TrimEnd('s') switch
        {
            "second" => from.AddSeconds(timeValue),
            "minute" => from.AddMinutes(timeValue),
            "hour" => from.AddHours(timeValue),
            "day" => from.AddDays(timeValue),
            "week" => from.AddDays(7 * timeValue),
            "month" => from.AddMonths(timeValue),
            _ => throw new InvalidOperationException($"Unknown timer value type '{valueType}'")
        };
    }
}
