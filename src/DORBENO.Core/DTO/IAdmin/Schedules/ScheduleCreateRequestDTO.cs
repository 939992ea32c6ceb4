/*
 * Mutable request body for creating a schedule. ScheduleTypeId selects the type by id, while the
 * description, priority, recurrence expression, start time and expiry time are optional.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleCreateRequestDTO
{
    public string Name { get; set; }
    public string ServerHost { get; set; }
    public string? Description { get; set; }
    public bool Enabled { get; set; }
    public bool WaitForCompletion { get; set; }
    public int? Priority { get; set; }
    public int ScheduleTypeId { get; set; }
    public string? RecurrenceExpression { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? ExpireTime { get; set; }
}
