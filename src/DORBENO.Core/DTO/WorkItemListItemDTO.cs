/*
 * Mutable work item row with its queue, lock, signer, creator, sender, assignee and an array of
 * field values. The array is null until it is assigned.
 */
namespace DORBENO.Core.DTO;

public class WorkItemListItemDTO
{
    public int WorkItemReferenceId { get; set; }
    public int WorkItemId { get; set; }
    public int? QueueId { get; set; }
    public string QueueName { get; set; } = null!;
    public string? LockedBy { get; set; }
    public string Description { get; set; } = null!;
    public DateTime Created { get; set; }
    public string Creator { get; set; } = null!;
    public string SentBy { get; set; } = null!;
    public string? SignedBy { get; set; }
    public string? AssignedTo { get; set; }
    public WorkItemFieldListDTO[] FieldList { get; set; } = null!;
}

/// <summary>
/// Slimmer field entry than FolderFieldItem. It keeps only the ids, name, value, process id and
/// data type code, without options, alias, initial value or edit flags.
/// </summary>
public class WorkItemFieldListDTO
{
    public int FieldId { get; set; }
    public int? FieldInstanceId { get; set; }
    public string? FieldName { get; set; }
    public string? FieldValue { get; set; }
    public int FieldProcessId { get; set; }
    public int DataType { get; set; }
}
