using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Same layout as the other instance tables. Here FieldValue has no length limit, so by convention
/// it maps to an unbounded text column.
/// </summary>
[Table("ATFieldInstanceString")]
[Index("FieldId", Name = "ATFieldInstanceString_IX_FId")]
[Index("FieldName", Name = "ATFieldInstanceString_IX_FName")]
[Index("WorkItemId", Name = "ATFieldInstanceString_IX_WIId")]
public class AtfieldInstanceString
{
    [Key]
    [Column("FieldInstanceID")]
    public int FieldInstanceId { get; set; }

    [Column("FieldID")]
    public int FieldId { get; set; }

    public string? FieldValue { get; set; }

    [Column("WorkItemID")]
    public int WorkItemId { get; set; }

    [StringLength(64)]
    public string? FieldName { get; set; }

    [ForeignKey("FieldId")]
    [InverseProperty("AtfieldInstanceStrings")]
    public virtual AtfieldDefinition Field { get; set; } = null!;

    /// <summary>
    /// Both navigations are required, since FieldId and WorkItemId are non-nullable ints.
    /// </summary>
    [ForeignKey("WorkItemId")]
    [InverseProperty("AtfieldInstanceStrings")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
