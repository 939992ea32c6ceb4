namespace DORBENO.Core.Models.Request;

public class UpdateDocumentTemplateRequest : CreateDocumentTemplateRequest
{
    public int TemplateId { get; set; }
}
