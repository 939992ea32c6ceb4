using Microsoft.AspNetCore.Mvc;

namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// Inherits ScheduleId, so the route must supply both scheduleId and taskId.
/// </summary>
public class ScheduleTaskRouteDTO : ScheduleRouteDTO
{
    /// <summary>
    /// The ID of the task.
    /// </summary>
    [FromRoute(Name = "taskId")]
    public int TaskId { get; set; }
}
