/*
 * Maps ATExportType, a lookup of export kinds with a unique name. Export definitions reference it
 * through ExportType, and XML template definitions reference it through their FieldSource
 * navigation, so each side has its own collection.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATExportType")]
[Index("Name", Name = "UQ_ATExportType_Name", IsUnique = true)]
public class AtexportType
{
    [Key]
    public int Id { get; set; }

    [StringLength(100)]
    public string? Name { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [InverseProperty("ExportType")]
    public virtual ICollection<AtexportDefinition> AtexportDefinitions { get; set; } = new List<AtexportDefinition>();

    [InverseProperty("FieldSource")]
    public virtual ICollection<AtxmlTemplateDefinition> AtxmlTemplateDefinitions { get; set; } = new List<AtxmlTemplateDefinition>();
}
