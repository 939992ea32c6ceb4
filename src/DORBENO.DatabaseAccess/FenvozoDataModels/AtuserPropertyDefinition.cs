/*
 * Maps a keyless table of property names with optional default values. The unique index keeps each
 * PropertyName distinct. As a keyless type, its rows can be read through EF Core but not saved.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATUserPropertyDefinition")]
[Index("PropertyName", Name = "UQ__ATUserPr__FDF7CF1B1BB57D33", IsUnique = true)]
public partial class AtuserPropertyDefinition
{
    [Column("PropertyID")]
    public int PropertyId { get; set; }

    [StringLength(255)]
    public string PropertyName { get; set; } = null!;

    [StringLength(255)]
    public string? DefaultValue { get; set; }
}
