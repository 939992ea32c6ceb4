namespace DORBENO.Core.Models.Request;

public class DocumentRequest : BaseRequest
{
    public int DocumentId { get; set; }
}
