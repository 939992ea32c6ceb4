namespace DORBENO.Core.Models.Request;

public class GetDocumentLimitTemplatesRequest : BaseRequest
{
    public Guid ProcessId { get; set; }
    public Guid GroupId { get; set; }
}
