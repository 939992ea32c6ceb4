/*
 * Mutable inbox row for a work item, naming its process and queue, its creator and sender, and any
 * lock holder or assignee. QueueId can be null even though QueueName is declared non-nullable, and
 * LockedBy and AssignedTo may also be null.
 */
namespace DORBENO.Core.DTO;

public class WorkItemInboxListItemDto
{
    public int WorkItemReferenceId { get; set; }
    public int WorkItemId { get; set; }
    public string? LockedBy { get; set; }
    public int ProcessId { get; set; }
    
    public string ProcessName { get; set; } = null!;
    public int? QueueId { get; set; }
    public string QueueName { get; set; } = null!;
    public string Description { get; set; } = null!;
    public DateTime Created { get; set; }
    public string Creator { get; set; } = null!;
    public string SentBy { get; set; } = null!;
    public string? AssignedTo { get; set; }
}
