namespace DORBENO.Core.Models.Request;

public class CreateNoteRequestItem
{
    public int WorkItemId { get; set; }
    public int? DocumentId { get; set; }
    public string Note { get; set; }
}
