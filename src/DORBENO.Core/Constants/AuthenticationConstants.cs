namespace DORBENO.Core.Constants;

/// <summary>
/// Shared key names under which refresh token data is stored; writers and readers must use the same
/// keys.
/// </summary>
public static class AuthenticationConstants
{
    /// <summary>
    /// The property name used to store the refresh token.
    /// </summary>
    public const string RefreshTokenPropertyName = "RefreshToken";

    /// <summary>
    /// The property name used to store the refresh token expiration date.
    /// </summary>
    public const string RefreshTokenExpiryPropertyName = "RefreshTokenExpiry";
}
