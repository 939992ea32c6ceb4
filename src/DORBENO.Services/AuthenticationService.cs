/*
 * Signs users in against the LDAP directory and issues an HMAC-signed JWT access token plus a
 * random refresh token, storing the refresh token's value and expiry as user properties.
 * RefreshTokenAsync reads those properties back and checks them. It then rebuilds role claims from
 * the user's parent entries in the user repository rather than from LDAP, and replaces both
 * tokens. LogOut deletes the stored refresh data. Login and RefreshTokenAsync both go through
 * GenerateJwtToken and GenerateRefreshToken, so claims, lifetimes and signing come from the same
 * JwtOptions. The ObjectSid property written at login lets refreshed tokens carry the same subject
 * as the first token.
 */
using Microsoft.Extensions.Options;
using Serilog;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Security.Cryptography;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Configuration;
using Newtonsoft.Json;
using DORBENO.Core.DTO;
using DORBENO.Core.Models; 
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.LdapClient.Interfaces;
using DORBENO.LdapClient.Models;
using LdapLogInRequest = DORBENO.LdapClient.Models.LdapLogInRequest;

namespace DORBENO.Services;

public class AuthenticationService : IAuthenticationService
{
    private readonly ILdapClient _ldapClient;
    private readonly IOptions<JwtOptions> _jwtOptions;
    private readonly ILogger _logger;
    private readonly IUserRepository _userRepository;
    private readonly IUserPropertyRepository _userPropertyRepository;

    public AuthenticationService(
        ILdapClient ldapClient,
        IOptions<JwtOptions> jwtOptions,
        ILogger logger, IUserRepository userRepository, IUserPropertyRepository userPropertyRepository)
    {
        _ldapClient = ldapClient;
        _jwtOptions = jwtOptions;
        _logger = logger;
        _userRepository = userRepository;
        _userPropertyRepository = userPropertyRepository;
    }
    
