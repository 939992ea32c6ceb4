using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class CreateFolderFieldValueRequest
{
    public int FolderFieldId { get; set; }
    public string FolderFieldName { get; set; }
    public FieldInstanceType FolderFieldType { get; set; }
    public string FolderFieldValue { get; set; }
}
