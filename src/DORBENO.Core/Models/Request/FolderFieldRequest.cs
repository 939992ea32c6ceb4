namespace DORBENO.Core.Models.Request;

public class FolderFieldRequest : BaseRequest
{
    public int WorkItemReferenceId { get; set; }
}
