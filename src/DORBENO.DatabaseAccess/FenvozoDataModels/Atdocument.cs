/*
 * Maps ATDocument, a stored document with name, review status and number, cabinet, work item,
 * size, order and binary content or link. Required foreign keys tie each row to a cabinet, a
 * review status and a work item. Notes hang off the Atnotes collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Non-unique index on WorkItemId, the column used to look up a work item's documents.
/// </summary>
[Table("ATDocument")]
[Index("WorkItemId", Name = "ATDocument_IX_WorkItemId")]
public class Atdocument
{
    [Key]
    public int DocumentId { get; set; }

    [StringLength(255)]
    public string DocumentName { get; set; } = null!;

    public int ReviewStatusId { get; set; }

    public int ReviewNumber { get; set; }

    public int CabinetId { get; set; }

    public int WorkItemId { get; set; }

    /// <summary>
    /// Set independently of Document: nothing in this class keeps the size and the byte array in
    /// step.
    /// </summary>
    public int DocumentSize { get; set; }

    public int? DisplayOrder { get; set; }

    /// <summary>
    /// The SQL Server image type holds the whole binary content, which loads with the row whenever
    /// the entity is read.
    /// </summary>
    [Column(TypeName = "image")]
    public byte[]? Document { get; set; }

    [StringLength(255)]
    public string? DocumentLink { get; set; }

    [StringLength(255)]
    public string? UserName { get; set; }

    [StringLength(255)]
    public string? SignedBy { get; set; }

    /// <summary>
    /// Non-nullable SQL datetime. DateTime's default of year 1 is below datetime's minimum of 1753,
    /// so it must be set before saving.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime LastModified { get; set; }

    [ForeignKey("CabinetId")]
    [InverseProperty("Atdocuments")]
    public virtual AtdocumentCabinet Cabinet { get; set; } = null!;

    [InverseProperty("Document")]
    public virtual ICollection<Atnote> Atnotes { get; set; } = new List<Atnote>();

    [ForeignKey("ReviewStatusId")]
    [InverseProperty("Atdocuments")]
    public virtual AtdocumenctReviewStatus ReviewStatus { get; set; } = null!;

    [ForeignKey("WorkItemId")]
    [InverseProperty("Atdocuments")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
