namespace DORBENO.Core.Models.Request;

public class TrackingRecordRequest : BaseRequest
{
    public int WorkItemReferenceId { get; set; }
}
