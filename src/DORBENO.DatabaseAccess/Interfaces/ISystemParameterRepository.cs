/*
 * Repository contract for AtsystemParameter entities that adds no members of its own.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface ISystemParameterRepository : IIWSRepository<AtsystemParameter>
    {
    }
}
