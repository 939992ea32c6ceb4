/*
 * Groups the folder fields of one work item reference into an array.
 */
namespace DORBENO.Core.DTO;

public class FolderFieldListDTO
{
    public int WorkItemReferenceId { get; set; }
    /// <summary>
    /// null! only silences nullable warnings, so the array stays null until a caller assigns it.
    /// </summary>
    public FolderFieldItem[] FieldList { get; set; } = null!;
}
