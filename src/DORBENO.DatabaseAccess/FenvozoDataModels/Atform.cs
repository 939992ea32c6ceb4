using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// The composite key allows a form name once per process, while the same name may appear in any
/// number of processes.
/// </summary>
[PrimaryKey("FormName", "ProcessId")]
[Table("ATForm")]
public class Atform
{
    [StringLength(128)]
    public string FormName { get; set; } = null!;

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("Atforms")]
    public virtual AtprocessDefinition Process { get; set; } = null!;
}
