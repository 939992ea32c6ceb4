/*
 * Holds LDAP server, port and domain parts under the configuration key in SectionName.
 */
namespace DORBENO.Core.Models.Configuration
{
    /// <summary>
    /// LDAP authentication configuration options
    /// </summary>
    public class LdapConfig
    {
        public const string SectionName = "ldap";
        public string? Server { get; set; }
        /// <summary>
        /// Stays 0 when not configured, unlike the nullable strings.
        /// </summary>
        public int Port { get; set; }
        public string? SubDomain { get; set; }
        public string? Domain { get; set; }
    }
}
