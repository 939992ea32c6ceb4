using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The three-part key allows at most one link between a given pair of events within a process.
/// </summary>
[PrimaryKey("ProcessId", "FromEventId", "ToEventId")]
[Table("ATLink")]
public class Atlink
{
    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [Column("FromEventID")]
    public int FromEventId { get; set; }

    [Column("ToEventID")]
    public int ToEventId { get; set; }

    /// <summary>
    /// Both ends point at the event definition table, so InverseProperty keeps the two link
    /// collections apart.
    /// </summary>
    [ForeignKey("FromEventId")]
    [InverseProperty("AtlinkFromEvents")]
    public virtual AteventDefinition FromEvent { get; set; } = null!;

    [ForeignKey("ProcessId")]
    [InverseProperty("Atlinks")]
    public virtual AtprocessDefinition Process { get; set; } = null!;

    [ForeignKey("ToEventId")]
    [InverseProperty("AtlinkToEvents")]
    public virtual AteventDefinition ToEvent { get; set; } = null!;
}
