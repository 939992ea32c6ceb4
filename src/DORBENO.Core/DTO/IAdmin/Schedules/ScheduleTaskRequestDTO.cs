/*
 * Mutable request to add or change a schedule task, with the type sent as the numeric TaskTypeId.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleTaskRequestDTO
{
    public string TaskName { get; set; }
    public int TaskTypeId { get; set; }
    public string? CommandText { get; set; }
    public string? ExecutablePath { get; set; }
    public int? OnSuccessActionId { get; set; }
    public int? OnFailureActionId { get; set; }
    public int SortOrder { get; set; }
    /// <summary>
    /// The initializer makes Enabled true, so a request that leaves it unset keeps the task
    /// enabled.
    /// </summary>
    public bool Enabled { get; set; } = true;
}
