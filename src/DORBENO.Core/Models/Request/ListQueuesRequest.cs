namespace DORBENO.Core.Models.Request;

public class ListQueuesRequest : BaseRequest
{
    public int ProcessId { get; set; }
}
