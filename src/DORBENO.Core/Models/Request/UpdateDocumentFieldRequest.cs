using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class UpdateDocumentFieldRequest
{
    public string FieldName { get; set; }
    public string FieldValue { get; set; }
    public ATDocumentFieldType FieldType { get; set; }
}
