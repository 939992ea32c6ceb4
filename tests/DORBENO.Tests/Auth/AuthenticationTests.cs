/*
 * Tests log-in, token refresh and log-out through the authentication service, against a directory
 * whose test account is testuser in the Administrators group. The constructor writes the JWT
 * settings into the test configuration and seeds the user, the group and their link, so all of
 * them exist when the services are built. One scope is kept for the life of the instance and
 * shared by every test method. It is disposed before the provider and the database.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Text;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.LdapClient.Interfaces;
using DORBENO.LdapClient.Models;
using DORBENO.Services;
using FluentValidation;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;

namespace DORBENO.Tests.Auth;

/// <summary>Log-in through the Active Directory stand-in (directory.json: testuser / P@ssw0rd in Administrators, OU=IntellectusPD).</summary>
public sealed class AuthenticationTests : IDisposable
{
    /// <summary>
    /// The same value configures the service and validates the tokens it signs.
    /// </summary>
    private const string Secret = "a-test-secret-key-of-at-least-32-bytes!";
    private readonly TestDatabase _db = new();
    private readonly ServiceProvider _services;
    private readonly IServiceScope _scope;

    public AuthenticationTests()
    {
        // Set before the services are built from this configuration: tokens last 30 minutes and
        // refresh tokens 8 hours.
        _db.Configuration["jwtOptions:Issuer"] = "DORBENO";
        _db.Configuration["jwtOptions:Audience"] = "DORBENO.Clients";
        _db.Configuration["jwtOptions:SecretKey"] = Secret;
        _db.Configuration["jwtOptions:TokenLifeTimeInMinutes"] = "30";
        _db.Configuration["jwtOptions:RefreshTokenLifeTimeInHours"] = "8";
        using (var connection = new SqlConnection(_db.ConnectionString))
        {
            connection.Open();
            // The group is a user row of Type 1, and ATUserGroup links the member's ObjectId to
            // the group's ObjectId as ParentId.
            new SqlCommand("""
                INSERT INTO ATUser (UserName, DisplayName, ObjectId) VALUES (N'testuser', N'Test User', '0b5c3a4e-1111-4c1e-9d1a-000000000001');
                INSERT INTO ATUser (UserName, DisplayName, ObjectId, Type) VALUES (N'Administrators', N'Administrators', '0b5c3a4e-1111-4c1e-9d1a-000000000002', 1);
                INSERT INTO ATUserGroup (ObjectId, ParentId) VALUES ('0b5c3a4e-1111-4c1e-9d1a-000000000001', '0b5c3a4e-1111-4c1e-9d1a-000000000002');
                """, connection).ExecuteNonQuery();
        }
        _services = ServiceHost.Build(_db);
        _scope = _services.CreateScope();
    }

    /// <summary>
    /// Resolved from the shared scope each time it is read.
    /// </summary>
    private IAuthenticationService Auth => _scope.ServiceProvider.GetRequiredService<IAuthenticationService>();

    [Fact]
    public async Task LogInReturnsSignedTokenWithUserAndGroups()
    {
        var result = await Auth.Login(new LogInCredentials { UserName = "testuser", Password = "P@ssw0rd" });

        Assert.Equal(ResponseCode.OK, result.ResponseCode);
        Assert.Equal("testuser", result.Data.UserName);
        Assert.False(string.IsNullOrEmpty(result.Data.RefreshToken));
        // ValidateToken throws unless the signature, issuer, audience and lifetime all check out,
        // so reaching the next line proves the token is valid.
        new JwtSecurityTokenHandler().ValidateToken(result.Data.Token, new TokenValidationParameters
        {
            ValidIssuer = "DORBENO",
            ValidAudience = "DORBENO.Clients",
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(Secret))
        }, out var validated);
        var claims = ((JwtSecurityToken)validated).Claims.ToList();
        // Without an identifier from the directory, both email and subject carry the user name.
        Assert.Equal("testuser", claims.Single(c => c.Type == "email").Value);
        Assert.Equal("testuser", claims.Single(c => c.Type == "sub").Value);
        // Group membership appears under the standard role claim type URI: one claim here, for the
        // single group.
        Assert.Equal("Administrators", claims.Single(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Value);
    }

    [Theory]
    [InlineData("wrong")]
    [InlineData("")]
    [InlineData(null)]
    public async Task WrongPasswordIsUnauthorized(string password)
    {
        // A wrong, empty or null password each gives Unauthorized with no data instead of an
        // exception.
        var result = await Auth.Login(new LogInCredentials { UserName = "testuser", Password = password });

        Assert.Equal(ResponseCode.Unauthorized, result.ResponseCode);
        Assert.Null(result.Data);
    }

    [Theory]
    [InlineData("test*user", "P@ssw0rd", null)]
    [InlineData("testuser", "", null)]
    [InlineData("testuser", "P@ssw0rd", "dorbeno=local")]
    public void ValidatorRefusesCredentials(string userName, string password, string domain)
    {
        var validator = _scope.ServiceProvider.GetRequiredService<IValidator<LogInCredentials>>();

        // Each case has exactly one bad field: an asterisk in the user name, an empty password, or
        // a domain containing an equals sign.
        Assert.False(validator.Validate(new LogInCredentials { UserName = userName, Password = password, Domain = domain }).IsValid);
    }

    [Fact]
    public async Task RefreshRenewsTokensUntilLogOut()
    {
        var login = (await Auth.Login(new LogInCredentials { UserName = "testuser", Password = "P@ssw0rd" })).Data;

        var refreshed = await Auth.RefreshTokenAsync(new RefreshTokenRequest { UserName = "testuser", RefreshToken = login.RefreshToken });
        Assert.Equal(ResponseCode.OK, refreshed.ResponseCode);
        // Each refresh issues a new refresh token and keeps the group role claim.
        Assert.NotEqual(login.RefreshToken, refreshed.Data.RefreshToken);
        Assert.Contains(new JwtSecurityTokenHandler().ReadJwtToken(refreshed.Data.Token).Claims, c => c.Value == "Administrators");
        // the first refresh token was replaced
        Assert.Equal(ResponseCode.Unauthorized, (await Auth.RefreshTokenAsync(new RefreshTokenRequest { UserName = "testuser", RefreshToken = login.RefreshToken })).ResponseCode);

        // Log-out clears the current refresh token, so the token issued by the refresh is refused
        // afterwards.
        Assert.True((await Auth.LogOut(new LogOutRequest { UserName = "testuser" })).Data.LogOutSuccessful);
        Assert.Equal(ResponseCode.Unauthorized, (await Auth.RefreshTokenAsync(new RefreshTokenRequest { UserName = "testuser", RefreshToken = refreshed.Data.RefreshToken })).ResponseCode);
    }

    /// <summary>A directory that, as Active Directory does, gives the account's security identifier (the stand-in gives none).</summary>
    private sealed class DirectoryWithSid : ILdapClient
    {
        /// <summary>
        /// The positional reply of the directory. The last value is the account's security
        /// identifier, which the assertion below expects as the token subject.
        /// </summary>
        public LdapLogInResponse LdapLogIn(LdapLogInRequest request) => new("Test", "User", "Test User", [], "testuser", "testuser@dorbeno.local", "S-1-5-21-1-2-3-1001");
    }

    [Fact]
    public async Task RefreshedTokenKeepsTheSubjectOfTheLogIn()
    {
        // Builds the real service in the shared scope with this directory passed in place of the
        // registered one. Every other constructor argument is resolved from the scope.
        var auth = ActivatorUtilities.CreateInstance<AuthenticationService>(_scope.ServiceProvider, new DirectoryWithSid());

        var login = (await auth.Login(new LogInCredentials { UserName = "testuser", Password = "P@ssw0rd" })).Data;
        var refreshed = (await auth.RefreshTokenAsync(new RefreshTokenRequest { UserName = "testuser", RefreshToken = login.RefreshToken })).Data;

        // Both the log-in token and the refreshed token carry the identifier as subject. Refresh
        // does not switch to the user name that the earlier tests see as subject.
        Assert.Equal(["S-1-5-21-1-2-3-1001", "S-1-5-21-1-2-3-1001"], new[] { login.Token, refreshed.Token }.Select(t => new JwtSecurityTokenHandler().ReadJwtToken(t).Subject));
    }

    public void Dispose()
    {
        // Scope, then provider, then database: the reverse of creation.
        _scope.Dispose();
        _services.Dispose();
        _db.Dispose();
    }
}
