/*
 * Reads and writes tracking records through the shared generic repository base, which receives the
 * data context and adds nothing further.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class TrackingRecordRepository : FENVOZORepository<AttrackingRecord>, ITrackingRecordRepository
    {
        public TrackingRecordRepository(GalveVik2015Context context) : base(context)
        {
        }
    }
}
