/*
 * Sends a work item to the start of another process. The ProcessId from the JSON trigger settings
 * is used to find that process's event named 'Start', and one UPDATE points the work item at it,
 * clears the queue and source fields, and stamps the action date. The result is true when any row
 * matched.
 */
using DORBENO.Core.Models.TriggerAction;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Data;

namespace DORBENO.Server.Helpers.TriggerProcessors
{
    public class MoveToProcessTriggerProcessor : ITriggerProcessor
    {
        public async Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId)
        {
            MoveToProcessTriggerAction configuration = JsonConvert.DeserializeObject<MoveToProcessTriggerAction>(triggerAction);
            // If the process has no 'Start' event, the subquery yields NULL and that is the value
            // EventID receives.
            using (var objCommand = new SqlCommand(@"
        UPDATE ATWorkItemReference
        SET EventID = (
                SELECT TOP 1 EventID
                FROM ATEventDefinition
                WHERE ProcessID = @processId AND EventName = 'Start'
            ),
            QueueId = NULL,
            SourceQueueId = NULL,
            SourceUser = NULL,
            ServerRequest = 9,
            ServerRequestParam = NULL,
            LastActionDate = GETDATE()
        WHERE WorkItemID = @workItemId", sqlConnection))
            {
                objCommand.Parameters.AddWithValue("@processId", configuration.ProcessId);
                objCommand.Parameters.AddWithValue("@workItemId", workItemId);

                if (sqlConnection.State != ConnectionState.Open) sqlConnection.Open();
                int rowsAffected = objCommand.ExecuteNonQuery();
                return rowsAffected > 0;
            }
        }
    }
}
