/*
 * Holds the target process id of a move-to-process trigger action.
 */
namespace DORBENO.Core.Models.TriggerAction;

public class MoveToProcessTriggerAction
{
    public int ProcessId { get; set; }
}
