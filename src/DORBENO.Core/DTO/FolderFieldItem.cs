/*
 * Mutable holder for one field of a work item folder. It keeps the definition id, an optional
 * instance id, the current and initial values, the selectable options, an alias, the data type
 * code, the instance kind and whether editing is allowed.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

public class FolderFieldItem
{
    public int FieldId { get; set; }
    public int? FieldInstanceId { get; set; }
    public string? FieldName { get; set; }
    public string? FieldValue { get; set; }
    public string? InitialValue { get; set; }
    public List<string>? FieldOptions { get; set; }
    public string? Alias { get; set; }
    public int FieldProcessId { get; set; }
    public int DataType { get; set; }
    public FieldInstanceType InstanceType { get; set; }
    public bool EditAllowed { get; set; }
    public int? Index { get; set; }
}
