/*
 * Entity for a button row in ATButton that belongs to one queue and fires one event definition,
 * both required relationships because QueueId and EventId are non-nullable ints. Two unique
 * indexes apply: ObjectId on its own, and ButtonName paired with QueueId, so a button name may
 * repeat only across different queues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATButton")]
[Index("ObjectId", Name = "UK_ATButton", IsUnique = true)]
[Index("ButtonName", "QueueId", Name = "UK_Name_Queue", IsUnique = true)]
public class Atbutton
{
    [System.ComponentModel.DataAnnotations.Key]
    public int Id { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? ButtonName { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? ButtonValue { get; set; }

    public int ButtonIndex { get; set; }

    public int QueueId { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? HelpText { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Tag { get; set; }

    public Guid ObjectId { get; set; }

    public int EventId { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("Atbuttons")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [ForeignKey("QueueId")]
    [InverseProperty("Atbuttons")]
    public virtual Atqueue Queue { get; set; } = null!;

    [InverseProperty("LastAction")]
    public virtual ICollection<AttrackingRecord> AttrackingRecords { get; set; } = new List<AttrackingRecord>();
}
