namespace DORBENO.Core.Models.Request;

public class RefreshTokenRequest : BaseRequest
{
    public string RefreshToken { get; set; }
}
