using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Same layout as the number instances, except FieldValue is text capped at 255 characters. The
/// indexes are again non-unique.
/// </summary>
[Table("ATFieldInstanceOption")]
[Index("FieldId", Name = "ATFieldInstanceOption_IX_FId")]
[Index("FieldName", Name = "ATFieldInstanceOption_IX_FName")]
[Index("WorkItemId", Name = "ATFieldInstanceOption_IX_WIId")]
public class AtfieldInstanceOption
{
    [Key]
    [Column("FieldInstanceID")]
    public int FieldInstanceId { get; set; }

    [Column("FieldID")]
    public int FieldId { get; set; }

    [StringLength(255)]
    public string? FieldValue { get; set; }

    [Column("WorkItemID")]
    public int WorkItemId { get; set; }

    [StringLength(64)]
    public string? FieldName { get; set; }

    /// <summary>
    /// Both navigations are required, since FieldId and WorkItemId are non-nullable ints.
    /// </summary>
    [ForeignKey("FieldId")]
    [InverseProperty("AtfieldInstanceOptions")]
    public virtual AtfieldDefinition Field { get; set; } = null!;

    [ForeignKey("WorkItemId")]
    [InverseProperty("AtfieldInstanceOptions")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
