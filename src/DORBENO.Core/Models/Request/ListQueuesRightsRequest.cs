namespace DORBENO.Core.Models.Request;

public class ListQueuesRightsRequest : BaseRequest
{
    public int QueueId { get; set; }
    public Guid GroupId { get; set; }
}
