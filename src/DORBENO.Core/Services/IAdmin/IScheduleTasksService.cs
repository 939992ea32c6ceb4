/*
 * Manages the tasks of a schedule. A task is created under a schedule id and is then read,
 * updated, run or deleted by its own task id.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

public interface IScheduleTasksService
{
    Task<CodeResponse<List<ScheduleTaskDTO>>> GetTasksAsync(int scheduleId);
    Task<CodeResponse<ScheduleTaskDTO>> GetTaskAsync(int taskId);
    Task<CodeResponse<ScheduleTaskDTO>> CreateTaskAsync(int scheduleId, ScheduleTaskRequestDTO request);
    Task<CodeResponse<ScheduleTaskDTO>> UpdateTaskAsync(int taskId, ScheduleTaskRequestDTO request);
    Task<bool> DeleteTaskAsync(int taskId);
    Task<bool> RunTaskAsync(int taskId);
    /// <summary>
    /// The two lookup methods return plain lists, with no CodeResponse wrapper, and supply the type
    /// choices a task request uses.
    /// </summary>
    Task<List<TaskTypeDTO>> GetTaskTypesAsync();
    Task<List<TaskActionTypeDTO>> GetTaskActionTypesAsync();
}
