using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// None of these three indexes is unique, so the schema alone allows more than one row for the same
/// FieldId and WorkItemId pair.
/// </summary>
[Table("ATFieldInstanceNumber")]
[Index("FieldId", Name = "ATFieldInstanceNumber_IX_FId")]
[Index("FieldName", Name = "ATFieldInstanceNumber_IX_FName")]
[Index("WorkItemId", Name = "ATFieldInstanceNumber_IX_WIId")]
public class AtfieldInstanceNumber
{
    [Key]
    [Column("FieldInstanceID")]
    public int FieldInstanceId { get; set; }

    [Column("FieldID")]
    public int FieldId { get; set; }

    /// <summary>
    /// Holds up to 12 digits before the point and 6 after; null means no value is stored.
    /// </summary>
    [Column(TypeName = "decimal(18, 6)")]
    public decimal? FieldValue { get; set; }

    [Column("WorkItemID")]
    public int WorkItemId { get; set; }

    [StringLength(64)]
    public string? FieldName { get; set; }

    [ForeignKey("FieldId")]
    [InverseProperty("AtfieldInstanceNumbers")]
    public virtual AtfieldDefinition Field { get; set; } = null!;

    [ForeignKey("WorkItemId")]
    [InverseProperty("AtfieldInstanceNumbers")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
