/*
 * Maps the ATCode table, which ties an EventID and ProcessID to a code name, path and arguments.
 * It is keyless, so EF Core can query these rows but cannot track or save them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATCode")]
[Keyless]
public class Atcode
{
    [Column("EventID")]
    public int EventId { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [StringLength(128)]
    public string? CodeName { get; set; }

    [StringLength(256)]
    public string? CodePath { get; set; }

    [StringLength(256)]
    public string? CodeArgs { get; set; }
}
