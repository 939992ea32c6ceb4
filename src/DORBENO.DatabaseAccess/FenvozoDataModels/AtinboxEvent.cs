using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATInboxEvent")]
[Index("EventId", Name = "ATInboxEvent_IX_EventId")]
public class AtinboxEvent
{
    [Key]
    public int Id { get; set; }

    [Column("EventID")]
    public int EventId { get; set; }

    public int AssignmentTypeId { get; set; }

    [StringLength(255)]
    public string? InboxAssignment { get; set; }

    /// <summary>
    /// Nullable, so a row may exist without an inbox queue, and Inbox is then null.
    /// </summary>
    public int? InboxId { get; set; }

    [ForeignKey("AssignmentTypeId")]
    [InverseProperty("AtinboxEvents")]
    public virtual AtassigmentType AssignmentType { get; set; } = null!;

    [ForeignKey("EventId")]
    [InverseProperty("AtinboxEvents")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [ForeignKey("InboxId")]
    [InverseProperty("AtinboxEvents")]
    public virtual Atqueue? Inbox { get; set; }
}
