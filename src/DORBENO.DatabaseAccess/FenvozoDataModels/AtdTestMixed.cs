/*
 * Maps the keyless ATD_Test_Mixed table, so it can only be queried: EF Core does not track keyless
 * entities, and SaveChanges cannot insert or update these rows. Every column is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATD_Test_Mixed")]
[Keyless]
public class AtdTestMixed
{
    public int? InstanceId { get; set; }

    public int? DocumentId { get; set; }

    public int? RevNum { get; set; }

    /// <summary>
    /// Unicode(false) gives RevStatus a non-Unicode column, unlike String and Stringer.
    /// </summary>
    [StringLength(255)]
    [Unicode(false)]
    public string? RevStatus { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? Date { get; set; }

    public int? Integer { get; set; }

    [StringLength(50)]
    public string? String { get; set; }

    [Column("stringer")]
    [StringLength(50)]
    public string? Stringer { get; set; }
}
