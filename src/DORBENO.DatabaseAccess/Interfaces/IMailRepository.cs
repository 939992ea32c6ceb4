/*
 * Repository contract for Atmail entities that adds no members of its own.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IMailRepository : IIWSRepository<Atmail>
    {
    }
}
