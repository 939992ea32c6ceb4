/*
 * One note on a work item, optionally tied to a document, with its submitter, date and text.
 */
namespace DORBENO.Core.DTO;

public class NoteListItem
{
    public int NoteId { get; set; }
    public int WorkItemId { get; set; }
    public int? DocumentId { get; set; }
    public string Submitter { get; set; } = null!;
    public DateTime SubmitDate { get; set; }
    public string? Note { get; set; }
}
