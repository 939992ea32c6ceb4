/*
 * Maps ATXmlHierarchy, a named hierarchy that Attemplate rows and AtxmlHierarchyDefinition rows
 * point back to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The unique index keeps HierarchyName distinct in the database. Because the column is nullable,
/// how many null names can coexist depends on the database's unique-index rules.
/// </summary>
[Table("ATXmlHierarchy")]
[Index("HierarchyName", Name = "UQ_ATXmlHierarchy_HierarchyName", IsUnique = true)]
public class AtxmlHierarchy
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string? HierarchyName { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    [InverseProperty("Hierarchy")]
    public virtual ICollection<Attemplate> Attemplates { get; set; } = new List<Attemplate>();

    /// <summary>
    /// Paired with the navigation named Hierarch on AtxmlHierarchyDefinition, so both spellings
    /// must change together.
    /// </summary>
    [InverseProperty("Hierarch")]
    public virtual ICollection<AtxmlHierarchyDefinition> AtxmlHierarchyDefinitions { get; set; } = new List<AtxmlHierarchyDefinition>();
}
