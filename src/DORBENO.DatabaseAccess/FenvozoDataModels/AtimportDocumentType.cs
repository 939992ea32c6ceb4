using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATImportDocumentType")]
[Index("TypeName", Name = "UK_ATImportDocumentType_TypeName", IsUnique = true)]
public class AtimportDocumentType
{
    [Key]
    public int Id { get; set; }

    [StringLength(16)]
    public string TypeName { get; set; } = null!;

    public bool IsActive { get; set; }

    /// <summary>
    /// The convert definition has two foreign keys pointing here, so InverseProperty is what pairs
    /// each collection with its own navigation.
    /// </summary>
    [InverseProperty("ExportDocType")]
    public virtual ICollection<AtconvertDefinition> AtconvertDefinitionExportDocTypes { get; set; } = new List<AtconvertDefinition>();

    [InverseProperty("SourceDocType")]
    public virtual ICollection<AtconvertDefinition> AtconvertDefinitionSourceDocTypes { get; set; } = new List<AtconvertDefinition>();

    [InverseProperty("ExportFileFormat")]
    public virtual ICollection<AtexportDefinition> AtexportDefinitions { get; set; } = new List<AtexportDefinition>();

    [InverseProperty("ConvertToFormat")]
    public virtual ICollection<AtprocessImportRule> AtprocessImportRules { get; set; } = new List<AtprocessImportRule>();
}
