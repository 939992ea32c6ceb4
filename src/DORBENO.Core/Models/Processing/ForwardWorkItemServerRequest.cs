using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Processing;

/// <summary>
/// Moves a work item reference on to another event, as the process agent asks.
/// </summary>
public class ForwardWorkItemServerRequest
{
    public int WorkItemId { get; set; }
    public int? EventId { get; set; }
    public int? PendEventId { get; set; }
    public int? PendingQueueId { get; set; }
    public ServerRequest ServerRequest { get; set; }
    public int? ServerRequestParam { get; set; }
    public DateTime? LastActionDate { get; set; }
}
