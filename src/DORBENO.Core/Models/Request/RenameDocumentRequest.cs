namespace DORBENO.Core.Models.Request;

public class RenameDocumentRequest
{
    public int ProcessId { get; set; }
    public int WorkItemReferenceId { get; set; }
    public int DocumentId { get; set; }
    public string DocumentName { get; set; }
    public string NewName { get; set; }
}
