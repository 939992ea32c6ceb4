/*
 * Import rules for one ProcessId: a DoNotConvert string list, merge and rename-when-merged flags,
 * and an optional ConvertToFormatId.
 */
namespace DORBENO.Importer.Abstractions.DTO;

public class ProcessImportRuleDto
{
    public int ProcessId { get; set; }
    public List<string> DoNotConvert { get; set; } = new();
    public bool MergeDocuments { get; set; }
    public int? ConvertToFormatId { get; set; }
    public bool RenameWhenMerged { get; set; }
}
