using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class UpdateFolderFieldValueRequest
{
    public int FieldId { get; set; }
    public int? FieldInstanceId { get; set; }
    public string FieldName { get; set; }
    public FieldInstanceType InstanceType { get; set; }
    public string NewValue { get; set; }
}
