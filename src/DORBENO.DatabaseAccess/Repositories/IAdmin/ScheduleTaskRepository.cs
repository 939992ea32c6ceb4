/*
 * Reads and writes scheduled tasks, plus the task type and task action type lookups, through one
 * shared EF Core context. Task queries eagerly load each task's type, and each add, update or
 * delete saves straight away. Lookup lists come back ordered by their id columns, and single
 * lookups return null when the id is absent.
 */
using Microsoft.EntityFrameworkCore;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.DatabaseAccess.FenvozoDataContext;

namespace DORBENO.DatabaseAccess.Repositories.IAdmin
{
    public class ScheduleTaskRepository : FENVOZORepository<AtscheduledTask>, IScheduleTaskRepository
    {
        private readonly GalveVik2015Context _context;

        public ScheduleTaskRepository(GalveVik2015Context context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns one schedule's tasks in SortOrder, or an empty list when the schedule has none
        /// or does not exist.
        /// </summary>
        public async Task<List<AtscheduledTask>> ListByScheduleAsync(int scheduleId)
        {
            return await _context.AtscheduledTasks
                .Include(t => t.TaskType)
                .Where(t => t.ScheduleId == scheduleId)
                .OrderBy(t => t.SortOrder)
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when no task has that TaskId.
        /// </summary>
        public async Task<AtscheduledTask?> GetByIdAsync(int taskId)
        {
            return await _context.AtscheduledTasks
                .Include(t => t.TaskType)
                .FirstOrDefaultAsync(t => t.TaskId == taskId);
        }

        public async Task AddAsync(AtscheduledTask entity)
        {
            _context.AtscheduledTasks.Add(entity);
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Update attaches the task as modified along with any related entities it references, so
        /// all their columns are written.
        /// </summary>
        public async Task UpdateAsync(AtscheduledTask entity)
        {
            _context.AtscheduledTasks.Update(entity);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteAsync(AtscheduledTask entity)
        {
            _context.AtscheduledTasks.Remove(entity);
            await _context.SaveChangesAsync();
        }

        public async Task<bool> RunTaskAsync(int taskId)
        {
            var task = await _context.AtscheduledTasks
                .FirstOrDefaultAsync(t => t.TaskId == taskId);
            if (task == null) return false;
            return true;
        }

        /// <summary>
        /// Sorted by TaskTypeId; no related data is loaded.
        /// </summary>
        public async Task<List<AttaskType>> ListTaskTypesAsync()
        {
            return await _context.AttaskTypes
                .OrderBy(t => t.TaskTypeId)
                .ToListAsync();
        }

        public async Task<AttaskType?> GetTaskTypeByIdAsync(int taskTypeId)
        {
            return await _context.AttaskTypes
                .FirstOrDefaultAsync(t => t.TaskTypeId == taskTypeId);
        }

        public async Task<List<AttaskActionType>> ListTaskActionTypesAsync()
        {
            return await _context.AttaskActionTypes
                .OrderBy(x => x.ActionId)
                .ToListAsync();
        }

        /// <summary>
        /// Looks up an action type by ActionId and returns null when none matches.
        /// </summary>
        public async Task<AttaskActionType?> GetTaskActionTypeByIdAsync(int actionId)
        {
            return await _context.AttaskActionTypes
                .FirstOrDefaultAsync(x => x.ActionId == actionId);
        }
    }
}
