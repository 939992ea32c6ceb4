namespace DORBENO.Core.Models.Configuration
{
    /// <summary>
    /// Legacy FENVOZO integration configuration options
    /// </summary>
    public class LegacyFenvozoConfig
    {
        /// <summary>
        /// Both URLs stay null unless this section supplies them.
        /// </summary>
        public const string SectionName = "legacyFenvozo";
        public string? LogInUrl { get; set; }
        public string? ProcessUrl { get; set; }
    } 
}
