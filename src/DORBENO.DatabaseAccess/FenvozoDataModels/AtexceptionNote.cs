/*
 * Maps ATExceptionNote, which holds the exception reason and type for one work item reference and
 * can name the user involved.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATExceptionNote")]
public class AtexceptionNote
{
    /// <summary>
    /// The key is also the foreign key to AtworkItemReference, so a reference has at most one note.
    /// This matches the single AtexceptionNote navigation on that side.
    /// </summary>
    [Key]
    [Column("WorkItemReferenceID")]
    public int WorkItemReferenceId { get; set; }

    [StringLength(255)]
    public string? ExceptionReason { get; set; }

    [StringLength(255)]
    public string? ExceptionUser { get; set; }

    public int ExceptionType { get; set; }

    /// <summary>
    /// ExceptionUser is a nullable string foreign key to Atuser, so a note with no user leaves this
    /// navigation null.
    /// </summary>
    [ForeignKey("ExceptionUser")]
    [InverseProperty("AtexceptionNotes")]
    public virtual Atuser? ExceptionUserNavigation { get; set; }

    [ForeignKey("WorkItemReferenceId")]
    [InverseProperty("AtexceptionNote")]
    public virtual AtworkItemReference WorkItemReference { get; set; } = null!;
}
