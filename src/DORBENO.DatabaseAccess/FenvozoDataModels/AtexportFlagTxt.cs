/*
 * Maps ATExportFlagTxt, a named lookup that export definitions reference as their DoneFlag through
 * DoneFlagId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The unique index on Name keeps each flag name to one row, so a lookup by name returns at most
/// one match.
/// </summary>
[Table("ATExportFlagTxt")]
[Index("Name", Name = "UQ_ATExportFlagTxt_Name", IsUnique = true)]
public class AtexportFlagTxt
{
    [Key]
    public int Id { get; set; }

    [StringLength(100)]
    public string? Name { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [InverseProperty("DoneFlag")]
    public virtual ICollection<AtexportDefinition> AtexportDefinitions { get; set; } = new List<AtexportDefinition>();
}
