using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class CreateDocumentTemplateRequest
{
    public string TemplateName { get; set; }
    public string Description { get; set; }
    public ATTemplateType TemplateType { get; set; }
    public int? DataConnectionId { get; set; }
    public string DatabaseName { get; set; }
    public DocumentTemplateField[] Fields { get; set; }
}
