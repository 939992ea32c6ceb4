/*
 * Manages admin schedules: list, read, create, update, delete, change status and run, each
 * addressed by an integer schedule id. The schedule type lookups return plain values.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

public interface ISchedulesService
{
    Task<CodeResponse<List<ScheduleListItemDTO>>> GetSchedulesAsync();
    Task<CodeResponse<ScheduleDetailsDTO>> GetScheduleDetailsAsync(int scheduleId);
    Task<CodeResponse<ScheduleDetailsDTO>> CreateScheduleAsync(ScheduleCreateRequestDTO request);
    Task<CodeResponse<ScheduleDetailsDTO>> UpdateScheduleAsync(int scheduleId, ScheduleUpdateRequestDTO request);
    Task<bool> DeleteScheduleAsync(int scheduleId);
    /// <summary>
    /// The enabled flag and the status id are passed separately, so a caller sets both in one call.
    /// </summary>
    Task<bool> UpdateStatusAsync(int scheduleId, bool enabled, int statusId);
    /// <summary>
    /// Runs a schedule on demand; like the delete, it reports only true or false.
    /// </summary>
    Task<bool> RunScheduleAsync(int scheduleId);
    Task<List<ScheduleTypeDTO>> ListScheduleTypesAsync();
    Task<ScheduleTypeDTO> GetScheduleTypeByIdAsync(int scheduleTypeId);
}
