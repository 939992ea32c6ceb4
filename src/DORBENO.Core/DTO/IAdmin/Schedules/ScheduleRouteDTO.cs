using Microsoft.AspNetCore.Mvc;

namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleRouteDTO
{
    /// <summary>
    /// The ID of the schedule.
    /// </summary>
    [FromRoute(Name = "scheduleId")] 
    public int ScheduleId { get; set; }
}
