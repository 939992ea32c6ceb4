/*
 * Settings of one document conversion for a process and template: source and export document
 * types, merge order, and switches for merging, cover sheet, barcode and document replacement.
 * BarcodeFont is nullable.
 */
using DORBENO.Server.Enums;

namespace DORBENO.Server.Models.DocumentConversion;

public class ATConvertDefinition
{
    public int Id { get; set; }
    public int ProcessId { get; set; }
    public int TemplateId { get; set; }
    public string SourceDocType { get; set; }
    public string ExportDocType { get; set; }
    public bool ApplyMergeDocs { get; set; }
    public MergeOrder MergeOrder { get; set; }
    public bool ApplyCoverSheet { get; set; }
    public bool ApplyBarcode { get; set; }
    public ATBarcodeFont? BarcodeFont { get; set; }
    public string BarcodeFontName { get; set; }
    public bool ReplaceDocument { get; set; }
}
