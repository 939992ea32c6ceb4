namespace DORBENO.Core.Models.Request;

public class UpdateDocumentContentRequest
{
    public int ProcessId { get; set; }
    public int WorkItemReferenceId { get; set; }
    public int DocumentId { get; set; }
    public byte[] DocumentFile { get; set; }
}
