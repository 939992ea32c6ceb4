namespace DORBENO.Core.Models.Request;

public class LogOutRequest : BaseRequest
{
}
