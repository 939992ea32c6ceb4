/*
 * One stored document of a work item, with its cabinet, an optional display order and the file's
 * bytes.
 */
namespace DORBENO.Server.Models.Export;

public class ATDocument
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int WorkItemId { get; set; }
    public int CabinetId { get; set; }
    public string CabinetName { get; set; }
    public int? DisplayOrder { get; set; }
    public byte[] File { get; set; }
}
