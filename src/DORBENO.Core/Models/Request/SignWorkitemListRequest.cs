namespace DORBENO.Core.Models.Request;

public class SignWorkitemListRequest
{
    public int[] WorkItemIds { get; set; }
    public int[] FileBytes { get; set; }
    public string Password { get; set; }
    public string issuer { get; set; }
}
