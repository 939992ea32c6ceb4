/*
 * Maps ATErrors, one row per logged error with its date, process and work item identification,
 * event and a message of up to 2000 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATErrors")]
public class Aterror
{
    [Key]
    public int ErrorRecId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime ErrorDate { get; set; }

    [StringLength(255)]
    public string ProcessGroup { get; set; } = null!;

    [StringLength(255)]
    public string ProcessName { get; set; } = null!;

    [StringLength(255)]
    public string WorkItemName { get; set; } = null!;

    /// <summary>
    /// WorkItemId and WorkItemReferenceId are plain integers with no foreign key or navigation, so
    /// the model declares no relation between them and work item rows.
    /// </summary>
    public int WorkItemId { get; set; }

    public int WorkItemReferenceId { get; set; }

    [StringLength(255)]
    public string Event { get; set; } = null!;

    [StringLength(2000)]
    public string Message { get; set; } = null!;
}
