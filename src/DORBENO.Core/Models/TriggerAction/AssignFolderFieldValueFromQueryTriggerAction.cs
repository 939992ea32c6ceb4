/*
 * Settings, read from JSON by their trigger processor, for storing one query result in a work item
 * field.
 */
namespace DORBENO.Core.Models.TriggerAction;

public class AssignFolderFieldValueFromQueryTriggerAction
{
    public string SqlQuery { get; set; }
    public int ProcessId { get; set; }
    public int FieldId { get; set; }
}
