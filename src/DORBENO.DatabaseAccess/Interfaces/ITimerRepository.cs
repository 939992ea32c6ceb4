/*
 * Repository contract for Attimer entities that adds nothing to IIWSRepository.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface ITimerRepository : IIWSRepository<Attimer>
    {
    }
}
