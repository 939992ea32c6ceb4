namespace DORBENO.Core.Models;

/// <summary>
/// A message template and the work item context its {{variables}} are filled from.
/// </summary>
public class MessageModel
{
    public string Message { get; set; }
    public int WorkItemId { get; set; }
    public string SourceUser { get; set; }
    public int SourceQueueId { get; set; }
    public int EventId { get; set; }
    public string LastAction { get; set; }
    public int? KnownQueueId { get; set; }
}
