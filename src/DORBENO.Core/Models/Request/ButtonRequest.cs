namespace DORBENO.Core.Models.Request;

public class ButtonRequest : BaseRequest
{
    public int QueueId { get; set; }
    public int WorkItemReferenceId { get; set; }
}
