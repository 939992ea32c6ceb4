/*
 * Maps ATProcessDocumentTemplateRight, a link table that grants one right on one document template
 * to one process definition. The right is an AtrightAllowRight id and the template is an
 * AtdocumentCabinet row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[PrimaryKey("ProcessObjectId", "AllowRights", "DocumentTemplateObjectid")]
[Table("ATProcessDocumentTemplateRight")]
[Index("ProcessObjectId", Name = "IX_ATProcessDocumentTemplateRights_ProcessObjectId")]
public partial class AtprocessDocumentTemplateRight
{
    /// <summary>
    /// All three key columns form the primary key, so a given right for the same process and
    /// template is stored once. Granting two rights needs two rows.
    /// </summary>
    [Key]
    public Guid ProcessObjectId { get; set; }

    [Key]
    public int AllowRights { get; set; }

    [Key]
    public Guid DocumentTemplateObjectid { get; set; }

    [ForeignKey("AllowRights")]
    [InverseProperty("AtprocessDocumentTemplateRights")]
    public virtual AtrightAllowRight AllowRightsNavigation { get; set; } = null!;

    [ForeignKey("DocumentTemplateObjectid")]
    [InverseProperty("AtprocessDocumentTemplateRights")]
    public virtual AtdocumentCabinet DocumentTemplateObject { get; set; } = null!;

    [ForeignKey("ProcessObjectId")]
    [InverseProperty("AtprocessDocumentTemplateRights")]
    public virtual AtprocessDefinition ProcessObject { get; set; } = null!;
}
