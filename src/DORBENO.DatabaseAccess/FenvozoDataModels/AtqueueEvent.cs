/*
 * Maps ATQueueEvent, pairs of a queue name and an event id keyed together, so each pair is stored
 * once. No navigations are declared, so joins go through Queue and EventId directly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[PrimaryKey("Queue", "EventId")]
[Table("ATQueueEvent")]
[Index("EventId", Name = "ATQueueEvent_IX_EventId")]
public partial class AtqueueEvent
{
    [Key]
    [StringLength(32)]
    public string Queue { get; set; } = null!;

    [Key]
    [Column("EventID")]
    public int EventId { get; set; }
}
