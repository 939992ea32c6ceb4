namespace DORBENO.Core.Models.Request;

public class NotesRequest : BaseRequest
{
    public int WorkItemReferenceId { get; set; }
}
