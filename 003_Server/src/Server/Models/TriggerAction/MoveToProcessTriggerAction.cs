namespace DORBENO.Server.Models.TriggerActionModels;

internal class MoveToProcessTriggerAction
{
    public int ProcessId { get; set; }
}
