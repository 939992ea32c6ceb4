using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATHistory")]
public class Athistory
{
    [Key]
    [Column("HistoryID")]
    public int HistoryId { get; set; }

    /// <summary>
    /// Both collections start empty rather than null, so callers can add to them on a new entity
    /// without a null check.
    /// </summary>
    [InverseProperty("History")]
    public virtual ICollection<AthistoryEvent> AthistoryEvents { get; set; } = new List<AthistoryEvent>();

    [InverseProperty("History")]
    public virtual ICollection<AthistoryParameter> AthistoryParameters { get; set; } = new List<AthistoryParameter>();
}
