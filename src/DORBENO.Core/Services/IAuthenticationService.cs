/*
 * Signs users in and out. Login returns a response DTO, refresh exchanges a refresh token request
 * for a new one, and logout ends the session.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;
public interface IAuthenticationService
{
    Task<CodeResponse<LogInResponseDto>> Login(LogInCredentials logInCredentials);
    /// <summary>
    /// Needs a refresh token from an earlier login, so Login must come first.
    /// </summary>
    Task<CodeResponse<LogInResponseDto>> RefreshTokenAsync(RefreshTokenRequest refreshTokenRequest);
    Task<CodeResponse<LogOutResponseDto>> LogOut(LogOutRequest logOutRequest);
}
