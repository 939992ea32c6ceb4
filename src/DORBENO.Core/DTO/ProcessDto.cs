/*
 * Mutable process summary with its name, id, version, status code and optional default document
 * template id.
 */
namespace DORBENO.Core.DTO;

public class ProcessDto
{
    public string? ProcessName { get; set; }
    public int ProcessID { get; set; }
    public int ProcessVersion { get; set; }
    public int? DefaultDocTemplate { get; set; }
    public int Status { get; set; }
}
