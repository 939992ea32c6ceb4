/*
 * Repository contract for AttrackingRecord entities that adds no members of its own.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface ITrackingRecordRepository : IIWSRepository<AttrackingRecord>
    {
    }
}
