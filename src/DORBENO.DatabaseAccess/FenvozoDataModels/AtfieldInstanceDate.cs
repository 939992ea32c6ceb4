/*
 * Maps ATFieldInstanceDate, the date value of one field on one work item. FieldValue may be null
 * while the row still exists.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATFieldInstanceDate")]
[Index("FieldId", Name = "ATFieldInstanceDate_IX_FId")]
[Index("FieldName", Name = "ATFieldInstanceDate_IX_FName")]
[Index("WorkItemId", Name = "ATFieldInstanceDate_IX_WIId")]
public class AtfieldInstanceDate
{
    [Key]
    [Column("FieldInstanceID")]
    public int FieldInstanceId { get; set; }

    [Column("FieldID")]
    public int FieldId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? FieldValue { get; set; }

    [Column("WorkItemID")]
    public int WorkItemId { get; set; }

    /// <summary>
    /// FieldName is stored next to FieldId and has its own index, so rows can be found by name
    /// without joining ATFieldDefinition. Like the definition's name, it is a required column of up
    /// to 64 characters.
    /// </summary>
    [StringLength(64)]
    public string FieldName { get; set; } = null!;

    [ForeignKey("FieldId")]
    [InverseProperty("AtfieldInstanceDates")]
    public virtual AtfieldDefinition Field { get; set; } = null!;

    [ForeignKey("WorkItemId")]
    [InverseProperty("AtfieldInstanceDates")]
    public virtual AtworkItem WorkItem { get; set; } = null!;
}
