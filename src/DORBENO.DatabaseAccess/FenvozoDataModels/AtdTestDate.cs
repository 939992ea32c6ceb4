/*
 * Maps the keyless ATD_Test_Dates table, which holds revision ids and five nullable datetime
 * columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATD_Test_Dates")]
[Keyless]
public class AtdTestDate
{
    public int? InstanceId { get; set; }

    public int? DocumentId { get; set; }

    public int? RevNum { get; set; }

    [StringLength(255)]
    [Unicode(false)]
    public string? RevStatus { get; set; }

    /// <summary>
    /// All five date columns map to SQL datetime. Their names differ only in the order of month,
    /// day and year, and the stored value carries no display format.
    /// </summary>
    [Column("MO_DY_YR", TypeName = "datetime")]
    public DateTime? MoDyYr { get; set; }

    [Column("MO_DY_YEAR", TypeName = "datetime")]
    public DateTime? MoDyYear { get; set; }

    [Column("YEAR_MO_DY", TypeName = "datetime")]
    public DateTime? YearMoDy { get; set; }

    [Column("DY_MON_YR", TypeName = "datetime")]
    public DateTime? DyMonYr { get; set; }

    [Column("DY_MON_YEAR", TypeName = "datetime")]
    public DateTime? DyMonYear { get; set; }
}
