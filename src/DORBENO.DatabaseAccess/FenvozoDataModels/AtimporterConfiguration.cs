using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATImporterConfiguration")]
public class AtimporterConfiguration
{
    [Key]
    public int Id { get; set; }

    [StringLength(1024)]
    public string DocumentPath { get; set; } = null!;

    [StringLength(255)]
    public string? LogPath { get; set; }

    [StringLength(255)]
    public string? ArchivePath { get; set; }

    [StringLength(255)]
    public string? ErrorPath { get; set; }

    /// <summary>
    /// Units follow the names: minutes, days, megabytes and percent. Nothing here bounds them, so
    /// zero or negative values pass through unchanged.
    /// </summary>
    public int LoopPauseMinutes { get; set; }

    public int CleanArchiveIntervalDays { get; set; }

    public int LogRetentionDays { get; set; }

    [Column("LogFileMaxSizeMB")]
    public int LogFileMaxSizeMb { get; set; }

    public int CpuUsagePercentLimit { get; set; }

    [Column("MaxPDFSizeMB")]
    public int MaxPdfsizeMb { get; set; }

    public bool IsActive { get; set; }
}
