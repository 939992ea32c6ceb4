/*
 * Carries the credentials for one login, fixed at construction. LdapLogIn puts Domain before
 * UserName, or the configured SubDomain when Domain is blank, and returns null for a blank
 * Password.
 */
namespace DORBENO.LdapClient.Models
{
    public class LdapLogInRequest
    {
        public LdapLogInRequest(string userName, string password, string domain)
        {
            UserName = userName;
            Password = password;
            Domain = domain;
        }

        #region Properties

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public string Domain { get; private set; }

        #endregion
    }
}
