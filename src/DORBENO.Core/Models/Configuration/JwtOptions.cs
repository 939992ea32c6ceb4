/*
 * Holds JWT settings; SectionName gives the configuration key for them.
 */
namespace DORBENO.Core.Models.Configuration
{
    /// <summary>
    /// JWT authentication configuration options
    /// </summary>
    public sealed class JwtOptions
    {
        public const string SectionName = "jwtOptions";
        
        public string Issuer { get; set; } = null!;
        public string Audience { get; set; } = null!;
        public string SecretKey { get; set; } = null!;
        /// <summary>
        /// Units differ: 30 here and 24 below mean 30-minute tokens and one-day refresh tokens;
        /// unset values stay 0.
        /// </summary>
        public int TokenLifeTimeInMinutes { get; set; }
        public int RefreshTokenLifeTimeInHours { get; set; }
    } 
}
