/*
 * Maps the link rows between tracking definitions and templates. The key is the pair of both ids,
 * so a template can appear at most once per definition, and Order and Description belong to the
 * link itself.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTrackingDefinitionTemplates")]
[PrimaryKey("TrackingDefinitionId", "TemplateId")]
public partial class AttrackingDefinitionTemplate
{
    [Key]
    public int TrackingDefinitionId { get; set; }

    [Key]
    public int TemplateId { get; set; }

    /// <summary>
    /// Position of the template within its definition. Nothing here requires Order values to be
    /// unique within one definition.
    /// </summary>
    public int Order { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [ForeignKey("TemplateId")]
    [InverseProperty("AttrackingDefinitionTemplates")]
    public virtual Attemplate Template { get; set; } = null!;

    [ForeignKey("TrackingDefinitionId")]
    [InverseProperty("AttrackingDefinitionTemplates")]
    public virtual AttrackingDefinition TrackingDefinition { get; set; } = null!;
}
