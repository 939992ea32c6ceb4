/*
 * Extends the generic queue repository with a query for the queues a ListQueuesRequest allows,
 * returned as a read-only collection.
 */
using DORBENO.Core.Models.Request;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IQueueRepository : IIWSRepository<Atqueue>
    {
        Task<IReadOnlyCollection<Atqueue>> GetAllowedQueues(ListQueuesRequest request);
    }
}
