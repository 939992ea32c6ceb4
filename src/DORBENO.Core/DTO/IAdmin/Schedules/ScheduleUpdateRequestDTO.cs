/*
 * Adds a StatusId to the create request, so an update carries every create field too.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleUpdateRequestDTO : ScheduleCreateRequestDTO
{
    public int StatusId { get; set; }
}
