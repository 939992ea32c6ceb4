namespace DORBENO.Core.Models.Request;

public class CreateWorkItemRequest
{
    public string WorkItemName { get; set; }
    public int ProcessId { get; set; }
    public List<CreateFolderFieldValueRequest> FolderFields { get; set; }
    public List<CreateDocumentRequest> Documents { get; set; }
    public List<CreateNoteRequestItem> Notes { get; set; }
}
