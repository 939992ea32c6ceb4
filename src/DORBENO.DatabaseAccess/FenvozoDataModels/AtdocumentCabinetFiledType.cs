/*
 * Lookup table of cabinet field data types, spelled "Filed" in both the table and class names.
 * Field definitions refer to it through FieldDataTypeId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATDocumentCabinetFiledType")]
public class AtdocumentCabinetFiledType
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string Name { get; set; } = null!;

    /// <summary>
    /// Pairs with AtdocumentCabinetDef.FieldDataTypeNavigation, so one type serves many field
    /// definitions.
    /// </summary>
    [InverseProperty("FieldDataTypeNavigation")]
    public virtual ICollection<AtdocumentCabinetDef> AtdocumentCabinetDefs { get; set; } = new List<AtdocumentCabinetDef>();
}
