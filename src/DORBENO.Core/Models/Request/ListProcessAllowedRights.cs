namespace DORBENO.Core.Models.Request;

public class ListProcessAllowedRights : BaseRequest
{
    public int ProcessId { get; set; }
}
