/*
 * Mutable pair of an enabled flag and a status id, used to change a schedule's state.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleStatusUpdateQueryDTO
{
    public bool Enabled { get; set; }
    public int StatusId { get; set; }
}
