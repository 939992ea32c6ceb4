/*
 * Maps ATRightAllowRight, the lookup of right ids and names. Both Atright and
 * AtprocessDocumentTemplateRight reference it through their AllowRights column.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATRightAllowRight")]
public partial class AtrightAllowRight
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string? Name { get; set; }

    /// <summary>
    /// Each of these collections pairs with an AllowRightsNavigation property on the other entity.
    /// </summary>
    [InverseProperty("AllowRightsNavigation")]
    public virtual ICollection<AtprocessDocumentTemplateRight> AtprocessDocumentTemplateRights { get; set; } = new List<AtprocessDocumentTemplateRight>();

    [InverseProperty("AllowRightsNavigation")]
    public virtual ICollection<Atright> Atrights { get; set; } = new List<Atright>();
}
