/*
 * Lookup table of review statuses, spelled ATDocumenctReviewStatus in both the table and class
 * names. Each Atdocument refers to one of them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATDocumenctReviewStatus")]
public class AtdocumenctReviewStatus
{
    [Key]
    public int Id { get; set; }

    [StringLength(50)]
    public string Name { get; set; } = null!;

    /// <summary>
    /// Pairs with Atdocument.ReviewStatus, so one status holds many documents.
    /// </summary>
    [InverseProperty("ReviewStatus")]
    public virtual ICollection<Atdocument> Atdocuments { get; set; } = new List<Atdocument>();
}
