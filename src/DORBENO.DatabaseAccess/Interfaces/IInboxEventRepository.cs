/*
 * Repository contract for AtinboxEvent entities that adds nothing to IIWSRepository.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IInboxEventRepository : IIWSRepository<AtinboxEvent>
    {
    }
}
