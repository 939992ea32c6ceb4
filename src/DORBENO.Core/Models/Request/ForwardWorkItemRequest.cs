namespace DORBENO.Core.Models.Request;

public class ForwardWorkItemRequest
{
    public int WorkItemReferenceId { get; set; }
    public string ActionFromDropDown { get; set; }
    public int RelatedQueueId { get; set; }
}
