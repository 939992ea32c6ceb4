using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATHistoryParameter")]
public class AthistoryParameter
{
    [Key]
    [Column("HistoryParameterID")]
    public int HistoryParameterId { get; set; }

    /// <summary>
    /// Non-nullable, so every parameter belongs to exactly one history.
    /// </summary>
    [Column("HistoryID")]
    public int HistoryId { get; set; }

    [ForeignKey("HistoryId")]
    [InverseProperty("AthistoryParameters")]
    public virtual Athistory History { get; set; } = null!;
}
