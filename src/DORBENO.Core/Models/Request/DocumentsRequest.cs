namespace DORBENO.Core.Models.Request;

public class DocumentsRequest : BaseRequest
{
    public int WorkItemReferenceId { get; set; }
    public string RepairOrderNumber { get; set; }
    public int[] ReviewStatusIds { get; set; }
}
