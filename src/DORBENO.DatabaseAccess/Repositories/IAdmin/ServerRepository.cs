/*
 * Reads and writes server rows through one shared EF Core context, saving on each add, update or
 * delete. The list is sorted by HostName and carries no related data, while the name lookup loads
 * the server's full scheduling graph and its event definitions.
 */
using Microsoft.EntityFrameworkCore;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.DatabaseAccess.FenvozoDataContext;

namespace DORBENO.DatabaseAccess.Repositories.IAdmin
{
    public class ServerRepository : FENVOZORepository<Atserver>, IServerRepository
    {
        private readonly GalveVik2015Context _context;

        public ServerRepository(GalveVik2015Context context) : base(context)
        {
            _context = context;
        }

        public async Task<List<Atserver>> ListAsync()
        {
            return await _context.Atservers
                .OrderBy(s => s.HostName)
                .ToListAsync();
        }

        /// <summary>
        /// Matches name against HostName; Include is repeated for each branch because a ThenInclude
        /// chain follows only one path, and EF Core merges the repeated AtscheduledItems includes
        /// into a single load.
        /// </summary>
        public async Task<Atserver?> GetByNameAsync(string name)
        {
            return await _context.Atservers
                .Include(s => s.AtscheduledItems).ThenInclude(si => si.Status)
                .Include(s => s.AtscheduledItems).ThenInclude(si => si.LastRunStatus)
                .Include(s => s.AtscheduledItems).ThenInclude(si => si.ScheduleType)
                .Include(s => s.AtscheduledItems).ThenInclude(si => si.AtscheduledTasks).ThenInclude(t => t.TaskType)
                .Include(s => s.AteventDefinitions)
                .FirstOrDefaultAsync(s => s.HostName == name);
        }

        public async Task AddAsync(Atserver entity)
        {
            _context.Atservers.Add(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Update marks the server and its reachable related entities as modified.
        /// </summary>
        public async Task UpdateAsync(Atserver entity)
        {
            _context.Atservers.Update(entity);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteAsync(Atserver entity)
        {
            _context.Atservers.Remove(entity);
            await _context.SaveChangesAsync();
        }
    }
}
