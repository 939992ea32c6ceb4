using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATHistoryEvent")]
public class AthistoryEvent
{
    [Key]
    [Column("HistoryEventID")]
    public int HistoryEventId { get; set; }

    /// <summary>
    /// Non-nullable, so every event belongs to exactly one history.
    /// </summary>
    [Column("HistoryID")]
    public int HistoryId { get; set; }

    [ForeignKey("HistoryId")]
    [InverseProperty("AthistoryEvents")]
    public virtual Athistory History { get; set; } = null!;
}
