/*
 * Maps ATEventDefinition, the events of a process definition, from which most workflow
 * configuration hangs: buttons, conversions, trigger templates, exports, inbox handling, mail,
 * queues, stacks, splits, task and tracking definitions, timers and work item references. Each
 * event belongs to one process and one event type. It may be assigned to a server by name and may
 * name another event as its join.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The unique index allows a name and action pair only once per process: process 3 may hold event N
/// with action A and event N with action B, but a second N with action A is rejected.
/// </summary>
[Table("ATEventDefinition")]
[Index("ProcessId", "EventName", "Action", Name = "UK_EventDefinition_Process_EventName_Action", IsUnique = true)]
[Index("ExpirationInterval", Name = "ATEventDefinition_IX_Expire")]
public class AteventDefinition
{
    [Key]
    [Column("EventID")]
    public int EventId { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [StringLength(255)]
    public string? EventName { get; set; }

    public int? PositionX { get; set; }

    public int? PositionY { get; set; }

    [Column("EventTypeID")]
    public int EventTypeId { get; set; }

    [StringLength(255)]
    public string? Server { get; set; }

    public int? ExpirationInterval { get; set; }

    [Column("JoinEventID")]
    public int? JoinEventId { get; set; }

    public int ProcessAtServer { get; set; }

    /// <summary>
    /// image is a SQL Server binary column type, so Script and ExScript come back as whole byte
    /// arrays, or null for a database null.
    /// </summary>
    [Column(TypeName = "image")]
    public byte[]? Script { get; set; }

    public int? ScriptLanguage { get; set; }

    [Column(TypeName = "image")]
    public byte[]? ExScript { get; set; }

    [StringLength(50)]
    public string? ExpirationInstance { get; set; }

    /// <summary>
    /// NextEventId has no navigation, so the next event has to be loaded by querying with this id.
    /// </summary>
    [Column("NextEventID")]
    public int? NextEventId { get; set; }

    [StringLength(64)]
    public string Action { get; set; } = null!;

    [ForeignKey("EventTypeId")]
    [InverseProperty("AteventDefinitions")]
    public virtual AteventType EventType { get; set; } = null!;

    /// <summary>
    /// JoinEvent and InverseJoinEvent are the two ends of one self-referencing relationship through
    /// JoinEventId. When both events are tracked, setting JoinEvent on one adds it to the other's
    /// InverseJoinEvent.
    /// </summary>
    [ForeignKey("JoinEventId")]
    [InverseProperty("InverseJoinEvent")]
    public virtual AteventDefinition? JoinEvent { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("AteventDefinitions")]
    public virtual AtprocessDefinition Process { get; set; } = null!;

    /// <summary>
    /// Server is a string foreign key, so AssignedServer is resolved by the server's key name, and
    /// a null Server means no assignment.
    /// </summary>
    [ForeignKey("Server")]
    [InverseProperty("AteventDefinitions")]
    public virtual Atserver? AssignedServer { get; set; }

    [InverseProperty("Event")]
    public virtual ICollection<Atbutton> Atbuttons { get; set; } = new List<Atbutton>();

    [InverseProperty("Event")]
    public virtual ICollection<AtconvertEvent> AtconvertEvents { get; set; } = new List<AtconvertEvent>();

    [InverseProperty("Event")]
    public virtual ICollection<AteventTriggerTemplate> AteventTriggerTemplates { get; set; } = new List<AteventTriggerTemplate>();

    [InverseProperty("Event")]
    public virtual ICollection<AtexportEvent> AtexportEvents { get; set; } = new List<AtexportEvent>();

    [InverseProperty("Event")]
    public virtual ICollection<AtinboxEvent> AtinboxEvents { get; set; } = new List<AtinboxEvent>();

    /// <summary>
    /// Atlink relates to events twice, so InverseProperty pairs FromEvent with these outgoing links
    /// and ToEvent with the incoming collection below.
    /// </summary>
    [InverseProperty("FromEvent")]
    public virtual ICollection<Atlink> AtlinkFromEvents { get; set; } = new List<Atlink>();

    [InverseProperty("ToEvent")]
    public virtual ICollection<Atlink> AtlinkToEvents { get; set; } = new List<Atlink>();

    [InverseProperty("Event")]
    public virtual ICollection<Atmail> Atmails { get; set; } = new List<Atmail>();

    /// <summary>
    /// Unlike Process, this lists the process definitions that use this event as their StartEvent,
    /// which is a second relationship between the same two types.
    /// </summary>
    [InverseProperty("StartEvent")]
    public virtual ICollection<AtprocessDefinition> AtprocessDefinitions { get; set; } = new List<AtprocessDefinition>();

    [InverseProperty("Event")]
    public virtual ICollection<Atqueue> Atqueues { get; set; } = new List<Atqueue>();

    [InverseProperty("JoinEvent")]
    public virtual ICollection<Atsplit> Atsplits { get; set; } = new List<Atsplit>();

    [InverseProperty("Event")]
    public virtual ICollection<Atstack> Atstacks { get; set; } = new List<Atstack>();

    [InverseProperty("Event")]
    public virtual ICollection<AttaskDefinition> AttaskDefinitions { get; set; } = new List<AttaskDefinition>();

    [InverseProperty("Event")]
    public virtual ICollection<Attimer> Attimers { get; set; } = new List<Attimer>();

    [InverseProperty("Event")]
    public virtual ICollection<AttrackingDefinition> AttrackingDefinitions { get; set; } = new List<AttrackingDefinition>();

    [InverseProperty("Event")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferenceEvents { get; set; } = new List<AtworkItemReference>();

    [InverseProperty("SuccessorNavigation")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferenceSuccessorNavigations { get; set; } = new List<AtworkItemReference>();

    [InverseProperty("JoinEvent")]
    public virtual ICollection<AteventDefinition> InverseJoinEvent { get; set; } = new List<AteventDefinition>();
}
