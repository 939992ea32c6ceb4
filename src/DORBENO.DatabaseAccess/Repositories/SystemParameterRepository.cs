/*
 * Reads and writes system parameter records through the shared generic repository base, adding no
 * queries of its own.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class SystemParameterRepository : FENVOZORepository<AtsystemParameter>, ISystemParameterRepository
    {
        public SystemParameterRepository(GalveVik2015Context context) : base(context)
        {
        }
    }
}
