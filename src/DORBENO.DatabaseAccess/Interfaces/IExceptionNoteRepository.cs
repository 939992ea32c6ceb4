/*
 * Repository contract for AtexceptionNote entities that adds no members of its own.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IExceptionNoteRepository : IIWSRepository<AtexceptionNote>
    {
    }
}
