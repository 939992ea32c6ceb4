/*
 * Maps ATXmlHierarchyDefinition as a self-referencing tree. Each row may name a parent row through
 * ParentId and belongs to a hierarchy through HierarchId. Parent and InverseParent are the two
 * ends of one relation, so setting Parent on a child and adding that child to the parent's
 * InverseParent describe the same link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATXmlHierarchyDefinition")]
[Index("ParentId", Name = "IX_ATXmlHierarchyDefinition_ParentId")]
public class AtxmlHierarchyDefinition
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string? Name { get; set; }

    /// <summary>
    /// Level is a plain int, and nothing in the mapping ties it to the depth implied by the
    /// ParentId chain.
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// HierarchId and ParentId are both nullable. A root row leaves ParentId null, and a row may
    /// also exist outside any hierarchy.
    /// </summary>
    public int? HierarchId { get; set; }

    public int? ParentId { get; set; }

    [ForeignKey("HierarchId")]
    [InverseProperty("AtxmlHierarchyDefinitions")]
    public virtual AtxmlHierarchy? Hierarch { get; set; }

    [InverseProperty("Parent")]
    public virtual ICollection<AtxmlHierarchyDefinition> InverseParent { get; set; } = new List<AtxmlHierarchyDefinition>();

    [ForeignKey("ParentId")]
    [InverseProperty("InverseParent")]
    public virtual AtxmlHierarchyDefinition? Parent { get; set; }

    [InverseProperty("XmlParent")]
    public virtual ICollection<AtxmlTemplateDefinition> AtxmlTemplateDefinitions { get; set; } = new List<AtxmlTemplateDefinition>();
}
