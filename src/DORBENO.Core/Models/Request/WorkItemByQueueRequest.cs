namespace DORBENO.Core.Models.Request;

public class WorkItemByQueueRequest : BaseRequest
{
    public int QueueId { get; set; }
}
