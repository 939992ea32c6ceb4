/*
 * Carries the user name, token and refresh token from a login. Only Token is read-only after
 * construction.
 */
namespace DORBENO.Core.DTO;

public class LogInResponseDto
{
    public LogInResponseDto(string userName, string token, string refreshToken)
    {
        UserName = userName;
        Token = token;
        RefreshToken = refreshToken;
    }

    public string UserName { get; set; }

    public string Token { get; private set; }
    
    public string RefreshToken { get; set; }
}
