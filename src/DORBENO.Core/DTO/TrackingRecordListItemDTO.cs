/*
 * One tracking entry that links a date, a work item, an event and a user name to the last action,
 * with an optional message and description.
 */
namespace DORBENO.Core.DTO;

public class TrackingRecordListItemDTO
{
    public int Id { get; set; }
    public DateTime TrackingDate { get; set; }
    public int WorkItemId { get; set; }
    public int EventId { get; set; }
    public string UserName { get; set; } = null!;
    public string LastAction { get; set; } = null!;
    public string? Message { get; set; }
    public string? Description { get; set; }
}
