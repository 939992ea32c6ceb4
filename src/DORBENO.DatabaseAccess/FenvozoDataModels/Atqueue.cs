/*
 * Maps ATQueue, a named queue that belongs to one process definition and is attached to one event
 * definition. It carries collections for the buttons, inbox events and work item references that
 * point at it. The unique index on Queue and ProcessId lets a queue name be reused across
 * processes but only once within a process. For example, queue "A" in processes 1 and 2 is
 * allowed, but a second "A" in process 1 is rejected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATQueue")]
[Index("Queue", "ProcessId", Name = "UK_Queue_ProcessId", IsUnique = true)]
[Index("EventId", Name = "ATQueue_IX_EventId")]
[Index("ProcessId", Name = "ATQueue_IX_ProcessId")]
[Index("Queue", Name = "ATQueue_IX_Queue")]
[Index("ObjectId", Name = "ATQueue_ObjectID")]
public partial class Atqueue
{
    [Key]
    public int Id { get; set; }

    [StringLength(32)]
    public string? Queue { get; set; }

    /// <summary>
    /// EventId and ProcessId are both non-nullable, so the Event and Process navigations below are
    /// required references.
    /// </summary>
    public int EventId { get; set; }

    public int ProcessId { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    public int SortType { get; set; }

    public int Type { get; set; }

    [StringLength(255)]
    public string? Alias { get; set; }

    /// <summary>
    /// ObjectId is indexed but, unlike AtprocessDefinition.ObjectId, not declared unique.
    /// </summary>
    public Guid ObjectId { get; set; }

    public bool Signable { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("Atqueues")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [InverseProperty("Queue")]
    public virtual ICollection<Atbutton> Atbuttons { get; set; } = new List<Atbutton>();

    [InverseProperty("Inbox")]
    public virtual ICollection<AtinboxEvent> AtinboxEvents { get; set; } = new List<AtinboxEvent>();

    [ForeignKey("ProcessId")]
    [InverseProperty("Atqueues")]
    public virtual AtprocessDefinition Process { get; set; } = null!;

    /// <summary>
    /// There are two collections of AtworkItemReference: one for references whose Queue is this
    /// row, and one for those whose SourceQueue is. The distinct InverseProperty names keep the two
    /// relationships apart.
    /// </summary>
    [InverseProperty("Queue")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferenceQueues { get; set; } = new List<AtworkItemReference>();

    [InverseProperty("SourceQueue")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferenceSourceQueues { get; set; } = new List<AtworkItemReference>();
}
