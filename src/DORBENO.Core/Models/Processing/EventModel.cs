using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Processing;

/// <summary>
/// A work item waiting at an event, as the process agent reads it for processing.
/// </summary>
public class EventModel
{
    public int WorkItemId { get; set; }
    public string WorkItemName { get; set; }
    public string SourceUser { get; set; }
    public int? QueueId { get; set; }
    public int? SourceQueueId { get; set; }
    public int CurrentEventId { get; set; }
    public string CurrentEventName { get; set; }
    public ATEventType CurrentEventType { get; set; }
    public int? CurrentProcessId { get; set; }
    public int? NextEventId { get; set; }
    public string LastAction { get; set; }
    public ServerRequest ServerRequest { get; set; }
}
