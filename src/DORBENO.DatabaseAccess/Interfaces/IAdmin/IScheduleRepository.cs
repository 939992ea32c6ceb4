/*
 * Declares asynchronous storage operations for scheduled items and their schedule types, including
 * lookup, create, update, delete, name checks and triggering a run.
 */
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces.IAdmin;

public interface IScheduleRepository
{
    Task<List<AtscheduledItem>> ListAsync();
    Task<AtscheduledItem?> GetByIdAsync(int scheduleId);
    Task AddAsync(AtscheduledItem entity);
    Task UpdateAsync(AtscheduledItem entity);
    Task DeleteAsync(AtscheduledItem entity);
    /// <summary>
    /// Takes both the enabled flag and a status id in one call.
    /// </summary>
    Task<bool> UpdateStatusAsync(int scheduleId, bool enabled, int statusId);
    Task<bool> RunScheduleAsync(int scheduleId);
    Task<List<AtscheduleType>> ListScheduleTypesAsync();
    Task<AtscheduleType?> GetScheduleTypeByIdAsync(int scheduleTypeId);
    Task<bool> ExistsByNameAsync(string name);
}
