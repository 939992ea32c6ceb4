/*
 * Maps the keyless ATD_CFTemplate table. It holds instance, document and revision ids alongside
 * registration, disaster number, document type, name, address and a record date. Without a key, EF
 * Core reads it but cannot save changes through tracking.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATD_CFTemplate")]
[Keyless]
public class AtdCftemplate
{
    /// <summary>
    /// Every column here is nullable, so any value can come back as null.
    /// </summary>
    public int? InstanceId { get; set; }

    public int? DocumentId { get; set; }

    public int? RevNum { get; set; }

    /// <summary>
    /// Unicode(false) maps these strings to varchar instead of nvarchar.
    /// </summary>
    [StringLength(255)]
    [Unicode(false)]
    public string? RevStatus { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? RegId { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? DisasterNo { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? DocType { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? FirstName { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? LastName { get; set; }

    [StringLength(100)]
    [Unicode(false)]
    public string? Address { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? City { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? State { get; set; }

    [StringLength(50)]
    [Unicode(false)]
    public string? Zip { get; set; }

    /// <summary>
    /// DateOnly carries no time of day, unlike the DateTime columns in the sibling ATD_ tables.
    /// </summary>
    public DateOnly? RecDate { get; set; }
}
