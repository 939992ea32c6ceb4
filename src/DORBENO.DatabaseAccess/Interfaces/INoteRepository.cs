/*
 * Repository contract for Atnote entities that adds nothing to IIWSRepository.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface INoteRepository : IIWSRepository<Atnote>
    {
    }
}
