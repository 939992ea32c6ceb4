using Microsoft.Data.SqlClient;
using System.Threading.Tasks;

namespace IxnoNex.Helpers.TriggerProcessors
{
    public interface ITriggerProcessor
    {
        Task<bool> ProcessTrigger(SqlConnection sqlConnection, string triggerAction, int workItemId);    
    }
}
