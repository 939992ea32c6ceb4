/*
 * Describes a directory user with given name, surname, display name, group memberships and two
 * forms of login name. Because the setters are private, values come only from the full
 * constructor.
 */
namespace DORBENO.Core.DTO;

public class User
{
    public User(string? givenName, string? surName, string displayName, string[] memberOf, string samAccountName, string userPrincipalName)
    {
        GivenName = givenName;
        SurName = surName;
        DisplayName = displayName;
        MemberOf = memberOf;
        SAMAccountName = samAccountName;
        UserPrincipalName = userPrincipalName;
    }

    /// <summary>
    /// This constructor leaves every property at its default. Despite null!, DisplayName, MemberOf,
    /// SAMAccountName and UserPrincipalName stay null on an object created this way.
    /// </summary>
    public User()
    {
    }

    public string? GivenName { get; private set; }

    public string? SurName { get; private set; }
    public string DisplayName { get; private set; } = null!;
    public string[] MemberOf { get; private set; } = null!;

    /// <summary>
    /// Specifies the windows username in the format of DOMAIN\username
    /// </summary>
    public string SAMAccountName { get; private set; } = null!;

    /// <summary>
    /// Specifies the email format
    /// </summary>
    public string UserPrincipalName { get; private set; } = null!;
}
