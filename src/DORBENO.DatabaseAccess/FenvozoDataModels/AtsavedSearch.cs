/*
 * Maps ATSavedSearch, a stored query tied to a user name. It keeps its grid layout as raw bytes
 * and has optional type, level and shortcut values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATSavedSearch")]
[Index("ProcessId", Name = "ATSavedSearch_IX_ProcessID")]
public partial class AtsavedSearch
{
    [Key]
    [Column("Query_ID")]
    public int QueryId { get; set; }

    [Column("ATName")]
    [StringLength(128)]
    public string? Atname { get; set; }

    [StringLength(255)]
    public string? UserName { get; set; }

    public short? QueryType { get; set; }

    public short? QueryLevel { get; set; }

    [Column(TypeName = "image")]
    public byte[]? GridString { get; set; }

    /// <summary>
    /// This column is indexed but declared without a foreign key or navigation, so it is not linked
    /// to AtprocessDefinition in this model. A null value means no process.
    /// </summary>
    [Column("ProcessID")]
    public int? ProcessId { get; set; }

    public int? WorkItemType { get; set; }

    public int? ShortcutKey { get; set; }

    public short? ReferenceType { get; set; }
}
