/*
 * Records which subprocess a work item entered at a given event, tying a work item reference, an
 * event definition and a subprocess definition together.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The composite key allows one row per work item and event pair. The unique index additionally
/// allows one row per work item and subprocess. For example, work item 5 cannot hold two rows that
/// both name subprocess 9, even under different events.
/// </summary>
[PrimaryKey("WorkItemRef", "EventId")]
[Table("ATStack")]
[Index("WorkItemRef", "SubProcessId", Name = "IX_ATStack", IsUnique = true)]
public class Atstack
{
    [Key]
    public int WorkItemRef { get; set; }

    [Key]
    public int EventId { get; set; }

    public int SubProcessId { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("Atstacks")]
    public virtual AteventDefinition Event { get; set; }

    [ForeignKey("SubProcessId")]
    [InverseProperty("Atstacks")]
    public virtual AtprocessDefinition SubProcess { get; set; }

    [ForeignKey("WorkItemRef")]
    [InverseProperty("Atstacks")]
    public virtual AtworkItemReference WorkItemRefNavigation { get; set; }
}
