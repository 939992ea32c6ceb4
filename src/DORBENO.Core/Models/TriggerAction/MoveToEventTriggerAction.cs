namespace DORBENO.Core.Models.TriggerAction;

public class MoveToEventTriggerAction
{
    public int EventId { get; set; }
}
