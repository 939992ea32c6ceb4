/*
 * Maps ATExportDefinition, which links a process id and a required template to optional export
 * type, done flag and file format lookups, plus any number of export locations. The file format
 * lookup is AtimportDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATExportDefinition")]
public class AtexportDefinition
{
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// ProcessId has no navigation or ForeignKey attribute, so the model does not link it to a
    /// process definition.
    /// </summary>
    public int ProcessId { get; set; }

    public int? ExportTypeId { get; set; }

    public int? DoneFlagId { get; set; }

    public int? ExportFileFormatId { get; set; }

    public int TemplateId { get; set; }

    [ForeignKey("DoneFlagId")]
    [InverseProperty("AtexportDefinitions")]
    public virtual AtexportFlagTxt? DoneFlag { get; set; }

    [ForeignKey("ExportFileFormatId")]
    [InverseProperty("AtexportDefinitions")]
    public virtual AtimportDocumentType? ExportFileFormat { get; set; }

    [ForeignKey("ExportTypeId")]
    [InverseProperty("AtexportDefinitions")]
    public virtual AtexportType? ExportType { get; set; }

    [ForeignKey("TemplateId")]
    [InverseProperty("AtexportDefinitions")]
    public virtual Attemplate Template { get; set; } = null!;

    [ForeignKey("ExportDefinitionId")]
    [InverseProperty("ExportDefinitions")]
    public virtual ICollection<AtexportLocation> ExportLocations { get; set; } = new List<AtexportLocation>();
}
