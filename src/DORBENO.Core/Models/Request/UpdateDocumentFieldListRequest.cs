namespace DORBENO.Core.Models.Request;

public class UpdateDocumentFieldListRequest
{
    public int DocumentId { get; set; }
    public int DocumentTemplateId { get; set; }
    public string DocumentTemplateName { get; set; }
    public List<UpdateDocumentFieldRequest> FieldsToUpdate { get; set; }
}
