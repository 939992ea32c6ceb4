namespace DORBENO.Core.Models.Request;

public class UpdateFieldListOfValuesRequest
{
    public int WorkItemId { get; set; }
    public List<UpdateFolderFieldValueRequest> UpdatedFields { get; set; }
}
