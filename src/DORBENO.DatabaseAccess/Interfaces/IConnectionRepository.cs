/*
 * Repository contract for Atconnection entities that adds nothing to IIWSRepository.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IConnectionRepository : IIWSRepository<Atconnection>
    {
    }
}
