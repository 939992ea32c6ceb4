/*
 * Gives access to timer records through the shared generic repository base, passing it the context
 * and adding no queries.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories
{
    public class TimerRepository : FENVOZORepository<Attimer>, ITimerRepository
    {
        public TimerRepository(GalveVik2015Context context, ILogger logger) : base(context)
        {
        }
    }
}
