namespace DORBENO.Server.Models.TriggerActionModels;

internal class MoveToEventTriggerAction
{
    public int EventId { get; set; }
}
