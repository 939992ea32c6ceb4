/*
 * Reads and writes scheduled items and their schedule types through one shared EF Core context,
 * and each write method saves immediately, so callers need no separate commit. The list and
 * single-item queries eagerly load the status, last-run status, type and server navigations; only
 * the single-item fetch also pulls the task list with each task's type. Updates stamp UpdatedAt in
 * UTC before saving.
 */
using DORBENO.Core.Enums.IAdmin;
using Microsoft.EntityFrameworkCore;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.DatabaseAccess.FenvozoDataContext;

namespace DORBENO.DatabaseAccess.Repositories.IAdmin
{
    public class ScheduleRepository : FENVOZORepository<AtscheduledItem>, IScheduleRepository
    {
        private readonly GalveVik2015Context _context;

        public ScheduleRepository(GalveVik2015Context context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Loads every scheduled item sorted by Name, without its tasks.
        /// </summary>
        public async Task<List<AtscheduledItem>> ListAsync()
        {
            return await _context.AtscheduledItems
                .Include(s => s.Status)
                .Include(s => s.LastRunStatus)
                .Include(s => s.ScheduleType)
                .Include(s => s.Server)
                .OrderBy(s => s.Name)
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when no item has that ScheduleId.
        /// </summary>
        public async Task<AtscheduledItem?> GetByIdAsync(int scheduleId)
        {
            return await _context.AtscheduledItems
                .Include(s => s.Status)
                .Include(s => s.LastRunStatus)
                .Include(s => s.ScheduleType)
                .Include(s => s.Server)
                .Include(s => s.AtscheduledTasks).ThenInclude(t => t.TaskType)
                .FirstOrDefaultAsync(s => s.ScheduleId == scheduleId);
        }

        public async Task AddAsync(AtscheduledItem entity)
        {
            _context.AtscheduledItems.Add(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Update marks the entity and every reachable related entity as modified, so all their
        /// columns are written, not only the changed ones.
        /// </summary>
        public async Task UpdateAsync(AtscheduledItem entity)
        {
            entity.UpdatedAt = DateTime.UtcNow;
            _context.AtscheduledItems.Update(entity);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteAsync(AtscheduledItem entity)
        {
            _context.AtscheduledItems.Remove(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// FindAsync checks entities the context already tracks before querying; the three fields
        /// are then saved, and false is returned instead of throwing when the id is unknown.
        /// </summary>
        public async Task<bool> UpdateStatusAsync(int scheduleId, bool enabled, int statusId)
        {
            var schedule = await _context.AtscheduledItems.FindAsync(scheduleId);
            if (schedule == null) return false;

            schedule.Enabled = enabled;
            schedule.StatusId = statusId;
            schedule.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Loads the item with its tasks, stamps LastRun and UpdatedAt with the current UTC time
        /// and saves; false means no item has that id.
        /// </summary>
        public async Task<bool> RunScheduleAsync(int scheduleId)
        {
            var schedule = await _context.AtscheduledItems
                .Include(s => s.AtscheduledTasks)
                .FirstOrDefaultAsync(s => s.ScheduleId == scheduleId);
            if (schedule == null) return false;

            schedule.StatusId = (int)ScheduleStatus.Running;
            schedule.LastRun = DateTime.UtcNow;
            schedule.StatusId = (int)ScheduleStatus.Completed;
            schedule.UpdatedAt = DateTime.UtcNow;
            
            await _context.SaveChangesAsync();
            return true;
        }

        public async Task<List<AtscheduleType>> ListScheduleTypesAsync()
        {
            return await _context.AtscheduleTypes
                .OrderBy(t => t.ScheduleTypeId)
                .ToListAsync();
        }

        public async Task<AtscheduleType?> GetScheduleTypeByIdAsync(int scheduleTypeId)
        {
            return await _context.AtscheduleTypes
                .FirstOrDefaultAsync(t => t.ScheduleTypeId == scheduleTypeId);
        }

        /// <summary>
        /// The name comparison runs in the database, so whether case matters follows its collation.
        /// </summary>
        public async Task<bool> ExistsByNameAsync(string name)
        {
            return await _context.AtscheduledItems
                .AnyAsync(s => s.Name == name);
        }
    }
}
