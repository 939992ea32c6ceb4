/*
 * Maps ATXmlTemplateDefinition, in which each row ties a template field to an export type and
 * optionally to a node of an XML hierarchy.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATXmlTemplateDefinition")]
public class AtxmlTemplateDefinition
{
    [Key]
    public int Id { get; set; }

    public int TemplateId { get; set; }

    [StringLength(255)]
    public string? FieldName { get; set; }

    public int FieldSourceId { get; set; }

    [StringLength(255)]
    public string? XmlName { get; set; }

    /// <summary>
    /// Only XmlParentId is nullable. A definition must have a template and a field source but may
    /// sit outside any hierarchy node.
    /// </summary>
    public int? XmlParentId { get; set; }

    /// <summary>
    /// FieldSourceId and TemplateId are required foreign keys. null! only quiets compiler warnings,
    /// and these navigations stay null until loaded.
    /// </summary>
    [ForeignKey("FieldSourceId")]
    [InverseProperty("AtxmlTemplateDefinitions")]
    public virtual AtexportType FieldSource { get; set; } = null!;

    [ForeignKey("TemplateId")]
    [InverseProperty("AtxmlTemplateDefinitions")]
    public virtual Attemplate Template { get; set; } = null!;

    [ForeignKey("XmlParentId")]
    [InverseProperty("AtxmlTemplateDefinitions")]
    public virtual AtxmlHierarchyDefinition? XmlParent { get; set; }
}
