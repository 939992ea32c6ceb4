/*
 * Declares asynchronous storage operations for tasks under a schedule, lookups of task types and
 * task action types, and a call triggering one task.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces.IAdmin;

public interface IScheduleTaskRepository
{
    /// <summary>
    /// Filters by the owning schedule's id.
    /// </summary>
    Task<List<AtscheduledTask>> ListByScheduleAsync(int scheduleId);
    Task<AtscheduledTask?> GetByIdAsync(int taskId);
    Task AddAsync(AtscheduledTask entity);
    Task UpdateAsync(AtscheduledTask entity);
    Task DeleteAsync(AtscheduledTask entity);
    Task<bool> RunTaskAsync(int taskId);
    Task<List<AttaskType>> ListTaskTypesAsync();
    Task<AttaskType?> GetTaskTypeByIdAsync(int taskTypeId);
    Task<List<AttaskActionType>> ListTaskActionTypesAsync();
    Task<AttaskActionType?> GetTaskActionTypeByIdAsync(int actionId);
}
