namespace DORBENO.Core.Models.Request;

public class LogInCredentials
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string Domain { get; set; }
}
