namespace DORBENO.Core.Models.Request;

public class CloneWorkItemRequest
{
    public int WorkItemReferenceId { get; set; }
    public string NewWorkItemName { get; set; }
    public string CloneTrackingRecordMessage { get; set; }
}
