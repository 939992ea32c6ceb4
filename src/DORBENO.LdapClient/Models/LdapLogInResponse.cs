/*
 * Holds what LdapLogIn reads from the matched user entry: name fields, account names, the SID as
 * text and the parsed group memberships. Each group is broken into common names, organizational
 * units and a dotted domain.
 */
namespace DORBENO.LdapClient.Models
{
    public class LdapLogInResponse
    {
        public string GivenName { get; private set; }

        public string SurName { get; private set; }

        public string DisplayName { get; private set; }

        public LdapUserGroup[] MemberOf { get; private set; }

        public string SAMAccountName { get; private set; }

        public string UserPrincipalName { get; private set; }

        public string ObjectSid { get; private set; }

        public LdapLogInResponse(string givenName, string surName, string displayName, LdapUserGroup[] memberOf, string samAccountName, string userPrincipalName, string objectSid)
        {
            GivenName = givenName;
            SurName = surName;
            DisplayName = displayName;
            MemberOf = memberOf;
            SAMAccountName = samAccountName;
            UserPrincipalName = userPrincipalName;
            ObjectSid = objectSid;
        }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public LdapLogInResponse()
        { }
    }

    /// <summary>
    /// One memberOf distinguished name split by component type. A property stays null when the name
    /// has no component of that type, and the placeholder for users without groups has all three
    /// null.
    /// </summary>
    public class LdapUserGroup
    {
        public string[] CommonNames { get; set; }

        public string Domain { get; set; }

        public string[] OrganizationalUnits { get; set; }

        public LdapUserGroup()
        { }
    }
}
