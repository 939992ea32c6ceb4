namespace DORBENO.Core.Models.Request;

public class CreateDocumentRequest
{
    public string DocumentName { get; set; }
    public int DocumentTemplateId { get; set; }
    public string DocumentTemplateName { get; set; }
    public string DocumentFile { get; set; }
    public int? DisplayOrder { get; set; }
    public List<UpdateDocumentFieldRequest> DocumentFields { get; set; }
}
