/*
 * Lists the queues of one process together with the process id and optional name.
 */
namespace DORBENO.Core.DTO;

public class ListQueuesResponseDTO
{
    public int ProcessId { get; set; }
    public string? ProcessName { get; set; }
    public IReadOnlyCollection<QueueListItem> Queues { get; set; } = null!;
}
