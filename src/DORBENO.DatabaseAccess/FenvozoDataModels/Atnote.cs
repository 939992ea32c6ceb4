/*
 * A note on a work item, stored in ATNote. It always belongs to one work item and may also point
 * at a document. It records the submitter, a datetime-typed submit date and optional text, and
 * both foreign keys are indexed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATNote")]
[Index("WorkItemId", Name = "ATNote_IX_WorkItemId")]
[Index("DocumentId", Name = "ATNote_IX_DocumentId")]
public class Atnote
{
    [Key]
    public int NoteId { get; set; }

    public int WorkItemId { get; set; }

    /// <summary>
    /// Null when the note is not tied to a document.
    /// </summary>
    public int? DocumentId { get; set; }

    [StringLength(255)]
    public string Submitter { get; set; } = null!;

    [Column(TypeName = "datetime")]
    public DateTime SubmitDate { get; set; }

    public string? Note { get; set; }

    [ForeignKey("DocumentId")]
    [InverseProperty("Atnotes")]
    public virtual Atdocument? Document { get; set; }

    [ForeignKey("WorkItemId")]
    [InverseProperty("Atnotes")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
