/*
 * Mirrors the scalar columns of AtworkItem but has no navigations or indexes, so its rows carry no
 * foreign keys. Created and ProcessId are nullable here, whereas AtworkItem requires both.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATWorkItemArc")]
public partial class AtworkItemArc
{
    [Key]
    public int WorkItemId { get; set; }

    [StringLength(255)]
    public string WorkItemName { get; set; } = null!;

    [StringLength(255)]
    public string Creator { get; set; } = null!;

    [Column(TypeName = "datetime")]
    public DateTime? Created { get; set; }

    public int Priority { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? DueDate { get; set; }

    [Column("ATComment")]
    [StringLength(255)]
    public string? Atcomment { get; set; }

    [StringLength(255)]
    public string? LockedBy { get; set; }

    [Column("ProcessID")]
    public int? ProcessId { get; set; }

    public int? Expired { get; set; }

    public Guid? ObjectId { get; set; }
}
