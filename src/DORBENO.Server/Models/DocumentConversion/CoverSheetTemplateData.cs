/*
 * Data for a cover sheet template: the work item's name and id, its folder fields, and an optional
 * barcode font.
 */
using DORBENO.Server.Enums;

namespace DORBENO.Server.Models.DocumentConversion;

public class CoverSheetTemplateData
{
    public string WorkItemName { get; set; } = string.Empty;
    public int WorkItemId { get; set; }
    public List<FolderField> FolderFields { get; set; } = [];
    public ATBarcodeFont? BarcodeFont { get; set; }
}
