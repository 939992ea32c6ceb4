/*
 * Signs a user in to an LDAP directory and returns their profile. LdapLogIn builds a
 * domain-qualified account name and opens a DirectoryEntry with the password. The bind happens
 * only when the search for the matching user runs. Single-valued attributes are copied into
 * strings, the binary objectSid becomes its text form, and each memberOf distinguished name is
 * split by ParseUserGroups. A missing password, an unmatched user and any exception inside the
 * directory calls all return null.
 */
using DORBENO.Core.Models.Configuration;
using DORBENO.LdapClient.Constants;
using DORBENO.LdapClient.Interfaces;
using DORBENO.LdapClient.Models;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace DORBENO.LdapClient
{
    public class LdapClient : ILdapClient
    {

        #region Fields

        private ILogger _log;
        /// <summary>
        /// Server, Port and SubDomain are read from this on every login.
        /// </summary>
        private readonly LdapConfig _ldapConfig;

        #endregion

        #region Constructor

        public LdapClient(IOptions<LdapConfig> ldapConfig, ILogger logger)
        {
            _log = logger;
            _ldapConfig = ldapConfig.Value;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Login user using ldap connection.
        /// </summary>
        /// <param name="ldapLogInRequest">Hold ldap connection information such as org url, domain name, user id and password.</param>
        /// <returns>Hold user login information.</returns>
        public LdapLogInResponse LdapLogIn(LdapLogInRequest ldapLogInRequest)
        {
            // A directory may accept a bind with an empty password as an unauthenticated bind, so
            // that case returns null without contacting the server.
            if (string.IsNullOrEmpty(ldapLogInRequest.Password))
            {
                return null;
            }
            LdapLogInResponse ldapLogInResponse = new LdapLogInResponse();
            // A blank Domain falls back to the configured SubDomain; e.g. Domain "" with SubDomain
            // "CORP" and UserName "jdoe" gives "CORP\jdoe".
            string userName = $"{(!string.IsNullOrWhiteSpace(ldapLogInRequest.Domain)
                ? ldapLogInRequest.Domain : _ldapConfig.SubDomain)}\\{ldapLogInRequest.UserName}";
            try
            {
                // Constructing the entry does not contact the server; the credentials are checked
                // when FindOne first binds.
                using (DirectoryEntry entry = new DirectoryEntry(
                    $"LDAP://{_ldapConfig.Server}:{_ldapConfig.Port}",
                    userName,
                    ldapLogInRequest.Password))
                {
                    // Secure asks for Windows negotiated authentication, and Signing plus Sealing
                    // add integrity checks and encryption to the connection.
                    entry.AuthenticationType = AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing;
                    // Values are read straight from the directory rather than through a local
                    // property cache.
                    entry.UsePropertyCache = false;

                    using (DirectorySearcher searcher = new DirectorySearcher(entry))
                    {
                        // The account must be a person-category user with this sAMAccountName, and
                        // the name is escaped so that characters such as '*' match literally
                        // instead of acting as wildcards.
                        searcher.Filter = $"(&(objectClass=user)(objectCategory=person)({LdapAttributes.SAMAccountName}={EscapeLdapFilterValue(ldapLogInRequest.UserName)}))";
                        string[] propertiesToLoad =
                        {
                            LdapAttributes.GivenName,
                            LdapAttributes.SurName,
                            LdapAttributes.SAMAccountName,
                            LdapAttributes.UserPrincipalName,
                            LdapAttributes.DisplayName,
                            LdapAttributes.MemberOf,
                            LdapAttributes.ObjectSid
                        };
                        // Only these attributes come back in the result, so any attribute read
                        // below must be listed here.
                        searcher.PropertiesToLoad.AddRange(propertiesToLoad);
                        // A rejected bind surfaces here as an exception for the catch block, while
                        // a bind that finds no match returns null.
                        SearchResult searchResult = searcher.FindOne();
                        if (searchResult == null)
                        {
                            return null;
                        }
                        // Each single-valued attribute takes its first value, or an empty string
                        // when the entry lacks the attribute.
                        string samAccountName = searchResult.Properties[LdapAttributes.SAMAccountName].Count > 0
                            ? searchResult.Properties[LdapAttributes.SAMAccountName][0]?.ToString() : string.Empty;
                        string userPrincipalName = searchResult.Properties[LdapAttributes.UserPrincipalName].Count > 0
                            ? searchResult.Properties[LdapAttributes.UserPrincipalName][0]?.ToString() : string.Empty;
                        string givenName = searchResult.Properties[LdapAttributes.GivenName].Count > 0
                            ? searchResult.Properties[LdapAttributes.GivenName][0]?.ToString() : string.Empty;
                        string surName = searchResult.Properties[LdapAttributes.SurName].Count > 0
                            ? searchResult.Properties[LdapAttributes.SurName][0]?.ToString() : string.Empty;
                        string displayName = searchResult.Properties[LdapAttributes.DisplayName].Count > 0
                            ? searchResult.Properties[LdapAttributes.DisplayName][0]?.ToString() : string.Empty;
                        string sid = string.Empty;
                        if (searchResult.Properties[LdapAttributes.ObjectSid].Count > 0)
                        {
                            // objectSid arrives as raw bytes and is converted to the "S-1-..."
                            // string form; any other value type leaves sid empty.
                            byte[] sidBytes = searchResult.Properties[LdapAttributes.ObjectSid][0] as byte[];
                            if(sidBytes != null)
                            {
                                sid = new SecurityIdentifier(sidBytes, 0).ToString();
                            }
                        }
                        // Each memberOf value is a distinguished name parsed into one
                        // LdapUserGroup; a user with no groups gets a one-element array holding an
                        // empty group, not an empty array.
                        LdapUserGroup[] userGroups = searchResult.Properties[LdapAttributes.MemberOf].Count > 0
                            ? searchResult.Properties[LdapAttributes.MemberOf].Cast<string>().ToArray().Select(item => ParseUserGroups(item)).ToArray()
                            : (new[] { new LdapUserGroup() });
                        _log.Information($"LdapLogIn data {givenName},{surName}, {displayName}, {userGroups}, {samAccountName}, {userPrincipalName}");
                        ldapLogInResponse = new LdapLogInResponse(givenName, surName, displayName, userGroups, samAccountName, userPrincipalName, sid);
                    }
                }
                return ldapLogInResponse;
            }
            catch (Exception exception)
            {
                // A failed bind, a network error or a parse error all end here and are logged with
                // the qualified name, never the password.
                _log.Error("LdapLogIn failed for {User}. Exception: {Exception}", userName, exception);
                return null;
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Escape a value for use inside an ldap search filter.
        /// </summary>
        /// <param name="value">Holds the raw filter value.</param>
        /// <returns>Hold the escaped filter value.</returns>
        private static string EscapeLdapFilterValue(string value)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder escaped = new StringBuilder();
            // Each special character becomes a backslash and its two hex digits; e.g. "a*b(c"
            // becomes "a\2ab\28c".
            foreach (char character in value)
            {
                switch (character)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '*':
                        escaped.Append("\\2a");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(character);
                        break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Parse user group attribute.
        /// </summary>
        /// <param name="rawValue">Holds user group attribute lists as string value.</param>
        /// <returns>Hold user group attribute.</returns>
        private LdapUserGroup ParseUserGroups(string rawValue)
        {
            // e.g. "CN=Admins,OU=Groups,DC=corp,DC=local" gives CommonNames ["Admins"],
            // OrganizationalUnits ["Groups"] and Domain "corp.local".
            LdapUserGroup ldapUserGroup = new LdapUserGroup();

            // Components are split on every comma, and parts without a CN, OU or DC prefix are
            // ignored.
            string[] parts = rawValue.Split(',');

            foreach (string part in parts)
            {
                if (part.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                {
                    // Takes only the text between the first and second '=' of the part.
                    string commonName = part.Split('=')[1];
                    ldapUserGroup.CommonNames = ldapUserGroup.CommonNames == null ? new[] { commonName }
                        : ldapUserGroup.CommonNames.Append(commonName).ToArray();
                }
                else if (part.StartsWith("OU=", StringComparison.OrdinalIgnoreCase))
                {
                    string ou = part.Split('=')[1];
                    ldapUserGroup.OrganizationalUnits = ldapUserGroup.OrganizationalUnits == null ? new[] { ou }
                        : ldapUserGroup.OrganizationalUnits.Append(ou).ToArray();
                }
                else if (part.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                {
                    // DC parts are joined with dots in the order they appear.
                    ldapUserGroup.Domain = string.IsNullOrEmpty(ldapUserGroup.Domain) ? part.Split('=')[1]
                        : $"{ldapUserGroup.Domain}.{part.Split('=')[1]}";
                }
            }
            return ldapUserGroup;
        }
        #endregion
    }
}
