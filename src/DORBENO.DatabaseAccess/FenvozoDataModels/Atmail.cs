using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATMail")]
[Index("ProcessId", "EventId", Name = "ATMail_IX_ProcessId_EventId")]
public class Atmail
{
    [Key]
    public int Id { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [Column("EventID")]
    public int EventId { get; set; }

    /// <summary>
    /// Optional: Connection is null whenever this is null.
    /// </summary>
    public int? ConnectionId { get; set; }

    [StringLength(1024)]
    public string? Recipient { get; set; }

    [StringLength(255)]
    public string? From { get; set; }

    [StringLength(255)]
    public string? Reply { get; set; }

    [Column("CC")]
    [StringLength(1024)]
    public string? Cc { get; set; }

    [Column("BCC")]
    [StringLength(1024)]
    public string? Bcc { get; set; }

    [StringLength(255)]
    public string? Subject { get; set; }

    /// <summary>
    /// No length limit here, unlike Subject, which is capped at 255 characters.
    /// </summary>
    public string? Message { get; set; }

    public int Priority { get; set; }

    public bool Enable { get; set; }

    [ForeignKey("ConnectionId")]
    [InverseProperty("Atmails")]
    public virtual Atconnection? Connection { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("Atmails")]
    public virtual AteventDefinition Event { get; set; } = null!;

    [ForeignKey("ProcessId")]
    [InverseProperty("Atmails")]
    public virtual AtprocessDefinition Process { get; set; } = null!;
}
