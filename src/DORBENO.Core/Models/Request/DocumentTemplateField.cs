using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class DocumentTemplateField
{
    public string Name { get; set; }
    public ATDocumentFieldType FieldType { get; set; }
    public int? Size { get; set; }
    public bool IsNullable { get; set; }
    public string DefaultValue { get; set; }
    public string Description { get; set; }
    public bool Display { get; set; }
}
