namespace DORBENO.Core.Models.Request;

public class AddDocumentRequest
{
    public int ProcessId { get; set; }
    public int WorkItemId { get; set; }
    public string DocumentName { get; set; }
    public int DocumentTemplateId { get; set; }
    public string DocumentTemplateName { get; set; }
    public byte[] DocumentFile { get; set; }
    public int? DisplayOrder { get; set; }
    public List<UpdateDocumentFieldRequest> Fields { get; set; }
}
