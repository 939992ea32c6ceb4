/*
 * Maps ATWorkItemTransmit as a keyless entity. EF Core can read its rows through queries but does
 * not track them, and cannot insert, update or delete them through SaveChanges. Every column is
 * nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATWorkItemTransmit")]
[Keyless]
public class AtworkItemTransmit
{
    public int? TransmitId { get; set; }

    public int? SourceWorkItemId { get; set; }

    public int? RemoteWorkItemId { get; set; }

    public int? TransmitStatus { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? TransmittedDate { get; set; }

    /// <summary>
    /// The property RemoteUrl is stored in the RemoteURL column. Like the other strings in this
    /// class, it is capped at 50 characters.
    /// </summary>
    [Column("RemoteURL")]
    [StringLength(50)]
    public string? RemoteUrl { get; set; }

    [StringLength(50)]
    public string? RemoteConnectionName { get; set; }

    [StringLength(50)]
    public string? DestinationProcessName { get; set; }

    [StringLength(50)]
    public string? LoginName { get; set; }

    [StringLength(50)]
    public string? Password { get; set; }

    public bool? TransmitFields { get; set; }

    public bool? TransmitDocuments { get; set; }

    public bool? TransmitForms { get; set; }
}
