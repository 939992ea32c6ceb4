namespace DORBENO.Core.Models.Request;

public class UpdateRightRequest : BaseRequest
{
    public RightRequestItem[] UpdateRequestItem { get; set; }
}
