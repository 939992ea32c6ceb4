/*
 * Bundles general importer settings: import and log directories, log limits, pause and cleanup
 * intervals, copy locations, allowed extensions, CPU and PDF size caps.
 */
namespace DORBENO.Importer.Abstractions.OptionsSetup;

public class GeneralImportSettingsDto
{
    public string ImportDirs { get; set; }
    public string LogDir { get; set; }
    public int PauseTimeMinutes { get; set; }
    public string CopyLocation { get; set; }
    public string CopyErrorLocation { get; set; }
    public int CopyLife { get; set; }
    public int LogDays { get; set; }
    public int LogSize { get; set; }
    /// <summary>
    /// Starts as an empty list, so it is null only if a caller assigns null.
    /// </summary>
    public List<string> AllowedExtensions { get; set; } = [];
    public int CpuUsageInPercent { get; set; }
    public int MaxPdfSizeMB { get; set; }
    public int CleanupIntervalHours { get; set; }
}
