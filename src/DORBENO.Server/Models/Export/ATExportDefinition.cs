/*
 * Export settings for a process and template, including the file format and a list of export
 * locations that starts empty.
 */
namespace DORBENO.Server.Models.Export;

public class ATExportDefinition
{
    public int Id { get; set; }
    public int ProcessId { get; set; }
    public int TemplateId { get; set; }
    public string DoneFlag { get; set; }
    public int ExportFileFormatId { get; set; }
    public string ExportFileFormat { get; set; }
    public List<string> ExportLocations { get; set; } = [];
}
