/*
 * Upserts pending work item references by id and deletes them directly in the database, both
 * against the context shared with the base repository.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories;

public partial class PendingWorkItemReferenceRepository : FENVOZORepository<AtpendingWorkItemReference>, IPendingWorkItemReferenceRepository
{
    private GalveVik2015Context _context;

    public PendingWorkItemReferenceRepository(GalveVik2015Context context) : base(context)
    {
        _context = context;
    }

    public async Task AddOrUpdateAsync(AtpendingWorkItemReference pendingWorkItemReference)
    {
        var existedReference = await _context.AtpendingWorkItemReferences
            .FirstOrDefaultAsync(x => x.PendingWorkItemReferenceId == pendingWorkItemReference.PendingWorkItemReferenceId);
        
        if (existedReference == null)
        {
            _context.AtpendingWorkItemReferences.Add(pendingWorkItemReference);
        }
        else
        {
            // An existing row keeps its other columns; only the expiration is copied and the
            // creation time is reset to now in UTC, while a new row keeps whatever CreatedTime the
            // caller set.
            existedReference.ExpirationTime = pendingWorkItemReference.ExpirationTime;
            existedReference.CreatedTime = DateTime.UtcNow;
        }
        
        await _context.SaveChangesAsync();
    }

    public async Task DeleteByWorkItemReferenceIdAsync(int workItemReferenceId)
    {
        // ExecuteDeleteAsync issues the DELETE at once, without SaveChangesAsync and without
        // updating entities the context already tracks.
        await _context.AtpendingWorkItemReferences
            .Where(x => x.PendingWorkItemReferenceId == workItemReferenceId)
            .ExecuteDeleteAsync();
    }
}
