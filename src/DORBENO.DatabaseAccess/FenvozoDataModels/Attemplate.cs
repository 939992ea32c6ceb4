/*
 * A template keyed by Id that can tie a process, a document cabinet, a database connection and an
 * XML hierarchy to one template type. Many conversion, export, trigger, tracking and XML
 * definitions point back at it through their Template navigations. ObjectId gives each template a
 * second identifier enforced as unique. Only TemplateTypeId is a required reference; the other
 * links are nullable and may be absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The unique index on ObjectId means inserting two templates with the same Guid fails. A new Guid
/// that is never assigned stays all-zero, so it can be used only once.
/// </summary>
[Table("ATTemplates")]
[Index("DocumentCabinetId", Name = "IX_ATTemplates_DocumentCabinetId")]
[Index("ProcessId", Name = "IX_ATTemplates_ProcessId")]
[Index("ObjectId", Name = "UK_ATTemplates_ObjectId", IsUnique = true)]
public class Attemplate
{
    [Key]
    public int Id { get; set; }

    [StringLength(255)]
    public string Name { get; set; }

    [StringLength(255)]
    public string Description { get; set; }

    /// <summary>
    /// ProcessId, DocumentCabinetId, DbConnectionId and HierarchyId are nullable, so a template may
    /// leave any of these relationships unset.
    /// </summary>
    public int? ProcessId { get; set; }

    public int? DocumentCabinetId { get; set; }

    /// <summary>
    /// A non-nullable int makes the template type mandatory. A value of 0 is saved only if an
    /// AttemplateType with Id 0 exists.
    /// </summary>
    public int TemplateTypeId { get; set; }

    public int? DbConnectionId { get; set; }

    /// <summary>
    /// DbName is stored independently of DbConnection and is not derived from it.
    /// </summary>
    [StringLength(50)]
    public string DbName { get; set; }

    public Guid ObjectId { get; set; }

    /// <summary>
    /// Neither date gets a default here, so an unassigned value stays DateTime.MinValue. That value
    /// lies below the SQL Server datetime lower bound of year 1753 and is rejected when saved.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime CreateDate { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime ModifyDate { get; set; }

    public int? HierarchyId { get; set; }

    [ForeignKey("DbConnectionId")]
    [InverseProperty("Attemplates")]
    public virtual Atconnection DbConnection { get; set; }

    [ForeignKey("DocumentCabinetId")]
    [InverseProperty("Attemplates")]
    public virtual AtdocumentCabinet DocumentCabinet { get; set; }

    [ForeignKey("HierarchyId")]
    [InverseProperty("Attemplates")]
    public virtual AtxmlHierarchy Hierarchy { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("Attemplates")]
    public virtual AtprocessDefinition Process { get; set; }

    [ForeignKey("TemplateTypeId")]
    [InverseProperty("Attemplates")]
    public virtual AttemplateType TemplateType { get; set; }

    /// <summary>
    /// All eight collections start empty, so a new template can gain dependents before it is saved.
    /// </summary>
    [InverseProperty("Template")]
    public virtual ICollection<AtconvertEvent> AtconvertEvents { get; set; } = new List<AtconvertEvent>();

    [InverseProperty("Template")]
    public virtual ICollection<AteventTriggerDefinition> AteventTriggerDefinitions { get; set; } = new List<AteventTriggerDefinition>();

    [InverseProperty("Template")]
    public virtual ICollection<AteventTriggerTemplate> AteventTriggerTemplates { get; set; } = new List<AteventTriggerTemplate>();

    [InverseProperty("Template")]
    public virtual ICollection<AtexportDefinition> AtexportDefinitions { get; set; } = new List<AtexportDefinition>();

    [InverseProperty("Template")]
    public virtual ICollection<AtexportEvent> AtexportEvents { get; set; } = new List<AtexportEvent>();

    [InverseProperty("Template")]
    public virtual ICollection<AtexternalTrackingDefinition> AtexternalTrackingDefinitions { get; set; } = new List<AtexternalTrackingDefinition>();

    [InverseProperty("Template")]
    public virtual ICollection<AttrackingDefinitionTemplate> AttrackingDefinitionTemplates { get; set; } = new List<AttrackingDefinitionTemplate>();

    [InverseProperty("Template")]
    public virtual ICollection<AtxmlTemplateDefinition> AtxmlTemplateDefinitions { get; set; } = new List<AtxmlTemplateDefinition>();
}
