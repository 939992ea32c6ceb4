/*
 * Maps ATDocumentArc, a stand-alone document record keyed by DocumentId with no navigations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATDocumentArc")]
public class AtdocumentArc
{
    [Key]
    public int DocumentId { get; set; }

    [StringLength(255)]
    public string DocumentName { get; set; } = null!;

    public int? ContentTypeId { get; set; }

    public int WorkItemId { get; set; }

    public int DocumentSize { get; set; }

    /// <summary>
    /// Stored as a text column and held as a string, unlike Atdocument's binary byte[] content.
    /// </summary>
    [Column(TypeName = "text")]
    public string? Document { get; set; }

    [StringLength(255)]
    public string? DocumentLink { get; set; }

    [StringLength(255)]
    public string? UserName { get; set; }

    /// <summary>
    /// Nullable here, where Atdocument's LastModified is required.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime? LastModified { get; set; }
}
