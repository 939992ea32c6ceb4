/*
 * Exposes create, read, update, delete and run operations for tasks that belong to a schedule,
 * turning repository entities into DTOs wrapped in a CodeResponse with a response code and
 * message. Each call first looks up the schedule or task it needs and returns NotFound before
 * doing any other work. Writes check any given success or failure action id against the
 * action-type lookup, store the entity through the task repository, and then re-read it through
 * GetTaskAsync, so callers get the same DTO shape as a plain read.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.Services.IAdminServices
{
    public class ScheduleTasksService : IScheduleTasksService
    {
        private readonly IScheduleTaskRepository _taskRepo;
        private readonly IScheduleRepository _scheduleRepo;

        public ScheduleTasksService(IScheduleTaskRepository taskRepository, IScheduleRepository scheduleRepository)
        {
            _taskRepo = taskRepository;
            _scheduleRepo = scheduleRepository;
        }

        /// <summary>
        /// Checks that the schedule exists before listing its tasks, so an unknown schedule id
        /// gives NotFound instead of OK with an empty list.
        /// </summary>
        public async Task<CodeResponse<List<ScheduleTaskDTO>>> GetTasksAsync(int scheduleId)
        {
            AtscheduledItem? schedule = await _scheduleRepo.GetByIdAsync(scheduleId);
            if (schedule == null)
            {
                return new CodeResponse<List<ScheduleTaskDTO>>(Core.Enums.ResponseCode.NotFound, "Schedule not found", null);
            }

            var entities = await _taskRepo.ListByScheduleAsync(scheduleId);
            // Each entity goes through ToDto, so a task whose TaskType is not loaded shows the
            // type name "Unknown".
            var dtos = entities.Select(t => ToDto(t)).ToList();
            return new CodeResponse<List<ScheduleTaskDTO>>(Core.Enums.ResponseCode.OK, null, dtos);
        }

        public async Task<CodeResponse<ScheduleTaskDTO>> GetTaskAsync(int taskId)
        {
            AtscheduledTask? entity = await _taskRepo.GetByIdAsync(taskId);
            if (entity == null)
            {
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.NotFound, "Task not found", null);
            }
            return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.OK, null, ToDto(entity));
        }

        public async Task<CodeResponse<ScheduleTaskDTO>> CreateTaskAsync(int scheduleId, ScheduleTaskRequestDTO request)
        {
            // The schedule check runs before action validation, so a missing schedule reports
            // NotFound even when the action ids are also invalid.
            AtscheduledItem? parentSchedule = await _scheduleRepo.GetByIdAsync(scheduleId);
            if (parentSchedule == null)
            {
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.NotFound, "Schedule not found", null);
            }

            // Validate action types if provided
            if (request.OnSuccessActionId.HasValue && await _taskRepo.GetTaskActionTypeByIdAsync(request.OnSuccessActionId.Value) is null)
            {
                // Reached only when an id was supplied and the lookup found nothing; a null
                // OnSuccessActionId skips the check and is stored as no action.
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.BadRequest, "Invalid OnSuccessActionId", null);
            }
            // Success is checked before failure, so when both ids are invalid only the
            // OnSuccessActionId error is returned.
            if (request.OnFailureActionId.HasValue && await _taskRepo.GetTaskActionTypeByIdAsync(request.OnFailureActionId.Value) is null)
            {
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.BadRequest, "Invalid OnFailureActionId", null);
            }

            // The task is tied to the scheduleId from the route, not to any value in the request
            // body.
            AtscheduledTask entity = new AtscheduledTask
            {
                ScheduleId = scheduleId,
                TaskName = request.TaskName,
                TaskTypeId = request.TaskTypeId,
                CommandText = request.CommandText,
                ExecutablePath = request.ExecutablePath,
                OnSuccessActionId = request.OnSuccessActionId,
                OnFailureActionId = request.OnFailureActionId,
                Enabled = request.Enabled,
                SortOrder = request.SortOrder
            };

            await _taskRepo.AddAsync(entity);
            // The returned DTO comes from a fresh read by entity.TaskId, so the result depends on
            // that property holding the new key once AddAsync has finished.
            return await GetTaskAsync(entity.TaskId);
        }

        public async Task<CodeResponse<ScheduleTaskDTO>> UpdateTaskAsync(int taskId, ScheduleTaskRequestDTO request)
        {
            // Unlike CreateTaskAsync, no schedule lookup is done; the task keeps its existing
            // ScheduleId because the request has no field that moves it.
            AtscheduledTask? entity = await _taskRepo.GetByIdAsync(taskId);
            if (entity == null)
            {
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.NotFound, "Task not found", null);
            }

            // Validate action types if provided
            if (request.OnSuccessActionId.HasValue && await _taskRepo.GetTaskActionTypeByIdAsync(request.OnSuccessActionId.Value) is null)
            {
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.BadRequest, "Invalid OnSuccessActionId", null);
            }
            if (request.OnFailureActionId.HasValue && await _taskRepo.GetTaskActionTypeByIdAsync(request.OnFailureActionId.Value) is null)
            {
                return new CodeResponse<ScheduleTaskDTO>(Core.Enums.ResponseCode.BadRequest, "Invalid OnFailureActionId", null);
            }

            // Every editable field is replaced, so a null in the request clears the stored value;
            // callers must send the full task, not just the fields they change.
            entity.TaskName = request.TaskName;
            entity.TaskTypeId = request.TaskTypeId;
            entity.CommandText = request.CommandText;
            entity.ExecutablePath = request.ExecutablePath;
            entity.OnSuccessActionId = request.OnSuccessActionId;
            entity.OnFailureActionId = request.OnFailureActionId;
            entity.Enabled = request.Enabled;
            entity.SortOrder = request.SortOrder;

            await _taskRepo.UpdateAsync(entity);
            // Re-reads by taskId after saving, so the response shows stored values such as the
            // task type name rather than the request.
            return await GetTaskAsync(taskId);
        }

        public async Task<bool> DeleteTaskAsync(int taskId)
        {
            AtscheduledTask? entity = await _taskRepo.GetByIdAsync(taskId);
            // A missing task returns false rather than throwing, letting the caller pick its own
            // not-found reply.
            if (entity == null) return false;
            await _taskRepo.DeleteAsync(entity);
            return true;
        }

        public async Task<bool> RunTaskAsync(int taskId)
        {
            // Passes the repository's result straight through; this method adds no check that the
            // task exists.
            return await _taskRepo.RunTaskAsync(taskId);
        }

        public async Task<List<TaskTypeDTO>> GetTaskTypesAsync()
        {
            var types = await _taskRepo.ListTaskTypesAsync();
            // Copies each task type's id, name and description into a DTO, keeping the
            // repository's order.
            return types.Select(t => new TaskTypeDTO { TaskTypeId = t.TaskTypeId, TaskTypeName = t.TaskTypeName, Description = t.Description }).ToList();
        }

        public async Task<List<TaskActionTypeDTO>> GetTaskActionTypesAsync()
        {
            var actions = await _taskRepo.ListTaskActionTypesAsync();
            return actions.Select(a => new TaskActionTypeDTO { ActionId = a.ActionId, ActionName = a.ActionName, Description = a.Description }).ToList();
        }

        /// <summary>
        /// Shared mapper for all task reads; a null TaskType navigation becomes "Unknown" instead
        /// of raising an exception.
        /// </summary>
        private static ScheduleTaskDTO ToDto(AtscheduledTask t)
        {
            return new ScheduleTaskDTO(
                t.TaskId,
                t.TaskName,
                t.TaskType?.TaskTypeName ?? "Unknown",
                t.CommandText,
                t.ExecutablePath,
                t.OnSuccessActionId,
                t.OnFailureActionId,
                t.Enabled,
                t.SortOrder
            );
        }
    }
}
