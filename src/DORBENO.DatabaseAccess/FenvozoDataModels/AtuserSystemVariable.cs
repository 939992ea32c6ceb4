/*
 * Maps a table of system-variable names of up to 32 characters, each identified by an integer Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATUserSystemVariable")]
public partial class AtuserSystemVariable
{
    [Key]
    public int Id { get; set; }

    [StringLength(32)]
    public string Name { get; set; } = null!;
}
