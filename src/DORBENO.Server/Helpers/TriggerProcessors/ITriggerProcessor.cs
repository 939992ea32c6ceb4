/*
 * Contract for handling a named trigger action for one work item over a caller-supplied
 * connection, returning a boolean asynchronously.
 */
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;

namespace DORBENO.Server.Helpers.TriggerProcessors
{
    public interface ITriggerProcessor
    {
        Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId);    
    }
}
