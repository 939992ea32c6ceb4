/*
 * Maps the keyless ATD_Test_Integer table, which holds revision ids and three nullable integer
 * columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATD_Test_Integer")]
[Keyless]
public class AtdTestInteger
{
    public int? InstanceId { get; set; }

    public int? DocumentId { get; set; }

    public int? RevNum { get; set; }

    [StringLength(255)]
    [Unicode(false)]
    public string? RevStatus { get; set; }

    /// <summary>
    /// Ten, Hundred and HundredThousand are plain nullable ints with no range checks here.
    /// </summary>
    public int? Ten { get; set; }

    public int? Hundred { get; set; }

    public int? HundredThousand { get; set; }
}
