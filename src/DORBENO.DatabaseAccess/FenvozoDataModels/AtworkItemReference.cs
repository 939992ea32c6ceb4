/*
 * Maps one row of the ATWorkItemReference table through Entity Framework Core data annotations.
 * Each row links a work item to queues, event definitions and users through nullable integer or
 * string foreign keys. The class-level Index attributes describe indexes for migrations and model
 * metadata; they do not change how queries are written from C#. Navigation properties are virtual,
 * so lazy-loading proxies can fill them if those are enabled. Collection navigations start as
 * empty lists, so callers can add to them without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The column order inside each Index attribute sets the key order of that index. Reordering the
/// names changes the index a migration creates, even when the same columns are listed.
/// </summary>
[Table("ATWorkItemReference")]
[Index("WorkItemId", Name = "ATWorkItemReference_IX_WIId")]
[Index("WorkItemReferenceId", "WorkItemId", Name = "ATWIAndATWIRef")]
[Index("AssignedTo", Name = "ATWorkItemReference_IX_AssignedTo")]
[Index("EventId", Name = "ATWorkItemReference_IX_EventId")]
[Index("QueueId", Name = "ATWorkItemReference_IX_Queue")]
[Index("EventId", "Expired", "ServerRequest", "Status", Name = "ATWorkItemReferenceEventExpiredAndServer")]
[Index("EventId", "ExpirationTime", "Expired", "ServerRequest", "Status", Name = "ATWorkItemReferenceEventExpiredAndServerAndExpireDate")]
[Index("WorkItemId", "ArrivalDate", "EventId", "Expired", "ServerRequest", "Status", "Priority", Name = "ATWorkItemReferenceEventExpiredAndServerWithOrder")]
[Index("QueueId", "SourceQueueId", "ServerRequest", Name = "ATWorkItemReference_Composite1")]
[Index("SourceUser", "ServerRequest", Name = "ATWorkItemReference_Composite2")]
[Index("SourceQueueId", Name = "ATWorkItemReference_IX_SQueue")]
[Index("Successor", Name = "ATWorkItemReference_IX_Sucesor")]
public class AtworkItemReference
{
    /// <summary>
    /// On this single int key, EF Core's convention treats the value as generated by the store on
    /// insert.
    /// </summary>
    [Key]
    public int WorkItemReferenceId { get; set; }

    /// <summary>
    /// Required foreign key to AtworkItem through the WorkItem navigation at the bottom. Because it
    /// is a non-nullable int, every reference must belong to a work item.
    /// </summary>
    public int WorkItemId { get; set; }

    public int? QueueId { get; set; }

    [StringLength(255)]
    public string? SourceUser { get; set; }

    public int? SourceQueueId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? ArrivalDate { get; set; }

    /// <summary>
    /// Stored in the EventID column, but the Event navigation and the class-level indexes refer to
    /// it by the property name EventId.
    /// </summary>
    [Column("EventID")]
    public int? EventId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? ExpirationTime { get; set; }

    /// <summary>
    /// Expired and Status are non-nullable ints, so they hold 0 when not set. ServerRequest, which
    /// sits beside them in several indexes, stays null instead.
    /// </summary>
    public int Expired { get; set; }

    public int? Successor { get; set; }

    public int? ServerRequest { get; set; }

    public int? ServerRequestParam { get; set; }

    public int Status { get; set; }

    /// <summary>
    /// AssignedTo and SourceUser are string foreign keys into Atuser. Their values must match that
    /// user's key, up to 255 characters.
    /// </summary>
    [StringLength(255)]
    public string? AssignedTo { get; set; }

    [StringLength(255)]
    public string? LastAction { get; set; }

    public int? PendEventId { get; set; }

    public int? PendQueueId { get; set; }

    public int? Draft { get; set; }

    public int? Priority { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? PendExpirationTime { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? LastActionDate { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? LastViewDate { get; set; }

    [ForeignKey("AssignedTo")]
    [InverseProperty("AtworkItemReferenceAssignedToNavigations")]
    public virtual Atuser? AssignedToNavigation { get; set; }

    /// <summary>
    /// There are two relations to Atsplit. This collection holds splits whose source is this
    /// reference; the single navigation below is the split whose SplitWorkItemRefNavigation points
    /// here. InverseProperty pairs each one with its own navigation on Atsplit.
    /// </summary>
    [InverseProperty("SourceWorkItemRefNavigation")]
    public virtual ICollection<Atsplit> AtsplitSourceWorkItemRefNavigations { get; set; } = new List<Atsplit>();

    [InverseProperty("SplitWorkItemRefNavigation")]
    public virtual Atsplit? AtsplitSplitWorkItemRefNavigation { get; set; }

    [InverseProperty("WorkItemReference")]
    public virtual AtexceptionNote? AtexceptionNote { get; set; }

    [InverseProperty("PendingWorkItemReference")]
    public virtual AtpendingWorkItemReference? AtpendingWorkItemReference { get; set; }

    [InverseProperty("WorkItemRefNavigation")]
    public virtual ICollection<Atstack> Atstacks { get; set; } = new List<Atstack>();

    [InverseProperty("WorkItemReference")]
    public virtual ICollection<AttaskInstance> AttaskInstances { get; set; } = new List<AttaskInstance>();

    [ForeignKey("EventId")]
    [InverseProperty("AtworkItemReferenceEvents")]
    public virtual AteventDefinition? Event { get; set; }

    /// <summary>
    /// Queue and SourceQueue both target Atqueue, and the distinct InverseProperty names are what
    /// keep the two relations apart.
    /// </summary>
    [ForeignKey("QueueId")]
    [InverseProperty("AtworkItemReferenceQueues")]
    public virtual Atqueue? Queue { get; set; }

    [ForeignKey("SourceQueueId")]
    [InverseProperty("AtworkItemReferenceSourceQueues")]
    public virtual Atqueue? SourceQueue { get; set; }

    [ForeignKey("SourceUser")]
    [InverseProperty("AtworkItemReferenceSourceUserNavigations")]
    public virtual Atuser? SourceUserNavigation { get; set; }

    /// <summary>
    /// Successor is a second foreign key to AteventDefinition, separate from EventId. Its own
    /// InverseProperty keeps EF Core from merging it with the Event relation.
    /// </summary>
    [ForeignKey("Successor")]
    [InverseProperty("AtworkItemReferenceSuccessorNavigations")]
    public virtual AteventDefinition? SuccessorNavigation { get; set; }

    /// <summary>
    /// null! only quiets nullable warnings. The navigation is still null until it is loaded or
    /// assigned, even though WorkItemId is required.
    /// </summary>
    [ForeignKey("WorkItemId")]
    [InverseProperty("AtworkItemReferences")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
