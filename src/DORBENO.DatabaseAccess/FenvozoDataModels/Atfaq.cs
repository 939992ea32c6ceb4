/*
 * Maps the keyless ATFAQ table of questions and answers. It has a Guid ID column, but Keyless
 * means EF Core neither tracks these rows nor saves changes to them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATFAQ")]
[Keyless]
public class Atfaq
{
    [Column("ID")]
    public Guid Id { get; set; }

    [StringLength(2000)]
    public string? Question { get; set; }

    [StringLength(4000)]
    public string? Answer { get; set; }

    public int TargetType { get; set; }
}
