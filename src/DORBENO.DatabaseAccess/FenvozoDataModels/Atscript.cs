/*
 * Maps ATScript rows that store script modules as binary blobs. Each row may link to one process
 * definition and one event definition through its nullable ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// With no key, EF Core never tracks these rows, so SaveChanges cannot insert, update or delete
/// them. The two indexes back lookups by event or by process.
/// </summary>
[Keyless]
[Table("ATScript")]
[Index("EventId", Name = "ATScript_IX_EventId")]
[Index("ProcessId", Name = "ATScript_IX_ProcessId")]
public class Atscript
{
    [StringLength(255)]
    public string ScriptModuleName { get; set; }

    [Column("ProcessID")]
    public int? ProcessId { get; set; }

    [Column("EventID")]
    public int? EventId { get; set; }

    public int? ModuleType { get; set; }

    /// <summary>
    /// The SQL Server image column is read and written whole as a byte array.
    /// </summary>
    [Column("CODE", TypeName = "image")]
    public byte[] Code { get; set; }

    [Column("FRX", TypeName = "image")]
    public byte[] Frx { get; set; }

    [ForeignKey("EventId")]
    public virtual AteventDefinition Event { get; set; }

    [ForeignKey("ProcessId")]
    public virtual AtprocessDefinition Process { get; set; }
}
