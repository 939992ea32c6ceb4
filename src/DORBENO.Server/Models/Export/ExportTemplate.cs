/*
 * Export template record linking a process, a document cabinet, a template type and an export file
 * format, with an optional hierarchy id.
 */
namespace DORBENO.Server.Models.Export;

public class ExportTemplate
{
    public int Id { get; set; }
    public int Name { get; set; }
    public string Description { get; set; }
    public int ProcessId { get; set; }
    public int DocumentCabinetId { get; set; }
    public int TemplateTypeId { get; set; }
    public int ExportFileFormatId { get; set; }
    public int? HierarchyId { get; set; }
}
