/*
 * Serves schedule listings, details, create, update, delete, status changes and manual runs over
 * the schedule repository, returning DTOs inside a CodeResponse. Listing and detail reads work out
 * the next run time only for recurring schedules, by parsing RecurrenceExpression with Cronos and
 * asking for the next occurrence after the current UTC time. Create and update write the entity
 * and then return the result of GetScheduleDetailsAsync, so every write answers with the same
 * detail shape as a read.
 */
using Cronos;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using DORBENO.DatabaseAccess.Interfaces.IAdmin;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.Services.IAdminServices
{
    public class SchedulesService : ISchedulesService
    {
        private readonly IScheduleRepository _repo;

        public SchedulesService(
            IScheduleRepository scheduleRepository,
            IScheduleTaskRepository taskRepository,
            ILogger logger)
        {
            _repo = scheduleRepository;
        }

        public async Task<CodeResponse<List<ScheduleListItemDTO>>> GetSchedulesAsync()
        {
            // Each row has Priority null mapped to 0, a missing schedule type shown as "Unknown"
            // with id 0, and a null LastRunStatus left as null.
            List<ScheduleListItemDTO> schedules = (await _repo.ListAsync()).
                Select(s => new ScheduleListItemDTO(
                    s.ScheduleId,
                    s.Name,
                    s.Server.HostName,
                    s.Description,
                    s.Enabled,
                    s.Priority ?? 0,
                    s.ScheduleType?.ScheduleTypeName ?? "Unknown",
                    s.ScheduleType?.ScheduleTypeId ?? 0,
                    s.Status.StatusName,
                    s.LastRun,
                    s.ScheduleType?.ScheduleTypeId == (int)Core.Enums.IAdmin.Schedule.Recurring && CronExpression.TryParse(s.RecurrenceExpression ?? string.Empty, out var cron) ? (cron.GetNextOccurrence(DateTime.UtcNow)) : null,
                    s.LastRunStatus?.StatusName
                )).ToList();
            return new CodeResponse<List<ScheduleListItemDTO>>(Core.Enums.ResponseCode.OK, null, schedules);
        }

        public async Task<CodeResponse<ScheduleDetailsDTO>> GetScheduleDetailsAsync(int scheduleId)
        {
            // The loaded entity must already include its tasks, server, status and type, because
            // this method reads them directly and does no separate task query.
            AtscheduledItem? s = await _repo.GetByIdAsync(scheduleId);
            if (s == null)
            {
                return new CodeResponse<ScheduleDetailsDTO>(Core.Enums.ResponseCode.NotFound, "Schedule not found", null);
            }

            // Tasks are listed in the order the collection holds them; SortOrder is passed through
            // but is not used to sort here.
            List<ScheduleTaskDTO> tasks = s.AtscheduledTasks.Select(t => new ScheduleTaskDTO(
                t.TaskId,
                t.TaskName,
                t.TaskType?.TaskTypeName ?? "Unknown",
                t.CommandText,
                t.ExecutablePath,
                t.OnSuccessActionId,
                t.OnFailureActionId,
                t.Enabled,
                t.SortOrder
            )).ToList();

            ScheduleDetailsDTO dto = new ScheduleDetailsDTO(
                s.ScheduleId,
                s.Name,
                s.Server.HostName,
                s.Description,
                s.Enabled,
                s.Priority ?? 0,
                s.WaitForCompletion,
                s.ScheduleType?.ScheduleTypeName ?? "Unknown",
                s.ScheduleType?.ScheduleTypeId ?? 0,
                s.Status.StatusName,
                s.LastRun,
                s.ScheduleType?.ScheduleTypeId == (int)Core.Enums.IAdmin.Schedule.Recurring && CronExpression.TryParse(s.RecurrenceExpression ?? string.Empty, out var cron) ? (cron.GetNextOccurrence(DateTime.UtcNow)) : null,
                s.LastRunStatus?.StatusName,
                tasks,
                s.RecurrenceExpression,
                s.StartTime,
                s.ExpireTime,
                s.CreatedAt,
                s.UpdatedAt
            );

            return new CodeResponse<ScheduleDetailsDTO>(Core.Enums.ResponseCode.OK, null, dto);
        }

        public async Task<CodeResponse<ScheduleDetailsDTO>> CreateScheduleAsync(ScheduleCreateRequestDTO request)
        {
            // A new schedule always starts with StatusId 1 whatever the request holds, and both
            // timestamps come from two separate UtcNow reads.
            AtscheduledItem entity = new AtscheduledItem
            {
                Name = request.Name,
                ServerHost = request.ServerHost,
                Description = request.Description,
                Enabled = request.Enabled,
                WaitForCompletion = request.WaitForCompletion,
                Priority = request.Priority,
                ScheduleTypeId = request.ScheduleTypeId,
                RecurrenceExpression = request.RecurrenceExpression,
                StartTime = request.StartTime,
                ExpireTime = request.ExpireTime,
                StatusId = 1,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };

            await _repo.AddAsync(entity);
            // Reads the schedule back through GetScheduleDetailsAsync using entity.ScheduleId, so
            // the response depends on that key being set once AddAsync has finished.
            return await GetScheduleDetailsAsync(entity.ScheduleId);
        }

        public async Task<CodeResponse<ScheduleDetailsDTO>> UpdateScheduleAsync(int scheduleId, ScheduleUpdateRequestDTO request)
        {
            // A missing schedule returns NotFound before any field is touched.
            AtscheduledItem? entity = await _repo.GetByIdAsync(scheduleId);
            if (entity == null)
            {
                return new CodeResponse<ScheduleDetailsDTO>(Core.Enums.ResponseCode.NotFound, "Schedule not found", null);
            }

            // Update fields
            entity.Name = request.Name;
            // Every field, including StatusId, is overwritten from the request, so omitted
            // nullable values are cleared; CreatedAt is left unchanged.
            entity.ServerHost = request.ServerHost;
            entity.Description = request.Description;
            entity.Enabled = request.Enabled;
            entity.WaitForCompletion = request.WaitForCompletion;
            entity.Priority = request.Priority;
            entity.StatusId = request.StatusId;
            entity.ScheduleTypeId = request.ScheduleTypeId;
            entity.RecurrenceExpression = request.RecurrenceExpression;
            entity.StartTime = request.StartTime;
            entity.ExpireTime = request.ExpireTime;
            // Only UpdatedAt is refreshed, which keeps the original creation time alongside the
            // latest change.
            entity.UpdatedAt = DateTime.UtcNow;

            await _repo.UpdateAsync(entity);
            return await GetScheduleDetailsAsync(scheduleId);
        }

        public async Task<bool> DeleteScheduleAsync(int scheduleId)
        {
            AtscheduledItem? entity = await _repo.GetByIdAsync(scheduleId);
            // A missing schedule returns false instead of throwing, matching DeleteTaskAsync.
            if (entity == null) return false;
            await _repo.DeleteAsync(entity);
            return true;
        }

        public async Task<bool> UpdateStatusAsync(int scheduleId, bool enabled, int statusId)
        {
            // Hands enabled and statusId to the repository in one call and returns its success
            // flag unchanged.
            return await _repo.UpdateStatusAsync(scheduleId, enabled, statusId);
        }

        public async Task<bool> RunScheduleAsync(int scheduleId)
        {
            // Triggers the run through the repository; the boolean comes straight from it, with no
            // existence check here.
            return await _repo.RunScheduleAsync(scheduleId);
        }

        public async Task<List<ScheduleTypeDTO>> ListScheduleTypesAsync()
        {
            List<AtscheduleType> types = await _repo.ListScheduleTypesAsync();
            // Maps each schedule type to a DTO holding only its id and name, keeping the
            // repository's order.
            return types.Select(t => new ScheduleTypeDTO(t.ScheduleTypeId, t.ScheduleTypeName)).ToList();
        }

        public async Task<ScheduleTypeDTO?> GetScheduleTypeByIdAsync(int scheduleTypeId)
        {
            AtscheduleType? type = await _repo.GetScheduleTypeByIdAsync(scheduleTypeId);
            // An unknown type id gives null rather than a CodeResponse, so callers must check for
            // null themselves.
            if (type == null) return null;
            return new ScheduleTypeDTO(type.ScheduleTypeId, type.ScheduleTypeName);
        }
    }
}
