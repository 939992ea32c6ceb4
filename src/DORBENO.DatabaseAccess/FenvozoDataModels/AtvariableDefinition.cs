/*
 * Maps variable definitions with a Name, integer Scope and DataType codes, and an optional process
 * id. The ScopeandPID index serves lookups by scope, or by scope and process.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATVariableDefinition")]
[Index("Scope", "ProcessId", Name = "ScopeandPID")]
public partial class AtvariableDefinition
{
    [Key]
    [Column("VariableID")]
    public int VariableId { get; set; }

    [StringLength(50)]
    public string Name { get; set; } = null!;

    public int Scope { get; set; }

    public int DataType { get; set; }

    [Column("ProcessID")]
    public int? ProcessId { get; set; }

    /// <summary>
    /// Uses the SQL Server text type, so no length limit applies, unlike the 50-character Name.
    /// </summary>
    [Column(TypeName = "text")]
    public string? Value { get; set; }
}
