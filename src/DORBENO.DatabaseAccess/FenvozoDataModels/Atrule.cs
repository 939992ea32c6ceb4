/*
 * Maps ATRule as a keyless entity, so EF Core can query its rows but does not track them or write
 * them through SaveChanges.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATRule")]
public partial class Atrule
{
    [Column("EventID")]
    public int EventId { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [StringLength(255)]
    public string EventName { get; set; } = null!;

    /// <summary>
    /// A rule holds two typed operands (Type1/Value1 and Type2/Value2) and a Compare string. All
    /// are required text columns of up to 64 characters.
    /// </summary>
    [StringLength(64)]
    public string Type1 { get; set; } = null!;

    [StringLength(64)]
    public string Value1 { get; set; } = null!;

    [StringLength(64)]
    public string Compare { get; set; } = null!;

    [StringLength(64)]
    public string Type2 { get; set; } = null!;

    [StringLength(64)]
    public string Value2 { get; set; } = null!;
}
