/*
 * Holds the state of one task definition for one work item reference: a status, plus who completed
 * it and when.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The composite key allows exactly one instance per task and work item pair. The extra index
/// exists because the key leads with TaskId, which does not help lookups by work item alone.
/// </summary>
[PrimaryKey("TaskId", "WorkItemReferenceId")]
[Table("ATTaskInstance")]
[Index("WorkItemReferenceId", Name = "ATTaskinstance_IX_WIRId")]
public class AttaskInstance
{
    [Key]
    [Column("TaskID")]
    public int TaskId { get; set; }

    [Key]
    [Column("WorkItemReferenceID")]
    public int WorkItemReferenceId { get; set; }

    public int Status { get; set; }

    /// <summary>
    /// CompletedBy doubles as the foreign key to Atuser, so it must match an existing user key or
    /// stay null.
    /// </summary>
    [StringLength(255)]
    public string CompletedBy { get; set; }

    /// <summary>
    /// Stored as SQL Server datetime, which holds less precision than .NET DateTime.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime? DateCompleted { get; set; }

    /// <summary>
    /// This navigation is null while CompletedBy is null.
    /// </summary>
    [ForeignKey("CompletedBy")]
    [InverseProperty("AttaskInstances")]
    public virtual Atuser CompletedByNavigation { get; set; }

    [ForeignKey("TaskId")]
    [InverseProperty("AttaskInstances")]
    public virtual AttaskDefinition Task { get; set; }

    [ForeignKey("WorkItemReferenceId")]
    [InverseProperty("AttaskInstances")]
    public virtual AtworkItemReference WorkItemReference { get; set; }
}
