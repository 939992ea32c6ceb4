/*
 * Maps ATRefresh, which holds one timestamp per queue name because Queue is the only key column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATRefresh")]
public partial class Atrefresh
{
    [Key]
    [StringLength(32)]
    public string Queue { get; set; } = null!;

    /// <summary>
    /// This column is non-nullable and uses the datetime SQL type, so every row carries a time
    /// value.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime Updated { get; set; }

    [ForeignKey("Queue")]
    [InverseProperty("Atrefresh")]
    public virtual Atqueue QueueNavigation { get; set; } = null!;
}
