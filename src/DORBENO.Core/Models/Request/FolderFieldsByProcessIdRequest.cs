namespace DORBENO.Core.Models.Request;

public class FolderFieldsByProcessIdRequest : BaseRequest
{
    public int ProcessId { get; set; }
}
