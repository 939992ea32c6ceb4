/*
 * Mutable queue entry with an id, a name, an optional alias and a Signable flag.
 */
namespace DORBENO.Core.DTO;

public class QueueListItem
{
    public int QueueId { get; set; }
    public string QueueName { get; set; } = null!;
    public string? QueueAlias { get; set; }
    public bool Signable { get; set; }
}
