/*
 * Maps one tracking entry per row, tying a timestamp to a work item and a user. Optional links
 * point to a tracking definition and to the button recorded as the last action. The four named
 * indexes serve lookups by work item and date, by user and date, and by last action and date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTrackingRecord")]
[Index("Id", "WorkItemId", Name = "SYSIDGUIDOrderd")]
[Index("TrackingDate", "WorkItemId", Name = "WorkitemIDandDate")]
[Index("UserName", "TrackingDate", Name = "ATTrackingRecord_Composite1")]
[Index("LastActionId", "TrackingDate", Name = "ATTrackingRecord_Composite2")]
public partial class AttrackingRecord
{
    [Key]
    public int Id { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime TrackingDate { get; set; }

    public int WorkItemId { get; set; }

    [StringLength(255)]
    public string UserName { get; set; } = null!;

    /// <summary>
    /// Nullable, so a record can exist without a definition, in which case TrackingDefinition stays
    /// null.
    /// </summary>
    public int? TrackingDefinitionId { get; set; }

    public int? LastActionId { get; set; }

    public string? Message { get; set; }

    [ForeignKey("LastActionId")]
    [InverseProperty("AttrackingRecords")]
    public virtual Atbutton? LastAction { get; set; }

    [ForeignKey("TrackingDefinitionId")]
    [InverseProperty("AttrackingRecords")]
    public virtual AttrackingDefinition? TrackingDefinition { get; set; }

    /// <summary>
    /// Joins on the user's string key UserName, not a numeric id, so the stored name must match an
    /// existing ATUser row.
    /// </summary>
    [ForeignKey("UserName")]
    [InverseProperty("AttrackingRecords")]
    public virtual Atuser UserNameNavigation { get; set; } = null!;

    [ForeignKey("WorkItemId")]
    [InverseProperty("AttrackingRecords")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
