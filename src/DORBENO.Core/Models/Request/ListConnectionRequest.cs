using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class ListConnectionRequest
{
    public ATConnectionType ATConnectionType { get; set; }
}
