/*
 * Keyless rows that pair an event and process with a variable and its from/to types and value.
 * With no key, EF Core only reads them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// EventId and ProcessId have no navigations or foreign keys here, and no row is unique per entity,
/// so duplicates are possible from EF's view.
/// </summary>
[Keyless]
[Table("ATSetData")]
public class AtsetDatum
{
    [Column("EventID")]
    public int EventId { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [StringLength(255)]
    public string EventName { get; set; }

    [StringLength(64)]
    public string ToType { get; set; }

    [StringLength(64)]
    public string Variable { get; set; }

    [StringLength(64)]
    public string FromType { get; set; }

    [StringLength(64)]
    public string Value { get; set; }
}
