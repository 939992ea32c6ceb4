namespace DORBENO.Server.Models;

// Holds work item data for expired items.
public class ExpiredWorkItem
{
    public int WorkItemReference { get; set; }
    public int QueueId { get; set; }
    public int QueueEventId { get; set; }
}
