/*
 * Login contract; callers get null instead of an exception when login fails.
 */
using DORBENO.LdapClient.Models;

namespace DORBENO.LdapClient.Interfaces
{
    public interface ILdapClient
    {
        LdapLogInResponse LdapLogIn(LdapLogInRequest ldapLogInRequest);
    }
}
