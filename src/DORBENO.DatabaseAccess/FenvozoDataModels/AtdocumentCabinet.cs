/*
 * Maps ATDocumentCabinet, a named container for documents. It records a template type, an optional
 * database connection and name, a Guid object id, and create and modify dates. Field definitions,
 * documents, templates, process definitions and template rights refer to it through the
 * collections below. Each row needs a valid TemplateTypeId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Besides the primary key, it declares a non-unique index on CabinetId and unique indexes on
/// CabinetName and ObjectId. Two cabinets can therefore not share a name or a Guid.
/// </summary>
[Table("ATDocumentCabinet")]
[Index("CabinetId", Name = "ATDocumentCabinet_IX_CabinetID")]
[Index("CabinetName", Name = "UK_ATDocumentCabinet_CabinetName", IsUnique = true)]
[Index("ObjectId", Name = "UK_ATDocumentCabinet_ObjectId", IsUnique = true)]
public class AtdocumentCabinet
{
    [Key]
    [Column("CabinetID")]
    public int CabinetId { get; set; }

    [StringLength(255)]
    public string CabinetName { get; set; } = null!;

    [StringLength(255)]
    public string CabinetDescription { get; set; } = null!;

    public int TemplateTypeId { get; set; }

    /// <summary>
    /// Nullable, so DbConnection is optional and a cabinet may have no connection.
    /// </summary>
    public int? DbConnectionId { get; set; }

    [StringLength(50)]
    public string? DbName { get; set; }

    /// <summary>
    /// Must be distinct across cabinets because of the unique ObjectId index.
    /// </summary>
    public Guid ObjectId { get; set; }

    /// <summary>
    /// Both dates are required SQL datetime columns, which cannot hold DateTime's default of year
    /// 1.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime CreateDate { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime ModifyDate { get; set; }

    [InverseProperty("Cabinet")]
    public virtual ICollection<AtdocumentCabinetDef> AtdocumentCabinetDefs { get; set; } = new List<AtdocumentCabinetDef>();

    [InverseProperty("Cabinet")]
    public virtual ICollection<Atdocument> Atdocuments { get; set; } = new List<Atdocument>();

    /// <summary>
    /// Process definitions reach this cabinet through a navigation named
    /// DefaultDocTemplateNavigation.
    /// </summary>
    [InverseProperty("DefaultDocTemplateNavigation")]
    public virtual ICollection<AtprocessDefinition> AtprocessDefinitions { get; set; } = new List<AtprocessDefinition>();

    /// <summary>
    /// Template rights reach this cabinet through DocumentTemplateObject.
    /// </summary>
    [InverseProperty("DocumentTemplateObject")]
    public virtual ICollection<AtprocessDocumentTemplateRight> AtprocessDocumentTemplateRights { get; set; } = new List<AtprocessDocumentTemplateRight>();

    [InverseProperty("DocumentCabinet")]
    public virtual ICollection<Attemplate> Attemplates { get; set; } = new List<Attemplate>();

    [ForeignKey("DbConnectionId")]
    [InverseProperty("AtdocumentCabinets")]
    public virtual Atconnection? DbConnection { get; set; }

    /// <summary>
    /// Required navigation for TemplateTypeId.
    /// </summary>
    [ForeignKey("TemplateTypeId")]
    [InverseProperty("AtdocumentCabinets")]
    public virtual AttemplateType TemplateType { get; set; } = null!;
}
