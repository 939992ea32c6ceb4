/*
 * Full description of one schedule: its host, flags, type given both as a name and an id, run
 * status and times, recurrence window, timestamps and its tasks. The first fourteen properties are
 * read-only after construction. RecurrenceExpression, StartTime, ExpireTime, CreatedAt and
 * UpdatedAt keep public setters and can still be changed afterwards.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleDetailsDTO
{
    /// <summary>
    /// priority is a plain int here, while the create request allows null, so a missing priority
    /// must become a number before this object is built.
    /// </summary>
    public ScheduleDetailsDTO(int scheduleId, string name, string serverHost, string? description, bool enabled,
        int priority, bool waitForCompletion, string scheduleType, int scheduleTypeId, string? status,
        DateTime? lastRun, DateTime? nextRun, string? lastRunStatus, List<ScheduleTaskDTO> tasks,
        string? recurrenceExpression, DateTime? startTime, DateTime? expireTime, DateTime createdAt, DateTime updatedAt)
    {
        ScheduleId = scheduleId;
        Name = name;
        ServerHost = serverHost;
        Description = description;
        Enabled = enabled;
        Priority = priority;
        WaitForCompletion = waitForCompletion;
        ScheduleType = scheduleType;
        ScheduleTypeId = scheduleTypeId;
        Status = status;
        LastRun = lastRun;
        NextRun = nextRun;
        LastRunStatus = lastRunStatus;
        // The list reference is stored, not copied, so tasks the caller later adds to that list
        // also appear in Tasks.
        Tasks = tasks;
        RecurrenceExpression = recurrenceExpression;
        StartTime = startTime;
        ExpireTime = expireTime;
        CreatedAt = createdAt;
        UpdatedAt = updatedAt;
    }

    public int ScheduleId { get; private set; }
    public string Name { get; private set; }
    public string ServerHost { get; private set; }
    public string? Description { get; private set; }
    public bool Enabled { get; private set; }
    public int Priority { get; private set; }
    public bool WaitForCompletion { get; private set; }
    public string ScheduleType { get; private set; }
    public int ScheduleTypeId { get; private set; }
    public string? Status { get; private set; }
    public DateTime? LastRun { get; private set; }
    public DateTime? NextRun { get; private set; }
    public string? LastRunStatus { get; private set; }
    public List<ScheduleTaskDTO> Tasks { get; private set; }
    public string? RecurrenceExpression { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? ExpireTime { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
}
