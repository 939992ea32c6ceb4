/*
 * Maps ATConvertDefinition, the conversion settings for a process and template. It has optional
 * source and export document types, a merge order and a barcode font, plus nullable flags for
 * merging, memory use, cover sheet and barcodes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATConvertDefinition")]
public class AtconvertDefinition
{
    [Key]
    public int Id { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    /// <summary>
    /// Plain column here: no navigation to a template is declared in this class.
    /// </summary>
    public int TemplateId { get; set; }

    /// <summary>
    /// Both SourceDocTypeId and ExportDocTypeId point at AtimportDocumentType. The distinct
    /// InverseProperty names on the two navigations keep EF Core from merging them into one
    /// relationship.
    /// </summary>
    public int? SourceDocTypeId { get; set; }

    public int? ExportDocTypeId { get; set; }

    public int? MergeOrderId { get; set; }

    public bool? MergeDocs { get; set; }

    public bool? KeepInMemory { get; set; }

    public bool? CoverSheet { get; set; }

    public bool? Barcodes { get; set; }

    public int? BarcodesFontId { get; set; }

    /// <summary>
    /// Unlike the nullable flags above, this bool is required and defaults to false on new
    /// instances.
    /// </summary>
    public bool ReplaceDocument { get; set; }

    [ForeignKey("BarcodesFontId")]
    [InverseProperty("AtconvertDefinitions")]
    public virtual AtbarcodeFont? BarcodesFont { get; set; }

    [ForeignKey("ExportDocTypeId")]
    [InverseProperty("AtconvertDefinitionExportDocTypes")]
    public virtual AtimportDocumentType? ExportDocType { get; set; }

    [ForeignKey("MergeOrderId")]
    [InverseProperty("AtconvertDefinitions")]
    public virtual AtmergeOrder? MergeOrder { get; set; }

    [ForeignKey("SourceDocTypeId")]
    [InverseProperty("AtconvertDefinitionSourceDocTypes")]
    public virtual AtimportDocumentType? SourceDocType { get; set; }
}
