using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Models.Request.Process;

public class ListProcessRightsRequest : BaseRequest
{
    public int ProcessId { get; set; }
    public Guid GroupId { get; set; }
}
