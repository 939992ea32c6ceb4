/*
 * Marks a work item reference as pending until its indexed ExpirationTime. The key is not
 * generated by the database: it is the referenced AtworkItemReference's key, which makes the link
 * one-to-one.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATPendingWorkItemReference")]
[Index("ExpirationTime", Name = "ATPendingWorkItemReference_IX_ExpirationTime")]
public class AtpendingWorkItemReference
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int PendingWorkItemReferenceId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime ExpirationTime { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime CreatedTime { get; set; }

    [ForeignKey("PendingWorkItemReferenceId")]
    [InverseProperty("AtpendingWorkItemReference")]
    public virtual AtworkItemReference PendingWorkItemReference { get; set; } = null!;
}
