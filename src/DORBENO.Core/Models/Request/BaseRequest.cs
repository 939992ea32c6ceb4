namespace DORBENO.Core.Models.Request;

public class BaseRequest
{
    public string UserName { get; set; }
}
