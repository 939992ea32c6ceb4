/*
 * Maps ATProcessImportRule, settings for imported documents that belong to one process definition.
 * They cover which files not to convert, whether to merge, whether to rename merged output, and an
 * optional target format.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATProcessImportRule")]
public partial class AtprocessImportRule
{
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// ProcessId is a required link to AtprocessDefinition. No unique index is declared, so one
    /// process can have several rules.
    /// </summary>
    public int ProcessId { get; set; }

    [StringLength(128)]
    public string? DoNotConvert { get; set; }

    public bool MergeDocuments { get; set; }

    /// <summary>
    /// A null value here leaves ConvertToFormat unset.
    /// </summary>
    public int? ConvertToFormatId { get; set; }

    public bool RenameWhenMerged { get; set; }

    [ForeignKey("ConvertToFormatId")]
    [InverseProperty("AtprocessImportRules")]
    public virtual AtimportDocumentType? ConvertToFormat { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("AtprocessImportRules")]
    public virtual AtprocessDefinition Process { get; set; } = null!;
}
