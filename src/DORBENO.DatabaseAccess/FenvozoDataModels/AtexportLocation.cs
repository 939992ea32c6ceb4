/*
 * Maps ATExportLocation, a uniquely named export destination that several export definitions can
 * share.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATExportLocation")]
[Index("Name", Name = "UQ_ATExportLocation_Name", IsUnique = true)]
public class AtexportLocation
{
    [Key]
    public int Id { get; set; }

    [StringLength(100)]
    public string? Name { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    /// <summary>
    /// This side and AtexportDefinition.ExportLocations are both collections, so EF Core treats
    /// them as one many-to-many relationship. ExportLocationId names the join's column that refers
    /// to this location.
    /// </summary>
    [ForeignKey("ExportLocationId")]
    [InverseProperty("ExportLocations")]
    public virtual ICollection<AtexportDefinition> ExportDefinitions { get; set; } = new List<AtexportDefinition>();
}
