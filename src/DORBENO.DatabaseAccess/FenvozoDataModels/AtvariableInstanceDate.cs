/*
 * Variable-instance row holding a required date in the SQL Server datetime type. That type cannot
 * store dates before 1753, so saving DateTime.MinValue fails. Rows are indexed on ReferenceId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATVariableInstanceDate")]
[Index("ReferenceId", Name = "RefID")]
public partial class AtvariableInstanceDate
{
    [Key]
    [Column("InstanceID")]
    public int InstanceId { get; set; }

    [Column("VariableID")]
    public int VariableId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime Value { get; set; }

    [Column("ReferenceID")]
    public int? ReferenceId { get; set; }

    [StringLength(50)]
    public string? Name { get; set; }

    public int DataType { get; set; }
}
