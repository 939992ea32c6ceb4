/*
 * Read-only description of one task within a schedule. It holds the task's type name, optional
 * command text or executable path, optional follow-up action ids for success and failure, an
 * enabled flag and a sort position.
 */
namespace DORBENO.Core.DTO.IAdmin.Schedules;

public class ScheduleTaskDTO
{
    /// <summary>
    /// Null action ids are kept as null. sortOrder is stored as given, with no range or uniqueness
    /// check.
    /// </summary>
    public ScheduleTaskDTO(int taskId, string taskName, string taskType, string? commandText, string? executablePath,
        int? onSuccessActionId, int? onFailureActionId, bool enabled, int sortOrder)
    {
        TaskId = taskId;
        TaskName = taskName;
        TaskType = taskType;
        CommandText = commandText;
        ExecutablePath = executablePath;
        OnSuccessActionId = onSuccessActionId;
        OnFailureActionId = onFailureActionId;
        Enabled = enabled;
        SortOrder = sortOrder;
    }

    public int TaskId { get; private set; }
    public string TaskName { get; private set; }
    public string TaskType { get; private set; }
    public string? CommandText { get; private set; }
    public string? ExecutablePath { get; private set; }
    public int? OnSuccessActionId { get; private set; }
    public int? OnFailureActionId { get; private set; }
    public bool Enabled { get; private set; }
    public int SortOrder { get; private set; }
}
