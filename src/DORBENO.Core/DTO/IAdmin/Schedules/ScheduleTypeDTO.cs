/*
 * Id and name of a schedule type; both have public setters, so they can change after construction.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleTypeDTO
{
    public ScheduleTypeDTO(int scheduleTypeId, string scheduleTypeName)
    {
        ScheduleTypeId = scheduleTypeId;
        ScheduleTypeName = scheduleTypeName;
    }

    public int ScheduleTypeId { get; set; }
    public string ScheduleTypeName { get; set; }
}
