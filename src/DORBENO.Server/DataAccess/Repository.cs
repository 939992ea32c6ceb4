using Microsoft.Data.SqlClient;
using System.Data;

namespace DORBENO.Server.DataAccess;

public static class Repository
{
    /// <summary>
    /// Gets the queue of an event (0 when the event has no queue).
    /// </summary>
    internal static int GetQueueId(SqlConnection connection, int eventId)
    {
        // TOP (1) has no ORDER BY, so when an event has several queues any one of them may be
        // returned.
        var value = GetRecordValue(connection, "SELECT TOP (1) Id FROM ATQueue WHERE EventId = @eventId",
            new Dictionary<string, object> { { "@eventId", eventId } });

        // Only a missing row or a NULL Id gives 0, so a caller cannot tell "no queue" from an Id
        // of 0.
        return value == null ? 0 : int.Parse(value);
    }

    /// <summary>
    /// Gets the event of a queue (0 when the queue is not found).
    /// </summary>
    internal static int GetQueueEventId(SqlConnection connection, int queueId)
    {
        var value = GetRecordValue(connection, "SELECT TOP (1) EventId FROM ATQueue WHERE Id = @queueId",
            new Dictionary<string, object> { { "@queueId", queueId } });

        return value == null ? 0 : int.Parse(value);
    }

    /// <summary>
    /// Gets the first column of the first row of a statement, null when there is none.
    /// </summary>
    internal static string GetRecordValue(SqlConnection connection, string sqlStatement, Dictionary<string, object> parameters)
    {
        using var command = new SqlCommand(sqlStatement, connection);
        foreach (var parameter in parameters)
        {
            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
        }

        // The connection is opened only when needed and is left open afterwards; the caller owns
        // closing it.
        if (connection.State != ConnectionState.Open)
            connection.Open();

        var value = command.ExecuteScalar();
        // ExecuteScalar gives null for no rows and DBNull for a NULL first column; both become
        // null here.
        return value == null || value == DBNull.Value ? null : value.ToString();
    }
}
