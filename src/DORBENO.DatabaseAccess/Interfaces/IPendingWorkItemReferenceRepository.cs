/*
 * Extends the generic repository for pending work item references with an add-or-update and a
 * delete keyed by work item reference id.
 */
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces;

public interface IPendingWorkItemReferenceRepository : IIWSRepository<AtpendingWorkItemReference>
{
    Task AddOrUpdateAsync(AtpendingWorkItemReference pendingWorkItemReference);
    Task DeleteByWorkItemReferenceIdAsync(int workItemReferenceId);
}
