namespace DORBENO.Core.Models.Request;

public class GetDocumentTemplateRequest : BaseRequest
{
    public int TemplateId { get; set; }
}
