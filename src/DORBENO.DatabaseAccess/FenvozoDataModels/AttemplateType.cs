/*
 * A lookup of named template types that both document cabinets and templates reference through
 * TemplateType navigations.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTemplateType")]
public class AttemplateType
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string Name { get; set; }

    /// <summary>
    /// Each list is the inverse of a TemplateType navigation on a different entity.
    /// </summary>
    [InverseProperty("TemplateType")]
    public virtual ICollection<AtdocumentCabinet> AtdocumentCabinets { get; set; } = new List<AtdocumentCabinet>();

    [InverseProperty("TemplateType")]
    public virtual ICollection<Attemplate> Attemplates { get; set; } = new List<Attemplate>();
}
