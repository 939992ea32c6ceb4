/*
 * Holds the attribute names that LdapClient puts into its search filter and its list of properties
 * to load, and uses again as keys to read the search result.
 */
namespace DORBENO.LdapClient.Constants
{
    internal static class LdapAttributes
    {
        public static readonly string CommonName = "cn";
        public static readonly string DomainComponentAttribute = "cn";
        public static readonly string GivenName = "givenName";
        public static readonly string SurName = "sn";
        public static readonly string DisplayName = "displayName";
        public static readonly string MemberOf = "memberOf";
        /// <summary>
        /// Used twice: escaped into the search filter as the login match, and read back as the
        /// account name.
        /// </summary>
        public static readonly string SAMAccountName = "sAMAccountName";
        public static readonly string UserPrincipalName = "userPrincipalName";
        public static readonly string ObjectSid = "objectSid";
    }
}
