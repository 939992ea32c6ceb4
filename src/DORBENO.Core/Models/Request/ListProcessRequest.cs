namespace DORBENO.Core.Models.Request;

public class ListProcessRequest : BaseRequest
{
}
