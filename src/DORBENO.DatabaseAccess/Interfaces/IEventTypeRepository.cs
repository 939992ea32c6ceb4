/*
 * Repository contract for AteventType entities that adds nothing to IIWSRepository.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IEventTypeRepository : IIWSRepository<AteventType>
    {
    }
}
