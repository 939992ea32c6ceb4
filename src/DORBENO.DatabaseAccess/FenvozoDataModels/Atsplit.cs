/*
 * Links a split work item reference to its source work item reference, with an optional join event
 * and a flag. Both references point at AtworkItemReference through separate navigations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The index on SourceWorkItemRef is not unique, so one source can have many split rows.
/// </summary>
[Table("ATSplit")]
[Index("SourceWorkItemRef", Name = "IX_ATSplit")]
public class Atsplit
{
    /// <summary>
    /// This column is both the primary key and the foreign key to AtworkItemReference. Each split
    /// work item can therefore appear in at most one row, making the relationship one-to-one.
    /// </summary>
    [Key]
    public int SplitWorkItemRef { get; set; }

    public int SourceWorkItemRef { get; set; }

    public int? JoinEventId { get; set; }

    public int? Flag { get; set; }

    [ForeignKey("JoinEventId")]
    [InverseProperty("Atsplits")]
    public virtual AteventDefinition JoinEvent { get; set; }

    [ForeignKey("SourceWorkItemRef")]
    [InverseProperty("AtsplitSourceWorkItemRefNavigations")]
    public virtual AtworkItemReference SourceWorkItemRefNavigation { get; set; }

    /// <summary>
    /// The singular inverse name matches the one-to-one link: AtworkItemReference holds a single
    /// Atsplit here, not a collection.
    /// </summary>
    [ForeignKey("SplitWorkItemRef")]
    [InverseProperty("AtsplitSplitWorkItemRefNavigation")]
    public virtual AtworkItemReference SplitWorkItemRefNavigation { get; set; }
}
