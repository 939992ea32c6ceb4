/*
 * Moves a work item to a given event by rewriting its row in ATWorkItemReference, using settings
 * read from the JSON trigger action. Both overloads run one UPDATE that sets the event and an
 * optional queue, clears the source queue, source user and request parameter, and stamps the
 * action date. The result is true when at least one row matched the work item id.
 */
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.TriggerAction;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Data;

namespace DORBENO.Server.Helpers.TriggerProcessors
{
    public class MoveToEventTriggerProcessor : ITriggerProcessor
    {
        /// <summary>
        /// The interface overload passes no queue, so QueueId is written as NULL.
        /// </summary>
        public async Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId)
        {
            return await ProcessTrigger(sqlConnection, triggerAction, workItemId, null);
        }
        public async Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId, int? knownQueueId = null)
        {
            var triggerParams = JsonConvert.DeserializeObject<MoveToEventTriggerAction>(triggerAction);

            using (var objCommand = new SqlCommand(@"UPDATE ATWorkItemReference 
              SET EventID = @eventId,
                  QueueId = @queueId,
                  SourceQueueId = NULL,
                  SourceUser = NULL,
                  ServerRequest = 9, 
                  ServerRequestParam = NULL, 
                  LastActionDate = GETDATE()
              WHERE WorkItemID = @workItemId", sqlConnection))
            {
                objCommand.Parameters.AddWithValue("@eventId", triggerParams.EventId);
                // A missing queue id is sent as DBNull.Value because SqlClient treats a null
                // parameter value as not supplied.
                objCommand.Parameters.AddWithValue("@queueId", knownQueueId.HasValue ? (object)knownQueueId.Value : DBNull.Value);
                objCommand.Parameters.AddWithValue("@workItemId", workItemId);

                // Only the command is disposed by the using block, so a connection opened here
                // stays open for the caller.
                if (sqlConnection.State != ConnectionState.Open) sqlConnection.Open();
                int rowsAffected = objCommand.ExecuteNonQuery();
                return rowsAffected > 0;
            }
        }
    }
}