   /// <summary>
   /// The directory bind comes first; nothing is written to the property store unless it succeeds.
   /// </summary>
   public async Task<CodeResponse<LogInResponseDto>> Login(LogInCredentials logInCredentials)
    {
        _logger.Information("Login attempt started for user {UserName} in domain {Domain}", 
            logInCredentials.UserName, logInCredentials.Domain);
        
        var ldapEntity = _ldapClient.LdapLogIn(new LdapLogInRequest(
            logInCredentials.UserName,
            logInCredentials.Password,
            logInCredentials.Domain
        ));
		
        // A null entity is the only failure signal from LdapLogIn here, so every failed bind gets
        // the same Unauthorized response.
        if (ldapEntity == null)
        {
            _logger.Information("LDAP authentication failed for user {UserName} in domain {Domain}", 
                logInCredentials.UserName, logInCredentials.Domain);
            return new CodeResponse<LogInResponseDto>(ResponseCode.Unauthorized, "Not authorized");
        }

        // Only groups that list an organizational unit equal to "IntellectusPD" in any casing
        // count. Their common names are trimmed, deduplicated case-insensitively and become role
        // claims. For example, "Editors" and "editors" in that unit yield one role, while a group
        // in another unit yields none.
        var groups = ldapEntity.MemberOf
            .Where(g =>
                g.OrganizationalUnits is not null &&
                g.OrganizationalUnits.Any(ou => ou.Equals("IntellectusPD", StringComparison.OrdinalIgnoreCase))
            )
            .SelectMany(group => group.CommonNames ?? Array.Empty<string>())
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .Select(n => n.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // The ObjectSid becomes the sub claim when present; otherwise GenerateJwtToken falls back
        // to the account name.
        var accessToken = GenerateJwtToken(ldapEntity.SAMAccountName, 
            groups, ldapEntity.ObjectSid);
        var refreshToken = GenerateRefreshToken();
        var refreshTokenExpiry = DateTime.UtcNow.AddHours(_jwtOptions.Value.RefreshTokenLifeTimeInHours);
		
        // Stores the new refresh token and its expiry under the account name; RefreshTokenAsync
        // later checks requests against the RefreshToken and RefreshTokenExpiry properties it
        // reads for the user.
        await _userPropertyRepository.AddOrUpdateRefreshTokenData(ldapEntity.SAMAccountName, refreshToken, refreshTokenExpiry);

        // the token's subject is the directory's security identifier: kept for the refreshed tokens
        if (!string.IsNullOrEmpty(ldapEntity.ObjectSid) && !await _userPropertyRepository.AnyAsync(property =>
                property.UserName == ldapEntity.SAMAccountName && property.PropertyName == "ObjectSid" && property.PropertyValue == ldapEntity.ObjectSid))
        {
            // Deleting every ObjectSid row before adding keeps at most one per user, so
            // FirstOrDefault in RefreshTokenAsync finds a single value.
            await _userPropertyRepository.RemoveRangeAsync(await _userPropertyRepository.ListAsync(property =>
                property.UserName == ldapEntity.SAMAccountName && property.PropertyName == "ObjectSid"));
            await _userPropertyRepository.AddAsync(new AtuserProperty { UserName = ldapEntity.SAMAccountName, PropertyName = "ObjectSid", PropertyValue = ldapEntity.ObjectSid });
            await _userPropertyRepository.SaveChangesAsync();
        }

        _logger.Information("Token generated successfully for user {UserName}", ldapEntity.SAMAccountName);
        
        var responseDto = new LogInResponseDto(ldapEntity.SAMAccountName, accessToken, refreshToken);
		
        return new CodeResponse<LogInResponseDto>(ResponseCode.OK,data:responseDto);
    }

    /// <summary>
    /// Every rejection gives the same "Invalid or expired refresh token" message, whichever check
    /// failed. Some rejection paths delete the stored token data and others leave it.
    /// </summary>
    public async Task<CodeResponse<LogInResponseDto>> RefreshTokenAsync(RefreshTokenRequest refreshTokenRequest)
    {
        // Lookups use the trimmed, lower-cased name, so " Alice " and "alice" find the same
        // properties.
        var normalizedUserName = refreshTokenRequest.UserName.Trim().ToLowerInvariant();
        try
        {
            // Loads the token, expiry and SID properties in one query and separates them in
            // memory.
            var userProperties = await _userPropertyRepository.ListAsync(
                property => property.UserName == normalizedUserName
                            && (property.PropertyName == "RefreshToken" || property.PropertyName == "RefreshTokenExpiry" || property.PropertyName == "ObjectSid"));

            AtuserProperty? storedTokenProperty = userProperties.FirstOrDefault(p => p.PropertyName == "RefreshToken");
            AtuserProperty? storedExpiryProperty = userProperties.FirstOrDefault(p => p.PropertyName == "RefreshTokenExpiry");

            // Missing data is rejected without deleting anything.
            if (storedTokenProperty == null || storedExpiryProperty == null)
            {
                _logger.Warning("Refresh token attempt for user with missing token data: {UserName}", normalizedUserName);
                return new CodeResponse<LogInResponseDto>(ResponseCode.Unauthorized, "Invalid or expired refresh token");
            }

            // An expiry that cannot be parsed can never be checked, so the stored data is removed
            // before rejecting.
            if (!DateTime.TryParse(storedExpiryProperty.PropertyValue, out var storedExpiryTime))
            {
                _logger.Error("Invalid refresh token expiry format for user: {UserName}", normalizedUserName);
                await _userPropertyRepository.RemoveRefreshTokenData(normalizedUserName);
                return new CodeResponse<LogInResponseDto>(ResponseCode.Unauthorized, "Invalid or expired refresh token");
            }

            // Allows one minute past the stored expiry. With an expiry of 10:00:00, a call at
            // 10:00:30 compares against 09:59:30 and passes. A call at 10:01:00 compares against
            // 10:00:00 and is rejected.
            if (storedExpiryTime <= DateTime.UtcNow.AddMinutes(-1))
            {
                _logger.Information("Expired refresh token used for user: {UserName}", normalizedUserName);
                await _userPropertyRepository.RemoveRefreshTokenData(normalizedUserName);
                return new CodeResponse<LogInResponseDto>(ResponseCode.Unauthorized, "Invalid or expired refresh token");
            }

            var storedToken = storedTokenProperty.PropertyValue ?? string.Empty;
            var providedToken = refreshTokenRequest.RefreshToken;
            // A mismatch rejects the request but keeps the stored token, so the holder of the
            // valid token can still use it.
            if (!ConstantTimeEquals(storedToken, providedToken))
            {
                _logger.Warning("Invalid refresh token provided for user: {UserName}", normalizedUserName);
                return new CodeResponse<LogInResponseDto>(ResponseCode.Unauthorized, "Invalid or expired refresh token");
            }

            // Role claims here come from the user's parent entries in the database, not from the
            // organizational-unit filtering that Login applies to LDAP groups.
            var user = await _userRepository.GetUserWithGroupsAsync(normalizedUserName);
            if (user == null)
            {
                _logger.Error("User not found during refresh token validation: {UserName}", normalizedUserName);
                await _userPropertyRepository.RemoveRefreshTokenData(normalizedUserName);
                return new CodeResponse<LogInResponseDto>(ResponseCode.Unauthorized, "Invalid or expired refresh token");
            }

            var groups = user.Parents.Select(parent => parent.UserName)
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Select(n => n.Trim())
                .ToArray();

            // Reuses the stored ObjectSid as subject; without one, the sub claim falls back to the
            // user name.
            var newAccessToken = GenerateJwtToken(user.UserName, groups, userProperties.FirstOrDefault(p => p.PropertyName == "ObjectSid")?.PropertyValue);
            var newRefreshToken = GenerateRefreshToken();
            var newExpiryTime = DateTime.UtcNow.AddHours(_jwtOptions.Value.RefreshTokenLifeTimeInHours);

            // The new token replaces the one just validated. If storing fails, the caller gets
            // InternalServerError and no tokens.
            var updateResult = await _userPropertyRepository.AddOrUpdateRefreshTokenData(normalizedUserName, newRefreshToken, newExpiryTime);
            if (!updateResult)
            {
                _logger.Error("Failed to update refresh token data for user: {UserName}", normalizedUserName);
                return new CodeResponse<LogInResponseDto>(ResponseCode.InternalServerError, "Token refresh failed");
            }

            _logger.Information("Refresh token successfully renewed for user: {UserName}", normalizedUserName);

            LogInResponseDto responseDto = new(user.UserName, newAccessToken, newRefreshToken);
            return new CodeResponse<LogInResponseDto>(ResponseCode.OK, data: responseDto);
        }
        catch (Exception ex)
        {
            // Any exception inside the checks is logged and turned into InternalServerError
            // instead of propagating.
            _logger.Error(ex, "Unexpected error during refresh token validation for user: {UserName}", normalizedUserName);
            return new CodeResponse<LogInResponseDto>(ResponseCode.InternalServerError, "Token refresh failed");
        }
    }
    
    /// <summary>
    /// Returns OK whatever happens; LogOutSuccessful carries the result of RemoveRefreshTokenData.
    /// The user name is passed as given, without the trimming and lower-casing that
    /// RefreshTokenAsync applies.
    /// </summary>
    public async Task<CodeResponse<LogOutResponseDto>> LogOut(LogOutRequest logOutRequest)
    {
        var removeUserPropertiesResult = await _userPropertyRepository.RemoveRefreshTokenData(logOutRequest.UserName);
        LogOutResponseDto logOutResponseDto = new LogOutResponseDto()
        {
            LogOutSuccessful = removeUserPropertiesResult
        };
        return new CodeResponse<LogOutResponseDto>(ResponseCode.OK, data:logOutResponseDto);
    }

    /// <summary>
    /// Claims are built as follows: email holds the user name, sub holds userId or else the user
    /// name, and each group becomes a claim under the role URI that ClaimTypes.Role stands for.
    /// </summary>
    private string GenerateJwtToken(string userName, string[] groups, string? userId = null)
    {
        var groupClaims = groups
            .Select(group => new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", group))
            .ToArray();

        var claims = new List<Claim>
        {
            new Claim("email", userName),
            new Claim("sub", string.IsNullOrEmpty(userId) ? userName : userId)
        };
        claims.AddRange(groupClaims);

        // Signs with HMAC-SHA256 over the UTF-8 bytes of the configured secret key. Anything
        // validating these tokens needs the same key, issuer and audience.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtOptions.Value.SecretKey));
        var credentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

        // The access token's lifetime counts in minutes from now, separately from the refresh
        // lifetime, which is configured in hours.
        var tokenDescriptor = new JwtSecurityToken(
            issuer: _jwtOptions.Value.Issuer,
            audience: _jwtOptions.Value.Audience,
            claims: claims,
            expires: DateTime.UtcNow.AddMinutes(_jwtOptions.Value.TokenLifeTimeInMinutes),
            signingCredentials: credentials
        );

        var tokenHandler = new JwtSecurityTokenHandler();
        return tokenHandler.WriteToken(tokenDescriptor);
    }

    /// <summary>
    /// Takes 32 bytes from the cryptographic generator and Base64-encodes them into a 44-character
    /// string ending in one '=' pad.
    /// </summary>
    private static string GenerateRefreshToken()
    {
        var randomBytes = new byte[32];
        using var rng = RandomNumberGenerator.Create();
        rng.GetBytes(randomBytes);
        return Convert.ToBase64String(randomBytes);
    }

    /// <summary>
    /// Visits every character pair before deciding, so the running time depends only on the length,
    /// not on where the strings first differ. For example, "ab" against "ac" leaves diff = 'b' ^
    /// 'c' = 1, so the result is false, while equal strings keep diff at 0. Strings of different
    /// lengths return false at once.
    /// </summary>
    private static bool ConstantTimeEquals(string a, string b)
    {
        if (a is null || b is null)
        {
            return a == b;
        }

        if (a.Length != b.Length)
        {
            return false;
        }

        var diff = 0;
        for (var i = 0; i < a.Length; i++)
        {
            diff |= a[i] ^ b[i];
        }

        return diff == 0;
    }
}
