/*
 * Read-only summary row for a list of schedules, set once through the constructor. It carries the
 * same identity, status and run-time values as ScheduleDetailsDTO, but without tasks, the
 * wait-for-completion flag, the recurrence window or the creation and update timestamps.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleListItemDTO
{
    /// <summary>
    /// scheduleType holds the type's name and scheduleTypeId its id, and the constructor does not
    /// check that the two agree. lastRun, nextRun and lastRunStatus may each be null.
    /// </summary>
    public ScheduleListItemDTO(int scheduleId, string name, string serverHost, string? description, bool enabled,
        int priority, string scheduleType, int scheduleTypeId, string? status, DateTime? lastRun, DateTime? nextRun, string? lastRunStatus)
    {
        ScheduleId = scheduleId;
        Name = name;
        ServerHost = serverHost;
        Description = description;
        Enabled = enabled;
        Priority = priority;
        ScheduleType = scheduleType;
        ScheduleTypeId = scheduleTypeId;
        Status = status;
        LastRun = lastRun;
        NextRun = nextRun;
        LastRunStatus = lastRunStatus;
    }

    public int ScheduleId { get; private set; }
    public string Name { get; private set; }
    public string ServerHost { get; private set; }
    public string? Description { get; private set; }
    public bool Enabled { get; private set; }
    public int Priority { get; private set; }
    public string ScheduleType { get; private set; }
    public int ScheduleTypeId { get; private set; }
    public string? Status { get; private set; }
    public DateTime? LastRun { get; private set; }
    public DateTime? NextRun { get; private set; }
    public string? LastRunStatus { get; private set; }
}
