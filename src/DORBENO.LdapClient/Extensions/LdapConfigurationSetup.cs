/*
 * Wires the LDAP client into dependency injection. RegisterLdapClient registers
 * LdapConfigurationSetup, so the first read of IOptions<LdapConfig>.Value binds the "ldap"
 * configuration section onto a new LdapConfig. It also adds LdapClient as the scoped ILdapClient,
 * whose constructor takes those options.
 */
using DORBENO.Core.Models.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using DORBENO.LdapClient.Interfaces;

namespace DORBENO.LdapClient.Extensions
{
    public class LdapConfigurationSetup : IConfigureOptions<LdapConfig>
    {
        #region Constructor

        private readonly IConfiguration _configuration;

        public LdapConfigurationSetup(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #endregion

        #region  Public Functions

        public void Configure(LdapConfig options)
        {
            // Each LdapConfig property takes the value of the section key with the same name, and
            // keys missing from the section leave the property's default in place.
            _configuration.GetSection("ldap").Bind(options);
        }

        #endregion
    }

    public static class ServiceCollectionExtensions
    {
        #region  Public Functions

        public static void RegisterLdapClient(this IServiceCollection services)
        {
            services.ConfigureOptions<LdapConfigurationSetup>();
            // Scoped, so each service scope gets its own LdapClient instance.
            services.AddScoped<ILdapClient, LdapClient>();
        }
        #endregion
    }
}
